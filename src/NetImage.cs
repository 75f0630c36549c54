using UnityEngine;
using System.Collections;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// 网络图片：设置 URL 后下载并显示到 Image
/// </summary>
public class NetImage : MonoBehaviour
{
    public Image Image;                             //显示目标，为空时用本物体的 Image

    public Vector2 ScaleSize;                       //缩略尺寸，为零时按原图显示

    public bool Aspect;                             //按图片比例设置高度

    /// <summary>
    /// 加载完成事件
    /// </summary>
    public event UnityAction OnLoadComplete;

    /// <summary>
    /// 下载的原图
    /// </summary>
    public Texture2D Texture { get; private set; }

    public string URL
    {
        set { StartCoroutine(Load(value)); }
    }

    private IEnumerator Load(string url)
    {
        WWW Loader = new WWW(url);
        yield return Loader;
        if (!string.IsNullOrEmpty(Loader.error))
        {
            Debug.Log(Loader.error);
            yield break;
        }
        Texture = Loader.texture;
        Image target = Image != null ? Image : GetComponent<Image>();
        target.sprite = ScaleSize == Vector2.zero ? ImageTool.CreatSprite(Texture) : ImageTool.LoadSpritSelfZoomByPath(Texture, (int)ScaleSize.x, (int)ScaleSize.y, false);
        if (Aspect)
        {
            RectTransform rt = target.rectTransform;
            rt.sizeDelta = new Vector2(rt.sizeDelta.x, rt.rect.width * Texture.height / Texture.width);
        }
        if (OnLoadComplete != null)
        {
            OnLoadComplete();
        }
    }
}
