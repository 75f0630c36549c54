using UnityEngine;
using System.Collections;
using UnityEngine.UI;

/// <summary>
/// 大图查看：全屏显示一张图片和一行说明，点击关闭
/// </summary>
public class uguiShowProduct : MonoBehaviour
{
    public Image ProductImage;                      //大图

    public Text Caption;                            //说明

    public Button CloseBtn;                         //关闭按钮

    void Awake()
    {
        CloseBtn.onClick.AddListener(() => Destroy(gameObject));
    }

    private static uguiShowProduct Open(string caption)
    {
        GameObject ShowCanvas = (GameObject)Instantiate(Resources.Load("ShowProductCanvas"));
        ShowCanvas.name = "ShowProductCanvas";
        uguiShowProduct show = ShowCanvas.GetComponent<uguiShowProduct>();
        show.Caption.text = caption;
        return show;
    }

    /// <summary>
    /// 显示图片地址（file:// 或网络地址）
    /// </summary>
    public static void Show(string imageUrl, string caption)
    {
        uguiShowProduct show = Open(caption);
        show.StartCoroutine(show.LoadImage(imageUrl));
    }

    public static void Show(Sprite image, string caption)
    {
        Open(caption).ProductImage.sprite = image;
    }

    private IEnumerator LoadImage(string url)
    {
        WWW Load = new WWW(url);
        yield return Load;
        if (string.IsNullOrEmpty(Load.error))
        {
            ProductImage.sprite = ImageTool.CreatSprite(Load.texture);
        }
        else
        {
            Debug.Log(Load.error);
            UguiNoticeBox.Show("图片加载失败");
        }
    }
}
