/*
 * Acts as a resize handle for ModeRect: each drag event to the left or up shrinks its ModeBase
 * scale by 0.05, and each drag to the right or down grows it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TouchSize : MonoBehaviour,IDragHandler
{

    public  RectTransform ModeRect;
    void Start () {
        //初始大小为模板较长边的0.3倍
        
        if(ModeRect.sizeDelta.x > ModeRect.sizeDelta.y)
        {
            // The handle is square, with sides 0.3 of the longer side: a 400 by 200 ModeRect gives
            // a 120 by 120 handle.
            GetComponent<RectTransform>().sizeDelta = new Vector2(ModeRect.sizeDelta.x * 0.3f, ModeRect.sizeDelta.x*0.3f);
        }
        else
        {
            GetComponent<RectTransform>().sizeDelta = new Vector2(ModeRect.sizeDelta.y * 0.3f, ModeRect.sizeDelta.y * 0.3f);
        }
        
    }
    #region IDragHandler 实现
    public void OnDrag(PointerEventData eventData)
    {
        // When a drag mixes directions, left or up wins, since that test comes first.
        if (eventData.delta.x < 0 || eventData.delta.y > 0)
        {
            ModeRect.GetComponent<ModeBase>().ChangeSize(ModeRect.GetComponent<ModeBase>().Scale - 0.05f);
        }
        else if (eventData.delta.x > 0 || eventData.delta.y < 0)
        {
            ModeRect.GetComponent<ModeBase>().ChangeSize(ModeRect.GetComponent<ModeBase>().Scale + 0.05f);
        }
    }
    #endregion
}
