/*
 * Lets the user move and zoom a product image. Drag events move this object to the pointer's world
 * position. While the pointer is over it, Update turns two-finger pinches on mobile, or the mouse
 * wheel elsewhere, into 0.05 scale steps clamped to 0.2 to 2. UpdateScale applies the scale, moves
 * the three handles to the image edges and refreshes the Size label on LightMainController.Init. A
 * click shows the handles, and Selected(false) hides them.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using UnityEngine.UI;

public class LightModeBase : MonoBehaviour, IBeginDragHandler, IDragHandler, IPointerEnterHandler , IPointerExitHandler,IPointerClickHandler
{
    //太阳图片选中框对象
    public static GameObject SelectMode;

    public UnityEngine.UI.Image ProductImage;

    public delegate void ClickEventHandler(GameObject go);
    public event ClickEventHandler Click;

    /// <summary>
    /// Start reads the first value from the image's scale; the zoom paths here then keep it between
    /// MinZoomScale and MaxZoomScale.
    /// </summary>
    public float Scale;
    private Vector2 oldPosition1;
    private Vector2 oldPosition2;
    bool IsChangeScale;

    float MinZoomScale = 0.2f;
    float MaxZoomScale = 2.0f;
    public List<Light> Lights;

    public float Intensity;
    public float Range;
    
    [Header("操作按钮")]
    public RectTransform LeftButton;    //缩放按钮
    public RectTransform RightButton;   //缩放
    public RectTransform BottomButton;  //缩放
    public float Z=-20;
    public Rect ScreenRect;

    /// <summary>
    /// Places the handles at the scaled edges: a 400x300 image at scale 1.5 puts Left at x -300,
    /// Right at x 300 and Bottom at y -225.
    /// </summary>
    public void SetButtonPosition()
    {
        Vector2 imageSize = ProductImage.GetComponent<RectTransform>().sizeDelta;
        LeftButton.anchoredPosition = new Vector2(-imageSize.x * Scale * 0.5f, 0);
        RightButton.anchoredPosition = new Vector2(imageSize.x * Scale * 0.5f, 0);
        BottomButton.anchoredPosition = new Vector2(0, -imageSize.y * Scale * 0.5f);
    }
    /// <summary>
    /// 判断大小是否满足要求
    /// </summary>
    /// <param name="size"></param>
    /// <returns></returns>
    public bool ClempSize(float size)
    {
        // Both limits count as inside, so 0.2 and 2.0 return true.
        if (size <= MaxZoomScale && size >= MinZoomScale)
        {
            return true;
        }
        else
        {
            return false;
        }
    }
    void Start()
    {
        Scale = ProductImage.GetComponent<RectTransform>().localScale.x;
        SetButtonPosition();
        // Dragging is limited to this screen-sized rectangle, captured once at start.
        ScreenRect = new Rect(Vector2.zero , new Vector2(Screen.width , Screen.height));
    }

    /// <summary>
    ///*得到选中态
    /// </summary>
    /// <param name="Select"></param>
    public void Selected(bool Select)
    {
        LeftButton.gameObject.SetActive(Select);
        RightButton.gameObject.SetActive(Select);
        BottomButton.gameObject.SetActive(Select);
    }
    /// <summary>
    /// 拖拽
    /// </summary>
    /// <param name="eventData"></param>
    public void OnDrag(PointerEventData eventData)
    {
        // Two or more touches belong to the pinch zoom in Update, so the image is not moved.
        if (Input.touchCount > 1)
        {
            return;
        }
        Vector3 worldPosition;
        if (ScreenRect.Contains(eventData.position))
        {
            // The pointer is projected onto this RectTransform's plane using the camera of the
            // press, and the object's pivot jumps to that point.
            if (RectTransformUtility.ScreenPointToWorldPointInRectangle(GetComponent<RectTransform>(), eventData.position, eventData.pressEventCamera, out worldPosition))
            {
                this.transform.position = worldPosition;
            }
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        IsChangeScale = true;
    }
    public void OnPointerExit(PointerEventData eventData)
    {
        IsChangeScale = false;
    }

    void Update()
    {
        //移动改变大小
        if (!IsChangeScale)
        {
            return;
        }
        #region
        // Runs only while the pointer is over the object, as tracked by OnPointerEnter and
        // OnPointerExit.
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            if (Input.touchCount > 1)
            {
                StopCoroutine("_LongPress");
                if (Input.GetTouch(0).phase == TouchPhase.Moved || Input.GetTouch(1).phase == TouchPhase.Moved)
                {
                    Vector2 tempPosition1 = Input.GetTouch(0).position;
                    Vector2 tempPosition2 = Input.GetTouch(1).position;
                    // The old positions come from the last frame in which a touch moved, so each
                    // moved frame steps the scale once. For example, scale 0.22 pinched in becomes
                    // 0.17 and is clamped to 0.2.
                    if (isPinchIn(oldPosition1, oldPosition2, tempPosition1, tempPosition2))
                    {
                        if (Scale > MinZoomScale)
                        {
                            Scale -= 0.05f;
                            Scale = Mathf.Clamp(Scale, MinZoomScale, MaxZoomScale);
                            UpdateScale();
                        }

                    }
                    else
                    {
                        if (Scale < MaxZoomScale)
                        {
                            Scale += 0.05f;
                            Scale = Mathf.Clamp(Scale, MinZoomScale, MaxZoomScale);
                            UpdateScale();
                        }
                    }
                    oldPosition1 = tempPosition1;
                    oldPosition2 = tempPosition2;
                    return;
                }
            }
        }
        else
        {
            // Any wheel input moves the scale by one 0.05 step per frame, however far the wheel
            // turned.
            if (Input.GetAxis("Mouse ScrollWheel") < 0)
            {
                if (Scale > MinZoomScale)
                {
                    Scale -= 0.05f;
                    Scale = Mathf.Clamp(Scale, MinZoomScale, MaxZoomScale);
                    UpdateScale();
                }

            }
            else if (Input.GetAxis("Mouse ScrollWheel") > 0)
            {
                if (Scale < MaxZoomScale)
                {
                    Scale += 0.05f;
                    Scale = Mathf.Clamp(Scale, MinZoomScale, MaxZoomScale);
                    UpdateScale();
                }
            }
        }
        #endregion
    }

    public void UpdateScale()
    {
        ProductImage.GetComponent<RectTransform>().transform.localScale = new Vector3(Scale, Scale, Scale);
        SetButtonPosition();
        // Shows the unscaled sizeDelta together with the scale at one decimal.
        LightMainController.Init.Size.text = "Width:" + ProductImage.GetComponent<RectTransform>().sizeDelta.x.ToString("0") +
        "  |  Height:" + ProductImage.GetComponent<RectTransform>().sizeDelta.y.ToString("0") +
        "  |  Scale:" + ProductImage.transform.localScale.x.ToString("0.0");
    }
    /// <summary>
    /// 改变大小
    /// </summary>
    /// <param name="scale"></param>
    public void ChangeSize(float scale)
    {
        // Clamps first, so a request of 5 yields 2.
        Scale = Mathf.Clamp(scale, MinZoomScale, MaxZoomScale);
        UpdateScale();
    }
    private bool isPinchIn(Vector2 old1, Vector2 old2, Vector2 new1, Vector2 new2)
    {
        // Equal distances count as pinching in; touches 100 pixels apart that move to 80 apart
        // also return true.
        float oldDistance = Mathf.Sqrt((old1.x - old2.x) * (old1.x - old2.x) + (old1.y - old2.y) * (old1.y - old2.y));
        float newDistance = Mathf.Sqrt((new1.x - new2.x) * (new1.x - new2.x) + (new1.y - new2.y) * (new1.y - new2.y));
        if (oldDistance < newDistance)
        {
            return false;
        }
        else
        {
            return true;
        }
    }
    public void OnPointerClick(PointerEventData eventData)
    {
        Debug.Log("pointclick");
        this.Selected(true);
       
    }
    public void OnBeginDrag(PointerEventData eventData)
    {
        //解决拖拽时LightModeBase遮挡在InputField上导致ok键失灵的问题
        eventData.eligibleForClick = false;
    }
}
