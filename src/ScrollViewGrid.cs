using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// 列表图片延迟加载：启用后加载列表中项目的图片，拖动时加载新进入的项目
/// </summary>
public class ScrollViewGrid : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    void OnEnable()
    {
        LoadImages();
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        LoadImages();
    }

    public void OnDrag(PointerEventData eventData)
    {
        LoadImages();
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        LoadImages();
    }

    private void LoadImages()
    {
        foreach (ImageItem item in GetComponentsInChildren<ImageItem>())
        {
            if (!item.IsLoadImage)
            {
                item.IsLoadImage = true;
            }
        }
    }
}
