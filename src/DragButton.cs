/*
 * Makes a UI element draggable within its parent and usable as a button. A press records start
 * positions. Each drag moves the element by the pointer's offset and clamps it inside the parent,
 * and ending a drag tweens it to an edge. A release with no drag in between raises ButtonClick.
 * After three seconds without hover the element fades to half opacity, and hovering restores full
 * opacity.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;


public class DragButton : MonoBehaviour, IDragHandler, IPointerDownHandler, IEndDragHandler, IPointerEnterHandler, IPointerExitHandler, IPointerUpHandler
{
	private RectTransform panelRectTransform;
	private RectTransform parentRectTransform;
	private CanvasGroup panelCanvasGroup;

	/// <summary>
	/// Pointer position in parent space and element local position, both taken at press time;
	/// OnDrag adds the pointer's movement since then to the stored position.
	/// </summary>
	private Vector2 originalLocalPointerPosition;
	private Vector3 originalPanelLocalPosition;

	private float idleTime;
	private bool IsAlpha = false;
	private bool IsMove = false;
    // 单击委托
    public delegate void ClickEventHandler();
    // 单击事件
    public event ClickEventHandler ButtonClick;

    void Start ()
    {       
        panelRectTransform = GetComponent<RectTransform>();
        parentRectTransform = transform.parent.GetComponent<RectTransform>();
        panelCanvasGroup = GetComponent<CanvasGroup>();


	}

	void Update ()
	{
		if (IsAlpha == false) {
			idleTime += Time.deltaTime;
			// idleTime is not cleared here, so the element stays faded until the pointer enters
			// and leaves, which zeroes the timer.
			if (idleTime > 3) {
				IsAlpha = true;
				panelCanvasGroup.DOFade (0.5f, 0.2f);
			}
		}
	}
	/// <summary>
	/// 鼠标点击
	/// </summary>
	/// <param name="data"></param>
	public void OnPointerDown (PointerEventData data)
	{	
		IsMove = false;
		panelRectTransform.transform.SetAsLastSibling ();
		originalPanelLocalPosition = panelRectTransform.localPosition;
		RectTransformUtility.ScreenPointToLocalPointInRectangle (parentRectTransform, data.position, data.pressEventCamera, out originalLocalPointerPosition);
	}
	public void OnPointerUp (PointerEventData data)
	{
		// IsMove is cleared on press and set by any drag event, so a press that moved at all
		// raises no click.
		if (IsMove == false) {
            if (ButtonClick != null)
            {
                ButtonClick(); // 触发事件
            }
		}
	}
	public void OnPointerEnter (PointerEventData eventData)
	{
		IsAlpha = true;
		panelCanvasGroup.DOFade (1f, 0.2f);
	}
	public void OnPointerExit (PointerEventData eventData)
	{
		IsAlpha = false;
		idleTime = 0f;
	}
	/// <summary>
	/// 拖拽
	/// </summary>
	/// <param name="eventData"></param>
	public void OnDrag (PointerEventData eventData)
	{
		IsMove = true;
		if (panelRectTransform == null || parentRectTransform == null) {
			return;
		}
		Vector2 localPointerPosition;
		if (RectTransformUtility.ScreenPointToLocalPointInRectangle (parentRectTransform, eventData.position, eventData.pressEventCamera, out localPointerPosition)) {
			// Example: press at (100,50) and pointer now at (130,20) give an offset of (30,-30),
			// so an element that started at (0,0) moves to (30,-30).
			Vector3 offsetToOriginal = localPointerPosition - originalLocalPointerPosition;
			panelRectTransform.localPosition = originalPanelLocalPosition + offsetToOriginal;
		}
		ClampToWindow ();
	}
	/// <summary>
	/// 释放
	/// </summary>
	/// <param name="eventData"></param>
	public void OnEndDrag (PointerEventData eventData)
	{
		SnapToEdge (0.2f);
	}

	/// <summary>
	/// 顶边屏幕
	/// </summary>
	private void SnapToEdge (float duration)
	{		
		// Limits for localPosition that keep the element's rect inside the parent's. Example:
		// parent x from -500 to 500 and element x from -50 to 50 give -450 and 450.
		Vector3 _min = parentRectTransform.rect.min - panelRectTransform.rect.min;
		Vector3 _max = parentRectTransform.rect.max - panelRectTransform.rect.max;
		// Away from the top and bottom limits it snaps to the right edge when x > 0, else to the
		// left; within 50 units of the top or bottom limit it snaps vertically instead.
		if ((panelRectTransform.localPosition.x > 0) && Mathf.Abs (panelRectTransform.localPosition.y) < _max.y - 50) {
			panelRectTransform.DOLocalMoveX (_max.x, duration, true);
		} else if (panelRectTransform.localPosition.x <= 0 && Mathf.Abs (panelRectTransform.localPosition.y) < _max.y - 50) {
			panelRectTransform.DOLocalMoveX (_min.x, duration, true);	
		} else if (panelRectTransform.localPosition.y > _max.y - 50) {
			panelRectTransform.DOLocalMoveY (_max.y, duration, true);
		} else if (panelRectTransform.localPosition.y < _min.y + 50) {
			panelRectTransform.DOLocalMoveY (_min.y, duration, true);	
		}
	}

	/// <summary>
	/// 边界限制
	/// </summary>
	private void ClampToWindow ()
	{        
		Vector3 pos = panelRectTransform.localPosition;
		Vector3 _min = parentRectTransform.rect.min - panelRectTransform.rect.min;
		Vector3 _max = parentRectTransform.rect.max - panelRectTransform.rect.max;
		pos.x = Mathf.Clamp (panelRectTransform.localPosition.x, _min.x, _max.x);
		pos.y = Mathf.Clamp (panelRectTransform.localPosition.y, _min.y, _max.y);
		panelRectTransform.localPosition = pos;
	}
}
