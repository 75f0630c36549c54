/*
 * Lets the user pick a horizontal band of a picture as the background. SetProduct slides the
 * window in and fits the picture, plus a selection area with the screen's aspect, into a 300-unit
 * box. AreaMove keeps the area inside the picture vertically. GetCutImage copies the matching
 * full-width pixel rows into a new texture, sets it as background and slides the window out.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
public class CutController : MonoBehaviour {

    public GameObject CutWindow;
    public RectTransform CutPanel;
    public RectTransform Product;
    public RectTransform Area;
    public static CutController Init;

	// Use this for initialization
	void Awake () {
        if (Init == null)
        {
            Init = this;
        }
	}
	

    //设置待切图图片
    public void SetProduct(Texture2D Texture)
    {
        CutWindow.SetActive(true);
        // The texture is assigned and sized only after the 0.3 s slide-in completes.
        CutPanel.DOLocalMoveX(0, 0.3f, true).OnComplete(() =>
        {
            Product.GetComponent<RawImage>().texture = Texture;
            if (Texture.width > Texture.height)
            {
                // In landscape the width is fixed at 300, so 1200x600 becomes 300x150. On a
                // 1920x1080 screen the area height is 168.75, capped to 150.
                float x = 300;
                float y = Texture.height * x / Texture.width;
                Product.sizeDelta = new Vector2(x, y);
                float areaHeight = Screen.height * x / Screen.width;
                if (areaHeight > y)  areaHeight = y;
                Area.sizeDelta = new Vector2(x, areaHeight);
                Area.anchoredPosition3D = Vector3.zero;


            }
            else
            {
                float y = 300;
                float x = Texture.width * y / Texture.height;
                Product.sizeDelta = new Vector2(x, y);
                float areaHeight = Screen.height * x / Screen.width;
                if (areaHeight > y) areaHeight = y;
                Area.sizeDelta = new Vector2(x, areaHeight);
                Area.anchoredPosition3D = Vector3.zero;
            }
        });
 
    }

    //移动选择区域
    public void AreaMove()
    {
        if (Product.GetComponent<RawImage>().texture != null)
        {
            Vector2 ProductSize = Product.sizeDelta;
            float y = Area.anchoredPosition.y;
            // The area can move half the height difference each way, so a picture of 150 and an
            // area of 100 allow y from -25 to 25.
            if (Area.anchoredPosition.y > (ProductSize.y - Area.sizeDelta.y) / 2)//上边界
            {
                y = (ProductSize.y - Area.sizeDelta.y) / 2;
            }
            if (Area.anchoredPosition.y < -(ProductSize.y - Area.sizeDelta.y) / 2)//下边界
            {
                y = -(ProductSize.y - Area.sizeDelta.y) / 2;
            }
            Area.anchoredPosition3D = new Vector3(0, y, 0);
        }
    }

    //获取裁剪好的图片
    public void GetCutImage()
    {

        if (Product.GetComponent<RawImage>().texture != null)
        {
            Texture2D source = (Texture2D)Product.GetComponent<RawImage>().texture;

            // Cut height keeps the area's aspect at full source width, so 1200 pixels wide with a
            // 300x100 area gives 400 rows.
            int height = Mathf.FloorToInt(source.width * Area.sizeDelta.y / Area.sizeDelta.x);


            int x = 0;
            int y = 0;

            if (Area.sizeDelta.y != Product.sizeDelta.y)
            {
                // Converts the area's bottom edge from UI units into a pixel row counted from the
                // texture bottom, as GetPixels expects.
                y = Mathf.FloorToInt((Product.sizeDelta.y / 2 + Area.anchoredPosition.y - Area.sizeDelta.y / 2) * source.height / Product.sizeDelta.y);
            }
            // Keeps the band inside the texture when rounding pushes it past the top.
            if (y + height > Product.GetComponent<RawImage>().texture.height)
            {
                y = Product.GetComponent<RawImage>().texture.height - height;
            }
            
            Texture2D cutTexture = new Texture2D(source.width, height, TextureFormat.RGB24, false);
            cutTexture.anisoLevel = 16;
            cutTexture.filterMode = FilterMode.Trilinear;

            Color[] data = source.GetPixels(x, y, source.width, height);
            cutTexture.SetPixels(data);
            cutTexture.Apply();

			MainController.SceneId = "Self";
            MainController.Init.SetBackGround(cutTexture);
            CutPanel.DOLocalMoveX(-1000, 0.3f, true).OnComplete(() =>
            {
                CutWindow.SetActive(false);
                Area.sizeDelta = new Vector2(0, 0);
                Area.anchoredPosition3D = Vector3.zero;
                Product.GetComponent<RawImage>().texture = null;
                Resources.UnloadUnusedAssets();

            });
        }

    }
}
