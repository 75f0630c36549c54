/*
 * Drives one placed product on a UI canvas: an image with child lights built from the selected
 * plan's XML, five handle buttons around its edges, and pointer handling for selecting, dragging,
 * long press and zoom. Start hides the outline child, reads the starting scale from the image,
 * builds lights when plans exist and places the handles. Every later scale change goes through
 * UpdateScale, so the image and the handles stay in step. Pointer enter and exit turn zooming in
 * Update on and off and show or hide the outline. Switching the lights swaps the image between the
 * stored default bytes and the current plan's picture. Click, long press and delete are raised as
 * events carrying this GameObject, and outside code handles them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 模型类
/// </summary>
public class ModeBase : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IBeginDragHandler, IDragHandler, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    /// <summary>
    /// 客户的所有方案,至少有一种默认方案.
    /// </summary>
    public List<LightPlanInformation> ModePlans;

    /// <summary>
    /// 产品图片
    /// </summary>
    public Image ProductImage;

    /// <summary>
    /// 模型尺寸
    /// </summary>
    public float Scale;

    /// <summary>
    /// 手指0触碰位置
    /// </summary>
    private Vector2 oldPosition1;

    /// <summary>
    /// 手指1触碰位置
    /// </summary>
    private Vector2 oldPosition2;
    /// <summary>
    /// 最小缩放值
    /// </summary>
    private float MinZoomScale = 0.2f;
    /// <summary>
    /// 最大缩放值
    /// </summary>
    private float MaxZoomScale = 2f;
     
    /// <summary>
    /// 鼠标进入时是否改变大小
    /// </summary>
    private bool IsChangeScale;

    /// <summary>
    /// 所有灯光
    /// </summary>
    public List<Light> Lights;
    /// <summary>
    /// 全部灯光强度
    /// </summary>
    public float Intensity;
    /// <summary>
    /// 全部灯光范围
    /// </summary>
    public float Range;
    /// <summary>
    /// 方案索引
    /// </summary>
    public int PlanIndex;
    /// <summary>
    /// 当前状态下的图片
    /// </summary>
    public byte[] DefaultImage;
    /// <summary>
    /// 边框
    /// </summary>
    private GameObject RectObject;
    /// <summary>
    /// 五个控制按钮
    /// </summary>
    [Header("操作按钮")]
    public RectTransform LeftButton, RightButton, BottomButton, RotateButton, DeleteButton;
    /// <summary>
    /// 是否开灯
    /// </summary>
    public bool IsOpenLight = true;

    /// <summary>
    /// 设置按钮和边框的位置
    /// </summary>
    public void SetButtonPosition()
    {
        // Handles sit on the edge midpoints of the scaled image, with Delete at the top-right
        // corner. For a 200 by 100 image at Scale 0.5, Left goes to (-50,0), Right to (50,0),
        // Bottom to (0,-25), Rotate to (0,25) and Delete to (50,25).
        Vector2 size = ProductImage.GetComponent<RectTransform>().sizeDelta;
        LeftButton.anchoredPosition = new Vector2(-size.x * Scale / 2, 0);
        RightButton.anchoredPosition = new Vector2(size.x * Scale / 2, 0);
        BottomButton.anchoredPosition = new Vector2(0, -size.y * Scale / 2);
        RotateButton.anchoredPosition = new Vector2(0, size.y * Scale / 2);
        DeleteButton.anchoredPosition = new Vector2(size.x * Scale / 2, size.y * Scale / 2);
    }
    /// <summary>
    /// 控制最大/小值
    /// </summary>
    /// <param name="size"></param>
    /// <returns></returns>
    public bool ClempSize(float size)
    {
        // Both bounds are inclusive: 0.2 and 2 return true, while 0.19 and 2.01 return false. The
        // method only reports the result and never changes Scale.
        if (size <= MaxZoomScale && size >= MinZoomScale)
        {
            return true;
        }
        return false;
    }
    void Start()
    {
        // The outline is an optional child named Rect. Without it RectObject stays null, and the
        // enter, exit and HideRect handlers skip it.
        if (transform.Find("Rect") != null)
        {
            RectObject = transform.Find("Rect").gameObject;
            RectObject.SetActive(false);
        }
        
        // Only the x component is read, so the image is treated as uniformly scaled; UpdateScale
        // later writes this one value to all three axes.
        Scale = ProductImage.GetComponent<RectTransform>().localScale.x;


        // Lights are built only when at least one plan exists.
        if (ModePlans.Count > 0)
        {
            CreatLights();
        }

        // Placed last so the handles are positioned from the Scale just read.
        SetButtonPosition();

    }
    /// <summary>
    /// 设置控制按钮是否显示
    /// </summary>
    /// <param name="Select"></param>
    public void Selected(bool Select)
    {
        // Only the five handles are toggled here. The outline is shown and hidden separately, by
        // pointer enter and exit and by HideRect.
        LeftButton.gameObject.SetActive(Select);
        RightButton.gameObject.SetActive(Select);
        BottomButton.gameObject.SetActive(Select);
        RotateButton.gameObject.SetActive(Select);
        DeleteButton.gameObject.SetActive(Select);
    }
    /// <summary>
    /// 新建灯光
    /// </summary>
    public void CreatLights()
    {
        // Any earlier lights are destroyed first, so changing PlanIndex and calling this again
        // leaves only the new plan's lights.
        if (Lights == null)
        {
            Lights = new List<Light>();
        }
        if (Lights.Count > 0)
        {
            ClearLight();
        }
        XmlDocument xml = new XmlDocument();
        // With no resolver set, the parser does not fetch external entities or DTDs referenced by
        // the plan text.
        xml.XmlResolver = null;
        xml.LoadXml(ModePlans[PlanIndex].PlanDetails);
        // Each child of the root element named note describes one light through its attributes.
        XmlNodeList lightNodes = xml.SelectSingleNode("note").ChildNodes;
        foreach (XmlNode lightNode in lightNodes)
        {
            // Only the type values Spot and Point create a light; any other child is skipped. Each
            // light is made from a prefab in Resources, takes its name from the node, and is
            // parented under the product image so it moves and scales with it.
            if (lightNode.Attributes["type"].Value == "Spot")
            {

                GameObject go = Instantiate(Resources.Load("Spotlight")) as GameObject;
                go.name = lightNode.Attributes["name"].Value;
                go.transform.SetParent(ProductImage.transform);
                go.transform.localPosition = GlobalClass.StringToVector3(lightNode.Attributes["position"].Value);
                go.transform.localEulerAngles = GlobalClass.StringToVector3(lightNode.Attributes["rotation"].Value);
                go.transform.localScale = GlobalClass.StringToVector3(lightNode.Attributes["scale"].Value);
                go.GetComponent<Light>().color = GlobalClass.StringToColor(lightNode.Attributes["color"].Value);
                go.GetComponent<Light>().intensity = float.Parse(lightNode.Attributes["intensity"].Value);
                go.GetComponent<Light>().range = float.Parse(lightNode.Attributes["range"].Value);
                go.GetComponent<Light>().spotAngle = float.Parse(lightNode.Attributes["spotangle"].Value);
                Lights.Add(go.GetComponent<Light>());
                // The first light added sets the shared Intensity and Range fields, so they
                // reflect the first light in the XML, not every light.
                if (Lights.Count == 1)
                {
                    Intensity = go.GetComponent<Light>().intensity;
                    Range = go.GetComponent<Light>().range;
                }

            }
            else if (lightNode.Attributes["type"].Value == "Point")
            {

                // Built the same way as the spot branch, without the spot angle.
                GameObject go = Instantiate(Resources.Load("Pointlight")) as GameObject;
                go.name = lightNode.Attributes["name"].Value;
                go.transform.SetParent(ProductImage.transform);
                go.transform.localPosition = GlobalClass.StringToVector3(lightNode.Attributes["position"].Value);
                go.transform.localEulerAngles = GlobalClass.StringToVector3(lightNode.Attributes["rotation"].Value);
                go.transform.localScale = GlobalClass.StringToVector3(lightNode.Attributes["scale"].Value);
                go.GetComponent<Light>().color = GlobalClass.StringToColor(lightNode.Attributes["color"].Value);
                go.GetComponent<Light>().intensity = float.Parse(lightNode.Attributes["intensity"].Value);
                go.GetComponent<Light>().range = float.Parse(lightNode.Attributes["range"].Value);
                Lights.Add(go.GetComponent<Light>());
                if (Lights.Count == 1)
                {
                    Intensity = go.GetComponent<Light>().intensity;
                    Range = go.GetComponent<Light>().range;
                }
            }

        }
    }
    /// <summary>
    /// 改变灯光亮度,范围
    /// </summary>
    /// <param name="intensity">强度</param>
    /// <param name="range">范围</param>
    public void SetLights(float intensity, float range, bool isopen)
    {
        // The values are stored so that later reads of Intensity, Range and IsOpenLight match what
        // the lights now show.
        Intensity = intensity;
        Range = range;
        IsOpenLight = isopen;
        // Turning the lights off shows the DefaultImage bytes. Turning them on shows the current
        // plan's picture when that plan exists and has one; otherwise the current sprite stays.
        if (!isopen)
        {
            ProductImage.sprite = ImageTool.CreatSprite(DefaultImage, TextureFormat.RGBA32);
        }
        else if (ModePlans.Count > PlanIndex && ModePlans[PlanIndex].PlanImage.Length > 0)
        {
            ProductImage.sprite = ImageTool.CreatSprite(ModePlans[PlanIndex].PlanImage, TextureFormat.RGBA32);
        }

        // Every light gets the same intensity and range, replacing the per-light values read from
        // the XML. Lights that are disabled keep the new values for when they are turned back on.
        for (int i = 0; i < Lights.Count; i++)
        {
            Lights[i].intensity = intensity;
            Lights[i].range = range;
            Lights[i].enabled = isopen;
        }
    }
    /// <summary>
    /// 改变灯光亮度,范围
    /// </summary>
    /// <param name="intensity">强度</param>
    /// <param name="range">范围</param>
    public void SetLights(float intensity, float range, bool isopen,Color color)
    {
        // Works like the three-argument overload, and also gives every light the same colour.
        Intensity = intensity;
        Range = range;
        IsOpenLight = isopen;
        if (!isopen)
        {
            ProductImage.sprite = ImageTool.CreatSprite(DefaultImage, TextureFormat.RGBA32);
        }
        else if (ModePlans[PlanIndex].PlanImage.Length > 0)
        {
            ProductImage.sprite = ImageTool.CreatSprite(ModePlans[PlanIndex].PlanImage, TextureFormat.RGBA32);
        }

        for (int i = 0; i < Lights.Count; i++)
        {
            Lights[i].intensity = intensity;
            Lights[i].range = range;
            Lights[i].color = color;
            Lights[i].enabled = isopen;
        }
    }

    /// <summary>
    /// 清除所有灯光
    /// </summary>
    private void ClearLight()
    {
        // Destroying the GameObjects removes the lights from the scene. The list is then replaced
        // with a new one, and Resources.UnloadUnusedAssets starts an asynchronous release of
        // assets that are no longer referenced.
        for (int i = 0; i < Lights.Count; i++)
        {
            Destroy(Lights[i].gameObject);
        }
        Lights = new List<Light>();
        Resources.UnloadUnusedAssets();
    }
    /// <summary>
    /// 定义单击事件委托
    /// </summary>
    public delegate void ClickEventHandler(GameObject go);
    /// <summary>
    /// 定义删除事件委托
    /// </summary>
    /// <param name="go"></param>
    public delegate void DeleteEventHandler(GameObject go);
    /// <summary>
    /// 定义委托的单击事件
    /// </summary>
    public event ClickEventHandler Click;
    /// <summary>
    /// 定义委托的删除事件
    /// </summary>
    public event DeleteEventHandler DeleteEvent;
    /// <summary>
    /// 定义委托的长按事件
    /// </summary>
    public event ClickEventHandler LongClick;

    /// <summary>
    /// 长按后执行LongClick方法
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerDown(PointerEventData eventData)
    {
        // A long press is timed only when ModePlans is set. The coroutine is started by name so
        // that OnPointerUp and Update can stop it with the same string.
        if (ModePlans != null)
        {
            Debug.Log("longpress");
            StartCoroutine("_LongPress", eventData);
        }
    }
    /// <summary>
    /// 协程
    /// </summary>
    /// <param name="eventData"></param>
    /// <returns></returns>
    IEnumerator _LongPress(PointerEventData eventData)
    {
        // The pointer must stay down for 5 seconds. OnPointerUp, or a second finger detected in
        // Update, stops the coroutine before this point.
        yield return new WaitForSeconds(5f);
        if (LongClick != null)
        {
            // Marking the event ineligible for click stops the release from also raising Click.
            // This happens only when something is subscribed to LongClick.
            eventData.eligibleForClick = false;


            Debug.Log("longpress");
            LongClick(gameObject);
        }
    }
    /// <summary>
    /// 取消长按事件的协程
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerUp(PointerEventData eventData)
    {
        // Stopping by name cancels every _LongPress coroutine running on this component, so
        // releasing before 5 seconds means LongClick never fires.
        StopCoroutine("_LongPress");
    }
    /// <summary>
    /// 拖动
    /// </summary>
    /// <param name="eventData"></param>
    public void OnDrag(PointerEventData eventData)
    {
        //只有一指拖动
        if (Input.touchCount > 1)
            return;
        Vector3 globalMousePos;
        // The pointer's screen position is projected onto the plane of this RectTransform and
        // becomes the object's position, so the pivot jumps to the pointer instead of keeping the
        // grab offset. If the point can't be projected, the object stays where it is.
        if (RectTransformUtility.ScreenPointToWorldPointInRectangle(GetComponent<RectTransform>(), eventData.position, eventData.pressEventCamera, out globalMousePos))
        {
            transform.position = globalMousePos;
        }

    }
    /// <summary>
    /// 当鼠标进入显示边框
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerEnter(PointerEventData eventData)
    {
        // Entering turns zooming on in Update and shows the outline, and exiting undoes both. As a
        // result, the mouse wheel or a pinch only scales the object under the pointer.
        if (RectObject != null)
        {
            RectObject.SetActive(true);
        }

        IsChangeScale = true;

    }
    /// <summary>
    /// 当鼠标移出隐藏边框
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerExit(PointerEventData eventData)
    {
        if (RectObject != null)
        {
            RectObject.SetActive(false);
        }

        IsChangeScale = false;
    }

    void Update()
    {
        if (!IsChangeScale)
        {
            return;
        }

        //手机触屏，两手指同时触碰屏幕
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            // A second finger cancels any pending long press. On each frame where either finger
            // moves, the spread of the two touches is compared with the last saved spread. A
            // spread that shrinks or stays equal takes 0.05 off Scale, and one that grows adds
            // 0.05, clamped to the range 0.2 to 2. For example, Scale 0.22 pinched in becomes 0.17
            // and is then clamped to 0.2.
            if (Input.touchCount > 1)//多手指
            {
                StopCoroutine("_LongPress");
                //判断是否有手指移动
                if (Input.GetTouch(0).phase == TouchPhase.Moved || Input.GetTouch(1).phase == TouchPhase.Moved)
                {
                    Vector2 tempPosition1 = Input.GetTouch(0).position;
                    Vector2 tempPosition2 = Input.GetTouch(1).position;
                    //判断是否处于缩小手势
                    if (isPinchIn(oldPosition1, oldPosition2, tempPosition1, tempPosition2))
                    {
                        //控制最小值
                        if (Scale > MinZoomScale)
                        {
                            Scale -= 0.05f;
                            Scale = Mathf.Clamp(Scale, MinZoomScale, MaxZoomScale);
                            UpdateScale();
                        }
                    }
                    //处于放大手势
                    else if (Scale < MaxZoomScale)
                    {
                        Scale += 0.05f;
                        Scale = Mathf.Clamp(Scale, MinZoomScale, MaxZoomScale);
                        UpdateScale();
                    }
                    // Saved only on frames where a finger moved, so the next comparison is against
                    // the last frame that had movement.
                    oldPosition1 = tempPosition1;
                    oldPosition2 = tempPosition2;
                }

            }
        }
        //PC平台，鼠标上下滚动滑轮
        else
        {
            // On other platforms, any non-zero wheel input changes Scale by a fixed 0.05 per
            // frame, however far the wheel turned. Scrolling down shrinks the object and scrolling
            // up grows it.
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

    }
    /// <summary>
    /// 改变缩放
    /// </summary>
    public void UpdateScale()
    {
        // The scale is applied to the image only, so the child lights move and scale with it. The
        // handles are then re-placed to stay on the edges.
        ProductImage.GetComponent<RectTransform>().localScale = new Vector3(Scale, Scale, Scale);
        SetButtonPosition();
    }
    /// <summary>
    /// 缩放
    /// </summary>
    /// <param name="scale"></param>
    public void ChangeSize(float scale)
    {
        // Any requested size is clamped to the range 0.2 to 2 before it is applied; for example, 3
        // becomes 2 and 0.1 becomes 0.2. ModeChangeSize calls this while an edge handle is
        // dragged.
        Scale = Mathf.Clamp(scale, MinZoomScale, MaxZoomScale);
        UpdateScale();
    }
    /// <summary>
    /// 判断是否放大
    /// </summary>
    /// <param name="old1"></param>
    /// <param name="old2"></param>
    /// <param name="new1"></param>
    /// <param name="new2"></param>
    /// <returns></returns>
    private bool isPinchIn(Vector2 old1, Vector2 old2, Vector2 new1, Vector2 new2)
    {
        //通过勾股定理求第一市触碰点和第二市触碰点位置,然后判断是放大还是缩小手势
        float oldDistance = Mathf.Sqrt((old1.x - old2.x) * (old1.x - old2.x) + (old1.y - old2.y) * (old1.y - old2.y));
        // Compares the straight-line distance between the two touches before and after the move.
        // Equal distances count as a pinch in, so an unchanged spread still shrinks the object.
        // For example, touches that were 300 px apart and are now 250 px apart return true.
        float newDistance = Mathf.Sqrt((new1.x - new2.x) * (new1.x - new2.x) + (new1.y - new2.y) * (new1.y - new2.y));
        if (oldDistance < newDistance)
        {
            //放大手势
            return false;
        }
        else
        {
            //缩小手势
            return true;
        }
    }
    /// <summary>
    /// Reapplies the current IsOpenLight state without changing intensity, range or colour. It
    /// switches the sprite the same way SetLights does, and enables or disables every light to
    /// match.
    /// </summary>
    public void SetOpenLight()
    {

        if (!IsOpenLight)
        {
            ProductImage.sprite = ImageTool.CreatSprite(DefaultImage, TextureFormat.RGBA32);
        }
        else if (ModePlans.Count > PlanIndex && ModePlans[PlanIndex].PlanImage.Length > 0)
        {
            ProductImage.sprite = ImageTool.CreatSprite(ModePlans[PlanIndex].PlanImage, TextureFormat.RGBA32);
        }
        for (int i = 0; i < Lights.Count; i++)
        {
            Lights[i].enabled = IsOpenLight;
        }
    }
    /// <summary>
    /// 单击执行Click单击时间
    /// </summary>
    /// <param name="eventData"></param>
    void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
    {
        // Click is raised unless a drag or a long press cleared eligibleForClick for this press.
        if (Click != null)
        {
            Click(gameObject);
        }
    }
    /// <summary>
    /// 拖动时不触发单击事件
    /// </summary>
    /// <param name="eventData"></param>
    void IBeginDragHandler.OnBeginDrag(PointerEventData eventData)
    {
        // Clearing eligibleForClick when a drag starts stops the EventSystem from sending
        // OnPointerClick on release.
        eventData.eligibleForClick = false;
    }

    /// <summary>
    /// 隐藏边框
    /// </summary>
    public void HideRect()
    {
        if (RectObject != null)
        {
            RectObject.SetActive(false);
        }
    }
    /// <summary>
    /// 删除事件
    /// </summary>
    public void DeleteModeBase()
    {
        // Only raises DeleteEvent with this GameObject; removing the object is left to the
        // subscriber. With no subscriber, nothing happens.
        if (DeleteEvent != null)
        {
            DeleteEvent(this.gameObject);
        }
    }

}
