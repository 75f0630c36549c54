/*
 * Forwards UI clicks, button clicks and toggle changes to C# events, and turns a held pointer into
 * either one long-press event or repeated clicks. Which of the two happens depends on whether
 * OnLongPress has subscribers when the pointer goes down.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class UIEvent : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IBeginDragHandler
{

    public delegate void UnityUIHandle<T>(T GO);
    public event UnityUIHandle<GameObject> OnClick;
    public event UnityUIHandle<Button> OnButtonClick;
    public event UnityUIHandle<Toggle> OnToggleValueChange;
    public event UnityUIHandle<GameObject> OnLongPress;
    private bool IsPress;
    private float Timer;
    public float ContinuousTime = 0.3f;
    public ClickEvent onClickChanged
    {
        get { return m_OnClick; }
        set { m_OnClick = value; }
    }
    /// <summary>
    /// m_OnClick is serialized so that listeners can be set in the Inspector; onClickChanged
    /// exposes it in code.
    /// </summary>
    [SerializeField]
    private ClickEvent m_OnClick = new ClickEvent();
    [System.Serializable]
    public class ClickEvent : UnityEvent { }
    public void UIButtonClick(Button Btn)
    {
        if (OnButtonClick != null)
        {
            OnButtonClick(Btn);
        }
    }
    public void UIClick(GameObject GO)
    {
        if (OnClick != null)
        {
            OnClick(GO);
        }
    }
    public void UIToggleValueChange(Toggle Tog)
    {
        if (OnToggleValueChange != null)
        {
            OnToggleValueChange(Tog);
        }


    }


    public void OnPointerDown(PointerEventData eventData)
    {
        IsPress = true;
        if (OnLongPress != null)
        {
            // Any pending call is cancelled first, so a new press restarts the 0.8-second wait; a
            // release or the start of a drag clears IsPress, so the delayed call then does
            // nothing.
            CancelInvoke("TriggerLongPress");
            Invoke("TriggerLongPress", 0.8f);
        }
        else
        {
            Timer = 0;
            if (onClickChanged != null)
            {
                StartCoroutine(ClickTime());
            }
        }
    }

    void TriggerLongPress()
    {
        if (IsPress)
        {        
            OnLongPress(this.gameObject);
        }
    }
    public void OnPointerUp(PointerEventData eventData)
    {
        IsPress = false;
    }
    public void OnBeginDrag(PointerEventData eventData)
    {
        IsPress = false;
    }
    IEnumerator ClickTime()
    {
        // Once the press has lasted ContinuousTime, m_OnClick fires about every 0.05 s until
        // release; e.g. holding for 0.5 s with the default 0.3 gives about four calls.
        while (IsPress)
        {
            if (Timer < ContinuousTime)
            {
                Timer += Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }
            else
            {
                m_OnClick.Invoke();
                yield return new WaitForSeconds(0.05f);
            }
        }
    }
}
