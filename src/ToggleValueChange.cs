/*
 * Relays a Toggle to ValueChange subscribers, and raises LongPress once after a pointer has been
 * held for more than 0.8 seconds. The pointer handlers set the press state, and the timer runs in
 * Update.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
public class ToggleValueChange : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IBeginDragHandler
{
    public delegate void ToggleValueChangeEventHandler(Toggle Tog);
    public event ToggleValueChangeEventHandler ValueChange;
    public void Toggle_ValueChange(Toggle Tog)
    {
        if (ValueChange != null)
        {
            ValueChange(Tog);
        }
    }

    public delegate void LongPressEventHandler(Toggle tog);
    public event LongPressEventHandler LongPress;

    private float PressTime;
    private bool IsPress;
    public void OnPointerDown(PointerEventData eventData)
    {
        IsPress = true;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        IsPress = false;
        PressTime = 0;
    }

    void Update()
    {
        if (IsPress)
        {
            PressTime += Time.deltaTime;
            if (PressTime > 0.8f)
            {
                // Clearing IsPress here makes the event fire only once per press; a release or the
                // start of a drag also stops the count.
                IsPress = false;
                PressTime = 0;
                if (LongPress != null)
                {
                    LongPress(GetComponent<Toggle>());
                }

            }
        }


    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        IsPress = false;
    }
}
