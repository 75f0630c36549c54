/*
 * Lets the user cut a polygon out of a texture shown on screen. The user places vertices by
 * clicking while in the Add state. Each vertex is a "Move" prefab kept in Moves, and it can later
 * be dragged, deleted, or clicked to close the shape. Whenever Moves or IsClose changes,
 * SetAllDirty rebuilds the outline mesh in OnPopulateMesh. SetOriginalImage must run first to
 * supply the texture. Cut then maps the vertices into texture pixels, clears every pixel outside
 * the polygon, and stores a padded, cropped copy in ResultTexture, which Save passes to the
 * registered callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// As a Graphic it supplies its own mesh, so the outline is rebuilt whenever SetAllDirty marks it
/// dirty; IPointerClickHandler routes clicks on this rect to OnPointerClick.
/// </summary>
public class CutAreaMask : Graphic, IPointerClickHandler
{
    // 裁切槽(用来隐藏裁切好的图片)
    public GameObject Panel;

    // 原始图片
    public Texture2D OriginalTexture;

    // 原始图片组件
    public RawImage OriginalImage;

    // 最大遮罩区域尺寸
    public Vector2 MaxMaskSize = new Vector2(600, 400);

    //驱动自己主要是为了防止其他代码控制自己
    private DrivenRectTransformTracker m_Tracker;

    // 自己的transform
    private RectTransform rt;

    // 绘制线的颜色
    public Color LineColor;

    // 线粗
    public float LineThicknes = 1;

    // 放大镜
    public GameObject AMagnifyingGlass;

    // 放大镜显示图片
    private RawImage MagnifyingGlassImage;

    // 遮罩的状态
    public MaskState State;

    // 顶点的集合
    public List<RectTransform> Moves = new List<RectTransform>();

    // 多边形是否闭合
    private bool IsClose;

    // 添加区域块
    public Toggle AddToggle;

    // 删除区域块
    public Toggle DeleteToggle;

    // 闭合后换成截取按钮
    public GameObject CloseBtn;
    /// <summary>
    /// SetIsClose keeps this and CloseBtn in opposite active states.
    /// </summary>
    public GameObject CutBtn;

    // 成功后的回调
    public UnityAction<Texture2D> CallBack;
    // 裁剪好的图片
    public Texture2D ResultTexture;

    /// <summary>
    /// Only ChangeState writes this; OnPointerClick acts only in Add, while PointClick deletes in
    /// Delete and closes in Add.
    /// </summary>
    public enum MaskState
    {
        /// <summary>
        /// 啥也不干
        /// </summary>
        None,

        /// <summary>
        /// 添加遮罩块
        /// </summary>
        Add,

        /// <summary>
        /// 删除遮罩块
        /// </summary>
        Delete
    }

    // 绘制线需要的2个数据，线的起点和线的终点
    public struct LineData
    {
        // 线段四个角的点
        public Vector2 p0, p1, p2, p3;
        // 起点和终点
        public Vector2 c0, c1;

        /// <summary>
        /// Builds the rectangle around a segment by offsetting both ends half the thickness along
        /// the normal, which is the direction rotated 90° counterclockwise. Example: (0,0) to
        /// (10,0) with thickness 2 gives normal (0,1), p0 (0,1), p1 (0,-1), p2 (10,-1), p3 (10,1).
        /// So p0/p3 lie on the normal side and p1/p2 on the other. If both points are equal the
        /// direction is zero and all four corners collapse onto the point.
        /// </summary>
        public LineData(Vector2 startPoint, Vector2 endPoint, float lineThicknes)
        {
            // 两点确定一条线段
            var normalized = (endPoint - startPoint).normalized;
            // 法线
            Vector2 normal = Quaternion.Euler(0, 0, 90) * normalized;

            c0 = startPoint;
            c1 = endPoint;
            // 加减，2个点1条线段，1条线段需要四个点确定一个面
            p0 = normal * 0.5f * lineThicknes + startPoint;
            p1 = -normal * 0.5f * lineThicknes + startPoint;
            p2 = -normal * 0.5f * lineThicknes + endPoint;
            p3 = normal * 0.5f * lineThicknes + endPoint;
        }
    }

    /// <summary>
    /// ContextMenu lets Awake be rerun from the inspector.
    /// </summary>
    [ContextMenu("Awake")]
    protected override void Awake()
    {
        // 获取UI图形化相关组件
        rt = GetComponent<RectTransform>();

        // 获取组件
        if (AMagnifyingGlass != null)
        {
            // A child named exactly "BigImage" with a RawImage must exist under the magnifier,
            // otherwise GetComponent is called on null.
            MagnifyingGlassImage = AMagnifyingGlass.transform.Find("BigImage").GetComponent<RawImage>();
        }

        // With a centered pivot, rt.rect spans -size/2..size/2, so Cut and DragMove can add half
        // the size to shift a position to a bottom-left origin.
        rt.pivot = Vector2.one * 0.5f;

        // 刷新
        // 重绘
        SetAllDirty();
    }

    /// <summary>
    /// 加载原始图片
    /// </summary>
    /// <param name="Tex">图片纹理</param>
    /// <param name="_callBack">确定回调</param>
    /// <returns></returns>
    public bool SetOriginalImage(Texture2D Tex, UnityAction<Texture2D> _callBack)
    {
        //加载的图片不是太小
        if (Tex.width > 100 && Tex.height > 100)
        {
            //设置确定回调
            CallBack = _callBack;
            //修改原始图
            OriginalTexture = Tex;
            // Textures with either side of 100 or less fall through to return false and leave
            // every field unchanged.
            OriginalImage.texture = Tex;

            //还原
            for (int i = 0; i < Moves.Count; i++)
            {
                // The vertex objects are destroyed before the list is cleared, so none stay in the
                // scene.
                Destroy(Moves[i].gameObject);
            }
            Moves.Clear();
            // Reopening restores CloseBtn and makes the Add toggle usable again for the new image.
            SetIsClose(false);


            //计算得到缩放比率
            var w = Tex.width / MaxMaskSize.x;
            var h = Tex.height / MaxMaskSize.y;
            // The larger ratio fits the image inside MaxMaskSize with its aspect kept; e.g.
            // 1200x600 against 600x400 gives ratios 2 and 1.5, so max 2 and a 600x300 display,
            // while 300x200 gives 0.5 and is enlarged to 600x400.
            var max = Mathf.Max(w, h);
            //设置大小
            OriginalImage.GetComponent<RectTransform>().sizeDelta = new Vector2(Tex.width / max, Tex.height / max);

            //设置放大镜
            if (MagnifyingGlassImage != null)
            {
                MagnifyingGlassImage.texture = Tex;
                // The magnifier shows the texture at three times the display size; DragMove reads
                // this sizeDelta.x to place it.
                MagnifyingGlassImage.GetComponent<RectTransform>().sizeDelta = OriginalImage.GetComponent<RectTransform>().sizeDelta * 3;
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// 点击
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerClick(PointerEventData eventData)
    {
        //如果已经闭合了，去掉点击事件
        if (IsClose)
        {
            // A closed polygon ignores clicks, so vertices can only be added again after a
            // deletion reopens it.
            return;
        }

        if (State == MaskState.Add)
        {
            // 将屏幕坐标转换为rt坐标        // 相机
            if (RectTransformUtility.ScreenPointToLocalPointInRectangle(rt, eventData.position, eventData.pressEventCamera, out Vector2 temp))
            {
                // The prefab loaded from Resources must carry both DragPoint and RectTransform.
                GameObject Move = Instantiate(Resources.Load("Move")) as GameObject;
                Move.GetComponent<DragPoint>().Mask = this;
                RectTransform MoveRt = Move.GetComponent<RectTransform>();

                // 设置位置、父物体等
                MoveRt.SetParent(rt, false);
                // worldPositionStays false keeps the local point unchanged, so anchoredPosition
                // receives the point in this rect's local space.
                MoveRt.anchoredPosition = temp;

                // 是否重合
                if (!IsCoincidence(MoveRt))
                {
                    Moves.Add(MoveRt);
                    SetAllDirty();
                }
                else
                {
                    Destroy(Move);
                }
            }
        }
    }

    /// <summary>
    /// 点击到移动的点
    /// </summary>
    /// <param name="Move"></param>
    public void PointClick(RectTransform Move)
    {
        if (State == MaskState.Delete)
        {
            // Removing any vertex reopens a closed polygon, since the remaining edges no longer
            // form the closed shape.
            Moves.Remove(Move);
            Destroy(Move.gameObject);

            if (IsClose)
            {
                SetIsClose(false);
            }

            SetAllDirty();
        }

        if (State == MaskState.Add)
        {
            // 如果拖动点为起始点，则闭合多边形
            if (Move == Moves[0])
            {
                ClosePolygon();
            }
        }
    }

    /// <summary>
    /// 设置闭合后的ui
    /// </summary>
    /// <param name="isclose"></param>
    private void SetIsClose(bool isclose)
    {
        IsClose = isclose;

        if (IsClose)
        {
            CloseBtn.SetActive(false);
            CutBtn.SetActive(true);

            // 不能继续添加,也不能删除
            AddToggle.isOn = false;
            // When closed, Add is switched off and locked while Delete stays usable; a delete then
            // calls SetIsClose(false), which unlocks Add.
            AddToggle.interactable = false;

            DeleteToggle.isOn = false;
        }
        else
        {
            CloseBtn.SetActive(true);
            CutBtn.SetActive(false);

            AddToggle.interactable = true;
        }
    }

    /// <summary>
    /// 按钮触发
    /// 改变状态
    /// </summary>
    /// <param name="Tog"></param>
    public void ChangeState(Toggle Tog)
    {
        if (Tog.isOn)
        {
            // The toggle's GameObject name must be exactly "Add" or "Delete"; any other name
            // changes nothing.
            switch (Tog.name)
            {
                case "Add":
                    State = MaskState.Add;
                    break;
                case "Delete":
                    State = MaskState.Delete;
                    break;
            }
        }
        else
        {
            switch (Tog.name)
            {
                case "Add":
                    // Switching a toggle off resets to None only if its own state is current, so
                    // an off event arriving after the other toggle's on event does not wipe the
                    // new state.
                    if (State == MaskState.Add)
                    {
                        State = MaskState.None;
                    }
                    break;
                case "Delete":
                    if (State == MaskState.Delete)
                    {
                        State = MaskState.None;
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// 裁剪按钮触发
    /// </summary>
    public void Cut()
    {
        //第一步
        //在原始图片上决定是否显示该像素点
        Texture2D maskedTexture = new Texture2D(OriginalTexture.width, OriginalTexture.height, TextureFormat.RGBA32, false);
        //设置滤波模式
        maskedTexture.filterMode = FilterMode.Point;
        // The result starts as an RGBA32 copy of the source, so transparency can be written
        // regardless of the source format.
        maskedTexture.SetPixels32(OriginalTexture.GetPixels32());

        //计算比例
        var b = new Bounds(rt.rect.center, rt.rect.size);
        //获取图片大小，得到比例
        var size = b.size;
        // A single ratio from the widths is used for both axes, so the mapping is only accurate
        // when this rect has the displayed image's size and aspect.
        var OriginalTextureScaleToSize = OriginalTexture.width / size.x;

        //转换坐标点
        Vector2[] Poss = new Vector2[this.Moves.Count];
        for (int i = 0; i < this.Moves.Count; i++)
        {
            // Example: texture width 1200 and rect 600x300 give ratio 2; a vertex at (-300,0)
            // becomes (0,150)+... i.e. (-300+300, 0+150)*2 = (0,300) in pixels.
            Poss[i] = (this.Moves[i].anchoredPosition + (Vector2)b.size * 0.5f) * OriginalTextureScaleToSize;
        }

        // Every pixel is tested against every edge, so cost grows with width × height × vertex
        // count; Moves must not be empty or the polygon test indexes past the array.
        for (int i = 0; i < maskedTexture.width; i++)
        {
            for (int j = 0; j < maskedTexture.height; j++)
            {
                if (!IsPointInPolygon(new Vector2(i, j), Poss))
                {
                    // Pixels are tested at their integer corner coordinates, and those outside
                    // become fully transparent.
                    maskedTexture.SetPixel(i, j, Color.clear);
                }
            }
        }
        // Apply uploads the edited pixels so OriginalImage can display them and GetPixels below
        // reads the masked data.
        maskedTexture.Apply();    //● 将颜色应用到GPU

        //得到最小包围盒
        BoundingBox Temp = GetBoundingBox(Poss);
        // The padding is 5 pixels per side. Example: MinX 100.7 and MaxX 300.2 floor to 100 and
        // 300, giving Width 200 and a texture 210 wide.
        var v = new Texture2D(Temp.Width + 10, Temp.Height + 10, TextureFormat.RGBA32, false);     //为了效果好一点，加10，不想加也可以
        v.filterMode = FilterMode.Point;
        //全部填充成透明
        for (int i = 0; i < v.width; i++)
        {
            for (int j = 0; j < v.height; j++)
            {
                // New textures are not cleared by default, so the padding is filled with
                // transparency pixel by pixel before the crop is copied in.
                v.SetPixel(i, j, Color.clear);
            }
        }
        //设置颜色
        v.SetPixels(5, 5, Temp.Width, Temp.Height, maskedTexture.GetPixels(Temp.MinX, Temp.MinY, Temp.Width, Temp.Height));//● 可以像素组成一个矩形应用,并对这些矩形像素进行颜色设置
        //应用GPU
        v.Apply(false);
        //赋值给结果
        ResultTexture = v;
        // The full-size masked image is shown on screen, while ResultTexture holds only the
        // cropped part.
        OriginalImage.texture = maskedTexture;
    }

    /// <summary>
    /// 保存
    /// </summary>
    public void Save()
    {
        //如果注册了方法，则调用，没注册方法，就关闭
        if (CallBack != null)
        {
            // Passes whatever Cut last stored; on this path the panel stays open.
            CallBack.Invoke(ResultTexture);
        }
        else
        {
            ClosePanel();
        }
    }

    /// <summary>
    /// 关闭面板
    /// </summary>
    public void ClosePanel()
    {
        //关闭
        Panel.SetActive(false);
    }

    /// <summary>
    /// 闭合多边形
    /// </summary>
    public void ClosePolygon()
    {
        SetIsClose(true);
        // SetAllDirty rebuilds the outline so the closing segment back to the first vertex is
        // drawn.
        SetAllDirty();
    }

    // 包围盒的表示
    public struct BoundingBox
    {
        public int MinX, MaxX;
        public int MinY, MaxY;

        //长宽
        public int Width;
        public int Height;

        public BoundingBox(int minX, int maxX, int minY, int maxY)
        {
            MinX = minX;
            MaxX = maxX;
            MinY = minY;
            MaxY = maxY;

            // Width and Height are plain differences, so a box whose min and max are equal has
            // zero size.
            Width = maxX - MinX;
            Height = maxY - minY;
        }
    }

    /// <summary>
    /// 获取包围盒
    /// </summary>
    /// <param name="polygon"></param>
    /// <returns></returns>
    private BoundingBox GetBoundingBox(Vector2[] polygon)
    {
        //最大最小值
        float minX = polygon[0].x;
        // Seeding from element 0 requires a non-empty array.
        float maxX = polygon[0].x;
        float minY = polygon[0].y;
        float maxY = polygon[0].y;

        for (int i = 0; i < polygon.Length; i++)
        {
            // 获取最小值
            if (polygon[i].x < minX)
            {
                minX = polygon[i].x;
            }

            // 获取最大值
            if (polygon[i].x > maxX)
            {
                maxX = polygon[i].x;
            }

            // 获取最小值
            if (polygon[i].y < minY)
            {
                minY = polygon[i].y;
            }

            // 获取最大值
            if (polygon[i].y > maxY)
            {
                maxY = polygon[i].y;
            }
        }

        // Flooring rounds toward lower pixel indices, so the box ends at the pixel holding the
        // maximum coordinate.
        return new BoundingBox(Mathf.FloorToInt(minX), Mathf.FloorToInt(maxX), Mathf.FloorToInt(minY), Mathf.FloorToInt(maxY));
    }

    /// <summary>
    /// 绘制函数
    /// </summary>
    /// <param name="vh"></param>
    protected override void OnPopulateMesh(VertexHelper vh)
    {
        // A rebuild can arrive before Awake has cached rt; nothing is drawn until then.
        if (rt == null)
        {
            return;
        }

        //驱动自己
        m_Tracker.Add(this, rt, DrivenTransformProperties.Pivot);

        // 采用多边形的方式绘制描边
        vh.Clear();

        // 少于2个就不需要绘制了
        if (Moves.Count < 2)
        {
            // The mesh was cleared above, so fewer than two vertices leave nothing drawn.
            return;
        }

        //两个点集合，线段上4个点
        //一条线段是多个点组成的
        List<Vector2> points = new List<Vector2>();
        //所有线段的每两个点组成的线段数据
        List<LineData> lines = new List<LineData>();

        // **区分顶点和中点问题**
        //所有为了好区分，存储所有顶点
        List<Vector2> TempMove = new List<Vector2>();
        for (int i = 0; i < Moves.Count; i++)
        {
            TempMove.Add(Moves[i].anchoredPosition);
        }

        // 遍历得到线的数据
        for (int i = 0; i < TempMove.Count; i++)
        {
            // 如果是最后一个，并且是闭合的
            if (i == TempMove.Count - 1)
            {
                if (IsClose)
                {
                    lines.Add(new LineData(TempMove[i], TempMove[0], LineThicknes));
                }
            }
            else
            {
                lines.Add(new LineData(TempMove[i], TempMove[i + 1], LineThicknes));
            }
        }

        /*遍历得到线的4个点，分别是线的2个起点，线的2个终点
         *但是会发现每两条线的点数据会有重合
         *所以需要2条线需要做特异处理      
         */
        for (int i = 0; i < lines.Count; i++)
        {
            // 未闭合时添加起点
            if (!IsClose)
            {
                // An open outline gives each segment its own starting pair, so after the last
                // segment it ends with square caps.
                points.Add(lines[i].p1);
                points.Add(lines[i].p0);
            }

            // 采用数学方法计算点
            // 如果是最后一条了
            if (i == lines.Count - 1)
            {
                // 如果闭合了
                if (IsClose)
                {
                    // 2个交点
                    Vector2 intersection1 = lines[i].p2;
                    // Each corner defaults to the segment's unmitered end and is replaced by the
                    // meeting point of matching edges of adjacent segments. For a right turn from
                    // (0,0)-(10,0) to (10,0)-(10,10) with thickness 2, the results are (11,-1) and
                    // (9,1).
                    IntersectionPoint(lines[i].p1, lines[i].p2, lines[0].p1, lines[0].p2, ref intersection1);
                    Vector2 intersection2 = lines[i].p3;
                    IntersectionPoint(lines[i].p0, lines[i].p3, lines[0].p0, lines[0].p3, ref intersection2);
                    points.Add(intersection1);
                    points.Add(intersection2);
                }
                else
                {
                    // 如果不是闭合的，那就直接添加
                    points.Add(lines[i].p2);
                    points.Add(lines[i].p3);
                }
            }
            else
            {
                // 如果不是最后一条
                // 计算交叉点
                Vector2 intersection1 = lines[i].p2;
                // The return value is ignored; when the edges are parallel the preset p2/p3 stays
                // in place.
                IntersectionPoint(lines[i].p1, lines[i].p2, lines[i + 1].p1, lines[i + 1].p2, ref intersection1);
                Vector2 intersection2 = lines[i].p3;
                IntersectionPoint(lines[i].p0, lines[i].p3, lines[i + 1].p0, lines[i + 1].p3, ref intersection2);
                points.Add(intersection1);
                points.Add(intersection2);
            }
        }

        // 绘制基于mesh
        var vert = UIVertex.simpleVert;
        vert.color = LineColor;

        // 顶点
        for (int i = 0; i < points.Count; i++)
        {
            vert.position = points[i];
            vh.AddVert(vert);
        }

        // 三角形
        for (int i = 0; i < points.Count; i += 2)
        {
            if (i == points.Count - 2)
            {
                if (IsClose)
                {
                    // A closed outline has one corner pair per joint, and this last quad links the
                    // final pair back to pair 0 to finish the ring.
                    vh.AddTriangle(i, 0, 1);
                    vh.AddTriangle(i, 1, i + 1);
                }
            }
            else
            {
                // Each quad joins pair i/i+1 to the next pair; in an open outline, every other
                // quad fills the gap between a miter and the next segment's starting pair.
                vh.AddTriangle(i, i + 2, i + 3);
                vh.AddTriangle(i, i + 3, i + 1);
            }
        }

    }

    /// <summary>
    /// 拖动移动的方法
    /// (小顶点)
    /// </summary>
    /// <param name="Move"></param>
    /// <param name="Offset"></param>
    public void DragMove(RectTransform Move, Vector2 Delta)
    {
        //记录原坐标
        Vector2 LastPos = Move.anchoredPosition;
        // Delta is in this rect's local units, added straight to the vertex position.
        Vector2 NowPos = Move.anchoredPosition + Delta;

        //不让拖动点出去
        var b = new Bounds(rt.rect.center, rt.rect.size);//限制在传进来的画布内

        //限制后的坐标
        var newx = NowPos.x;
        var newy = NowPos.y;
        // The position is clamped to the rect; e.g. rect 600x300 and (350,-200) becomes
        // (300,-150).
        if (!b.Contains(NowPos))
        {
            if (newx > b.max.x)//当前大于最大值
            {
                newx = b.max.x;
            }
            if (newx < b.min.x)//当前小于最小值
            {
                newx = b.min.x;
            }
            if (newy > b.max.y)//当前大于最大值
            {
                newy = b.max.y;
            }
            if (newy < b.min.y)//当前小于最小值
            {
                newy = b.min.y;
            }
        }
        NowPos = new Vector2(newx, newy);

        //设置
        Move.anchoredPosition = NowPos;

        //是否重合
        if (IsCoincidence(Move))
        {
            // A move landing within 20 units of another vertex is rejected entirely, so the vertex
            // stays at its previous position.
            Move.anchoredPosition = LastPos;
        }

        if (MagnifyingGlassImage != null)
        {
            float OriginalToTrue = OriginalImage.texture.width / b.size.x;
            // Example: texture width 1200, rect 600x300 and vertex at (0,0) give ratio 2 and pixel
            // position (600,300).
            Vector2 TruePos = (Move.anchoredPosition + (Vector2)b.size * 0.5f) * OriginalToTrue;
            RectTransform TempRt = MagnifyingGlassImage.GetComponent<RectTransform>();
            // The magnifier image is shifted in the opposite direction, scaled by its width per
            // texture pixel; with sizeDelta.x 1800 the example above gives (-900,-450).
            TempRt.anchoredPosition = -TruePos * TempRt.sizeDelta.x / OriginalImage.texture.width;
        }

        // 开始形变
        // 重绘
        SetAllDirty();
    }

    /// <summary>
    /// 是否重合
    /// </summary>
    /// <param name="Move"></param>
    /// <returns></returns>
    private bool IsCoincidence(RectTransform Move)
    {
        for (int i = 0; i < Moves.Count; i++)
        {
            //移动的点已经存在
            if (Moves[i] != Move)
            {
                // The distance is in local UI units, and the vertex being tested is skipped by
                // reference so it never matches itself.
                if ((Move.anchoredPosition - Moves[i].anchoredPosition).magnitude < 20f)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// 求线的交叉点
    /// </summary>
    /// <param name="a1"></param> 第一条线的起点
    /// <param name="a2"></param> 第一条线的终点
    /// <param name="b1"></param> 第二条线的起点
    /// <param name="b2"></param> 第二条线的终点
    /// <param name="OutPoint"></param> 结果交点
    /// <returns></returns>
    private bool IntersectionPoint(Vector2 a1, Vector2 a2, Vector2 b1, Vector2 b2, ref Vector2 OutPoint)
    {
        //竖直的情况
        if (Mathf.Approximately(a1.x, a2.x))
        {
            //两条线都是竖直的
            if (Mathf.Approximately(b1.x, b2.x))
            {
                // OutPoint is left untouched whenever false is returned, so callers keep their
                // preset default.
                return false;
            }

            OutPoint.x = a1.x;
            OutPoint.y = (OutPoint.x - b1.x) * (b2.y - b1.y) / (b2.x - b1.x) + b1.y;
            return true;
        }

        if (Mathf.Approximately(b1.x, b2.x))
        {
            //两条线都是竖直的
            if (Mathf.Approximately(a1.x, a2.x))
            {
                return false;
            }

            OutPoint.x = b1.x;
            OutPoint.y = (OutPoint.x - a1.x) * (a2.y - a1.y) / (a2.x - a1.x) + a1.y;
            return true;
        }

        // 斜率
        var k1 = (a1.y - a2.y) / (a1.x - a2.x);
        var k2 = (b1.y - b2.y) / (b1.x - b2.x);

        // 平行线
        if (Mathf.Approximately(k1, k2))
        {
            return false;
        }

        // 计算坐标(也就是算斜式方程以及解方程组)
        OutPoint.x = (k1 * a1.x - k2 * b1.x + (b1.y - a1.y)) / (k1 - k2);
        OutPoint.y = a1.y + (OutPoint.x - a1.x) * k1;
        return true;
    }

    /// <summary>
    /// 是否是多边形内的点
    /// (射线法)
    /// </summary>
    /// <param name="point"></param> 需要判断的点
    /// <param name="polygon"></param> 多边形
    /// <returns></returns>
    public bool IsPointInPolygon(Vector2 point, Vector2[] polygon)
    {
        int polygonLength = polygon.Length;
        int i = 0;
        bool condition = false;
        float x = point.x;
        float y = point.y;

        float x1, y1, x2, y2;
        // Starting from the last vertex makes the first edge checked the closing edge back to
        // vertex 0; the array must be non-empty.
        Vector2 data = polygon[polygonLength - 1];
        x2 = data.x;
        y2 = data.y;
        while (i < polygonLength)
        {
            x1 = x2; y1 = y2;
            data = polygon[i++];
            x2 = data.x; y2 = data.y;
            // Even-odd ray cast toward +x. The strict comparisons count a vertex lying on the ray
            // only once, and they guarantee y1 ≠ y2 before the division. Example: in square
            // (0,0),(10,0),(10,10),(0,10), the point (5,5) crosses only the edge at x=10, so the
            // result is true.
            condition ^= ((y2 > y) ^ (y1 > y)) && ((x - x2) < (y - y2) * (x1 - x2) / (y1 - y2));
        }

        return condition;
    }
}
