/*
 * Turns pointer presses and drags on a UI rectangle into world-space points and passes them to
 * subscribers of PointerDown. A listener therefore gets a continuous stream of positions while the
 * pointer moves.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class ClickColorField : MonoBehaviour,IPointerDownHandler, IDragHandler {
    #region 委托、事件定义
    public delegate void ColorFieldClickHandler(Vector3 position);
    public event ColorFieldClickHandler PointerDown;
    #endregion
    #region 实现接口

    public void OnPointerDown (PointerEventData eventData) {
        Vector3 worldPoint;
        // Fires only when the screen point projects onto the rectangle's plane and at least one
        // handler is subscribed.
        if (RectTransformUtility.ScreenPointToWorldPointInRectangle (GetComponent<RectTransform> (), eventData.position, eventData.pressEventCamera, out worldPoint) && PointerDown != null)
            PointerDown (worldPoint);
    }

    public void OnDrag (PointerEventData eventData) {
        Vector3 worldPoint;
        if (RectTransformUtility.ScreenPointToWorldPointInRectangle (GetComponent<RectTransform> (), eventData.position, eventData.pressEventCamera, out worldPoint) && PointerDown != null)
            PointerDown (worldPoint);
    }
    #endregion
}
