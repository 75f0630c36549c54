/*
 * Attaches drag and click handling to one crop handle and forwards it to whichever mask is
 * assigned. A drag shows the masks' magnifier objects while it runs and hides them when it ends.
 * Each drag step passes this handle's RectTransform and a screen-width-scaled delta to DragMove. A
 * click goes to the area mask's PointClick.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DragPoint : MonoBehaviour, IDragHandler, IEndDragHandler, IBeginDragHandler, IPointerClickHandler
{
    private RectTransform ParentRect;//父类
    public CutAreaMask Mask;
     
    public CutImageMask ImageMask;
    private RectTransform SelfRect;
    private Vector2 PressPosition;
    // Use this for initialization
    private void Awake()
    {
        SelfRect = GetComponent<RectTransform>();
    }
    public void OnBeginDrag(PointerEventData eventData)
    {
        if(Mask!=null && Mask.AMagnifyingGlass!=null)
            Mask.AMagnifyingGlass.SetActive(true);
        if (ImageMask != null && ImageMask.AMagnifyingGlass != null)
            ImageMask.AMagnifyingGlass.SetActive(true);
        // A press that turns into a drag no longer counts as a click, so OnPointerClick does not
        // fire when the drag is released.
        eventData.eligibleForClick = false;//非触发点击事件
    }

    public void OnDrag(PointerEventData eventData)
    {
        //根据x大小   1024*1024屏幕分辨率
        float aspect = 1024f / Screen.width;
        if(Mask!=null)
            Mask.DragMove(SelfRect, eventData.delta  * aspect);
        if (ImageMask != null && ImageMask.AMagnifyingGlass != null)
            ImageMask.DragMove(SelfRect, eventData.delta * aspect);
    }
    public void OnEndDrag(PointerEventData eventData)
    {
        if(Mask!=null && Mask.AMagnifyingGlass != null)
            Mask.AMagnifyingGlass.SetActive(false);
        if (ImageMask != null && ImageMask.AMagnifyingGlass != null)
            ImageMask.AMagnifyingGlass.SetActive(false);
    }



    #region 得到父
    private T FindInParents<T>(GameObject go) where T : Component
    {
        if (go == null) return null;
        var comp = go.GetComponent<T>();

        if (comp != null)
            return comp;

        Transform t = go.transform.parent;
        while (t != null && comp == null)
        {
            comp = t.gameObject.GetComponent<T>();
            t = t.parent;
        }
        return comp;
    }
    #endregion

    public void OnPointerClick(PointerEventData eventData)
    {
        // The click is forwarded only to the area mask. CutImageMask has no click handling here.
        if(Mask!=null)
            Mask.PointClick(GetComponent<RectTransform>());
    }
}
