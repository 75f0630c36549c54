/*
 * Removes a chosen color from an image. A key color is sampled from the screen under the mouse,
 * and three sliders set tolerances on hue, saturation and brightness. Pixels near the key become
 * transparent. GetColor must set ColorKey and ChangeDelta must set the tolerances before CreatBtn
 * or Creat produce the result, which is shown in Image.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.EventSystems;

public class ClearColor : MonoBehaviour {
    #region 变量定义

    public CutImageMask ImageMask;
    public RawImage Image;
    public Slider deltaHSDR;
    public Slider deltaSSDR;
    public Slider deltaVSDR;
    /// <summary>
    /// Tolerances on the 0–255 scale that RGBToHSB returns, filled from the sliders by ChangeDelta.
    /// </summary>
    float deltaH, deltaS ,deltaV;//一定差值不算在抠图范围内
    public Image ColorImage;
    public Color ColorKey = Color.black;
    #endregion
    #region Event

    /// <summary>
    /// 为了安卓效果更好，将颜色制作为一张图片
    /// </summary>
    public void CreatBtn () {
        // Works on an ARGB32 copy, so the source texture held by ImageMask is left unchanged.
        if (ImageMask.OriginalImage.texture != null) {
            Texture2D copy = new Texture2D (ImageMask.OriginalImage.texture.width, ImageMask.OriginalImage.texture.height, TextureFormat.ARGB32, false);
            copy.SetPixels (((Texture2D) ImageMask.OriginalImage.texture).GetPixels ());
            copy.Apply ();
            Creat (copy);
        }
    }
    #endregion

    #region  方法

    void Start () {
        // Reads the sliders' starting values so the tolerances are set before any cut is made.
        ChangeDelta (deltaHSDR);
        ChangeDelta (deltaSSDR);
        ChangeDelta (deltaVSDR);
    }

    public void ChangeDelta (Slider SDR) {
        // The child label shows the value with no decimals. The slider's GameObject name picks
        // which tolerance is set, and any other name only updates the label.
        SDR.transform.Find ("Text").GetComponent<Text> ().text = SDR.value.ToString ("0");
        switch (SDR.name) {
            case "HSlider":
                deltaH = SDR.value;
                break;
            case "SSlider":
                deltaS = SDR.value;
                break;
            case "VSlider":
                deltaV = SDR.value;
                break;
        }
    }

    public void Creat (Texture2D Texture) {
        int TextureWidth = Texture.width;
        int TextureHeigth = Texture.height;
        Texture2D CutTexture = new Texture2D (TextureWidth, TextureHeigth);
        CutTexture.SetPixels32 (Texture.GetPixels32 ());
        // Point filtering keeps the edges of cleared areas sharp instead of blending them with
        // neighbouring pixels.
        CutTexture.filterMode = FilterMode.Point;
        Vector3 keyHsb = RGBToHSB (ColorKey);
        Debug.Log (keyHsb);
        for (int i = 0; i < TextureWidth; i++) {
            for (int j = 0; j < TextureHeigth; j++) {
                Color pixcolor = CutTexture.GetPixel (i, j);
                Vector3 pixelHsb = RGBToHSB (pixcolor);
                // A pixel is cleared only when all three channels fall inside the window around
                // the key; for example, key hue 127.5 with deltaH 10 keeps any pixel whose hue
                // lies outside 117.5–137.5.
                if (pixelHsb.x <= keyHsb.x + deltaH && pixelHsb.x >= keyHsb.x - deltaH && pixelHsb.y <= keyHsb.y + deltaS && pixelHsb.y >= keyHsb.y - deltaS && pixelHsb.z <= keyHsb.z + deltaV && pixelHsb.z >= keyHsb.z - deltaV) {
                    CutTexture.SetPixel (i, j, Color.clear);
                }
            }
        }
        // Apply uploads the SetPixel changes; without it the displayed texture would not show the
        // cleared pixels.
        CutTexture.Apply ();
        Image.texture = CutTexture;
    }

    /// <summary>
    /// rgb转化为HSB
    /// </summary>
    /// <param name="color"></param>
    /// <returns></returns>
    public Vector3 RGBToHSB (Color color) {
        float hue = 0.00f, saturation = 0.00f, brightness = 0.00f;
        Color.RGBToHSV (color, out hue, out saturation, out brightness);
        // Unity returns each channel in 0–1, and scaling by 255 puts them on the sliders' range,
        // so a hue of 0.5 becomes 127.5.
        return new Vector3 (hue * 255, saturation * 255, brightness * 255);
    }

    /// <summary>
    /// 使用吸管
    /// </summary>
    public void GetColor () {
        //点击了rgb获取
        StartCoroutine ("GetColorByPosition");
    }

    IEnumerator GetColorByPosition () {
        // ReadPixels reads the current render target, and waiting for the end of the frame makes
        // the finished frame available to read.
        yield return new WaitForEndOfFrame ();

        //根据鼠标点击位置读取颜色
        Texture2D screenshot = new Texture2D (Screen.width, Screen.height);
        int x = Mathf.FloorToInt (Input.mousePosition.x);
        int y = Mathf.FloorToInt (Input.mousePosition.y);
        // The whole screen is copied, then the pixel at the floored mouse coordinates is taken;
        // both use a bottom-left origin.
        screenshot.ReadPixels (new Rect (Vector2.zero, new Vector2 (Screen.width, Screen.height)), 0, 0, false);
        ColorImage.color = screenshot.GetPixel (x, y);
        ColorKey = ColorImage.color;
    }
    #endregion
}
