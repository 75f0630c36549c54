/*
 * Handles the scene-image view and closing of a DemandList's detail window, reading that list's
 * SceneImagePath and DemandWindows. ShowSceneImage downloads the stored path, scales it to the
 * screen height and passes it with the shown scene number to uguiShowProduct. HideDemand empties
 * PList, blanks the scene fields and swaps back to the list's parent.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class DemandManage : MonoBehaviour {

    public DemandList DList;

    public RectTransform PList;

    /// <summary>
    /// 显示场景图片
    /// </summary>
    public void ShowSceneImage()
    {
        StartCoroutine(GetSceneImage(DList.SceneImagePath));
    }

    /// <summary>
    /// 获取场景图片
    /// </summary>
    private IEnumerator GetSceneImage(string filepath)
    {
        UguiWaitingBox.Show("加载图片中...");
        WWW loadtexture = new WWW(filepath);
        yield return loadtexture;
        UguiWaitingBox.Close();
        if (string.IsNullOrEmpty(loadtexture.error))
        {
            uguiShowProduct.Show(ApplyTextureByGuiSprit(loadtexture.texture),DList.DemandWindows.Find("Mask/Content/SceneNumber").GetComponent<Text>().text);
        }
        loadtexture.Dispose();

        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// 创建原始大小的Sprit
    /// </summary>
    private Sprite ApplyTextureByGuiSprit(Texture2D tex)
    {
        // For example, a 800 by 600 texture on a 1080-high screen gives a factor of 1.8, so the
        // result is 1440 by 1080.
        float sc = (float)Screen.height / tex.height;
        int newWidth = Mathf.FloorToInt(tex.width * sc);
        int newHeight = Screen.height;
        Texture2D ImageTexture = GlobeClass.ApplyTextureByScale(tex, newWidth, newHeight);

        ImageTexture.Apply();

        return Sprite.Create(ImageTexture, new Rect(0f, 0f, ImageTexture.width, ImageTexture.height), new Vector2(0f, 0f));
    }

    /// <summary>
    /// 隐藏方案
    /// </summary>
    public void HideDemand()
    {
        for (int i = 0; i < PList.childCount; i++)
        {
            Destroy(PList.GetChild(i).gameObject);
        }
        // DetachChildren empties PList at once, because Destroy only takes effect at the end of
        // the frame.
        PList.DetachChildren();

        DList.DemandWindows.Find("Mask/Content/SceneNumber").GetComponent<Text>().text = string.Empty;
        DList.DemandWindows.Find("Mask/Content/SceneImage").GetComponent<Image>().sprite = null;

        DList.transform.parent.gameObject.SetActive(true);
        DList.DemandWindows.gameObject.SetActive(false);
    }
}
