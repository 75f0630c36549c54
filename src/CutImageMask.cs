/*
 * Implements a rectangular crop tool over a UI image. Eight child handles, at the corners and edge
 * midpoints, outline a crop rectangle inside this graphic's rect. The mesh shades the area outside
 * that rectangle and draws a border along its edges. Handle drags arrive through DragMove, and
 * drags of the whole rectangle arrive through OnDrag and SetMovesPosition. Both keep the handles
 * inside the rect and recompute the edge midpoints before marking the mesh dirty. OnPopulateMesh,
 * Raycast and GetCutTex all read the handle positions. GetCutTex maps the rectangle into texture
 * pixels and shows the cut region. Awake must run first, since it caches the rect and the handles
 * that every other method uses.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;

public class CutImageMask : Graphic, IDragHandler
{
    /// <summary>
    /// Marks the pivot as driven by this component in OnPopulateMesh, so the editor shows it as
    /// controlled here. Awake forces that pivot to the center.
    /// </summary>
    private DrivenRectTransformTracker m_Tracker;
    public GameObject Panel;
    public GameObject AMagnifyingGlass;
    /// <summary>
    /// Box that RefreshImageSize fits the displayed image into while keeping its aspect ratio.
    /// </summary>
    public Vector2 MaxMaskSize=new Vector2(600,400);
    public RawImage BigImage; //放大镜图片
    public RawImage OriginalImage;//原图片
    public Texture2D OriginalTexture;
    private RectTransform rt;
    /// <summary>
    /// Crop handles, found by child name in Awake: 0 top-left, 1 top-middle, 2 top-right, 3
    /// right-middle, 4 bottom-right, 5 bottom-middle, 6 bottom-left, 7 left-middle. Their
    /// anchoredPositions are used directly as local coordinates of this rect, with the origin at
    /// its centered pivot.
    /// </summary>
    private RectTransform Move0, Move1, Move2, Move3, Move4, Move5, Move6, Move7, Move8;
    /// <summary>
    /// Outer corners of this rect (top-left, top-right, bottom-right, bottom-left), refreshed on
    /// every mesh rebuild.
    /// </summary>
    private  Vector2 Self0, Self1,Self2,Self3;

    public  Color LineColor;
    /// <summary>
    /// Width of the crop border in local units, scaled and clamped in Awake.
    /// </summary>
    public float LineThicknes=1f;
    /// <summary>
    /// Receives the current (possibly cropped) texture when Save is called. It is replaced by each
    /// successful SetOriginalImage.
    /// </summary>
    public UnityAction<Texture2D> CallBack;

    private static Dictionary<string, int> hy;
    /// <summary>
    /// Scales the displayed image by one factor, so the larger of its two overflows fits
    /// MaxMaskSize exactly. With 600x400 and a 1200x400 texture, aspX=2 and aspY=1, so asp=2 and
    /// the size becomes 600x200. A 300x200 texture gives asp=0.5 and is enlarged to 600x400.
    /// </summary>
    private void RefreshImageSize()
    {

        //刷新img
        if (OriginalImage.texture)
        {
            //计算缩小比例
            int width = OriginalImage.texture.width;
            int height = OriginalImage.texture.height;
            float aspX = width / MaxMaskSize.x;
            float aspY = height / MaxMaskSize.y;
            float asp = Mathf.Max(aspX, aspY);
            OriginalImage.GetComponent<RectTransform>().sizeDelta = new Vector2(width / asp, height / asp);
        }
    }
    [ContextMenu("Awake")]
    protected override void Awake()
    {
        // Shrinks the configured thickness, then raises it to at least 1. For example, 4 becomes
        // 3.75, and 1 becomes 0.9375 and is raised back to 1. Each extra run of Awake from the
        // context menu scales it again.
        LineThicknes = 0.9375f * LineThicknes;
        LineThicknes = LineThicknes < 1 ? 1 : LineThicknes;
        rt = GetComponent<RectTransform>();
        // A centered pivot makes the rect span -size/2..+size/2. SetAdjustPoint and the pixel
        // mapping in DragMove and GetCutTex rely on this.
        rt.pivot = new Vector2(0.5f, 0.5f);
        // Each Find must succeed. A missing child name throws here and leaves the handles unset
        // for every later method.
        Move0 = transform.Find("LeftTop").GetComponent<RectTransform>();
        Move1 = transform.Find("MiddleTop").GetComponent<RectTransform>();
        Move2 = transform.Find("RightTop").GetComponent<RectTransform>();
        Move3 = transform.Find("RightMiddle").GetComponent<RectTransform>();
        Move4 = transform.Find("RightBottom").GetComponent<RectTransform>();
        Move5 = transform.Find("MiddleBottom").GetComponent<RectTransform>();
        Move6 = transform.Find("LeftBottom").GetComponent<RectTransform>();
        Move7 = transform.Find("LeftMiddle").GetComponent<RectTransform>();
        // The magnifier shows the same texture as the main image. OriginalTexture keeps the source
        // that ResetTexture restores.
        BigImage.texture = OriginalImage.texture;
        OriginalTexture = OriginalImage.texture as Texture2D;
        RefreshImageSize();
        SetAdjustPoint();
        Debug.Log("Awake");
    }
    private Vector2 GetRectSize(RectTransform RT)
    {
        Bounds bounds = new Bounds(RT.rect.center, RT.rect.size);
        return bounds.size;
    }
    /// <summary>
    /// 重置为原图片
    /// </summary>
    public void ResetTexture()
    {
        // Undoes any crop by showing the last source texture again. The magnifier is resized to
        // three times the fitted size, and the handles are reset to cover the full rect.
        OriginalImage.texture = OriginalTexture;
        BigImage.texture = OriginalTexture;
        RefreshImageSize();
        BigImage.GetComponent<RectTransform>().sizeDelta = OriginalImage.GetComponent<RectTransform>().sizeDelta * 3f;
        SetAdjustPoint();
    }
    /// <summary>
    /// 设置图片
    /// </summary>
    /// <param name="Tex"></param>
    public bool SetOriginalImage(Texture2D Tex, UnityAction<Texture2D> _callback)
    {
        // Both sides must exceed 100 pixels. Otherwise nothing changes, the previous callback
        // stays, and false is returned.
        if (Tex.width > 100 && Tex.height > 100)
        {
            CallBack = _callback;
            OriginalTexture = Tex;
            OriginalImage.texture = Tex;
            //层叠比例
            float aspX = Tex.width / MaxMaskSize.x;
            float aspY = Tex.height / MaxMaskSize.y;
            float asp = Mathf.Max(aspX, aspY);
            OriginalImage.GetComponent<RectTransform>().sizeDelta = new Vector2(Tex.width / asp, Tex.height / asp);

            BigImage.texture = Tex; 
            // The magnifier image is three times the displayed size. DragMove positions it on the
            // basis of that ratio.
            BigImage.GetComponent<RectTransform>().sizeDelta = OriginalImage.GetComponent<RectTransform>().sizeDelta* 3f;
            RefreshImageSize();
            // Resets the crop rectangle to the whole rect for the new texture.
            SetAdjustPoint();

            return true;
        }
        return false;
    }
    /// <summary>
    /// 取消
    /// </summary>
    public void Cancel()
    { 
        // Hides the panel only. The texture shown and any crop already applied stay as they are.
        Panel.SetActive(false);
    }
    /// <summary>
    /// 保存
    /// </summary>
    public void Save()
    {
        if(CallBack!=null)
        {
            // Passes whatever OriginalImage shows now. This is the cut texture if GetCutTex ran,
            // or else the source.
            CallBack(OriginalImage.texture as Texture2D);
        }
        Cancel();
    }
    /// <summary>
    /// 设置调整点位置
    /// </summary>
    public void SetAdjustPoint()
    {
        //根据大小设置
        Bounds bounds = new Bounds(rt.rect.center, rt.rect.size);
        // Corners go to the rect's half-extents, so the crop rectangle starts as the full rect.
        // For a 600x400 rect, top-left is (-300,200) and bottom-right is (300,-200).
        Vector2 mSize = bounds.size;
        Move0.anchoredPosition = new Vector2(-mSize.x, mSize.y) * 0.5f;
        Move2.anchoredPosition = new Vector2(mSize.x, mSize.y) * 0.5f;
        Move4.anchoredPosition = new Vector2(mSize.x, -mSize.y) * 0.5f;
        Move6.anchoredPosition = new Vector2(-mSize.x, -mSize.y) * 0.5f;
        // Direction times half the length, plus the start, is the midpoint of the two corners.
        // Top-middle here is (0,200). The same pattern places the other three edge handles.
        Move1.anchoredPosition = ((Move2.anchoredPosition - Move0.anchoredPosition).normalized * 0.5f * (Move2.anchoredPosition - Move0.anchoredPosition).magnitude) + Move0.anchoredPosition;
        Move7.anchoredPosition = ((Move6.anchoredPosition - Move0.anchoredPosition).normalized * 0.5f * (Move6.anchoredPosition - Move0.anchoredPosition).magnitude) + Move0.anchoredPosition;
        Move3.anchoredPosition = ((Move4.anchoredPosition - Move2.anchoredPosition).normalized * 0.5f * (Move4.anchoredPosition - Move2.anchoredPosition).magnitude) + Move2.anchoredPosition;
        Move5.anchoredPosition = ((Move4.anchoredPosition - Move6.anchoredPosition).normalized * 0.5f * (Move4.anchoredPosition - Move6.anchoredPosition).magnitude) + Move6.anchoredPosition;
        //界面层更新
        SetAllDirty();
    }
    protected override void OnPopulateMesh(VertexHelper vh)
    {
        // Before Awake has cached rt, no vertices are added.
        if (rt == null)
        {
            return;
        }
        m_Tracker.Add(this, rt, DrivenTransformProperties.Pivot);
        Bounds bounds = new Bounds(rt.rect.center, rt.rect.size);

        Self0 = new Vector2(bounds.min.x, bounds.max.y);
        Self1 = new Vector2(bounds.max.x, bounds.max.y);
        Self2 = new Vector2(bounds.max.x, bounds.min.y);
        Self3 = new Vector2(bounds.min.x, bounds.min.y);

        
     
        vh.Clear();
        UIVertex vertex = UIVertex.simpleVert;
        // The graphic color fills the area outside the crop rectangle. LineColor is used only for
        // the border quads below.
        vertex.color = color;
        //添加点
        vertex.position = Move0.anchoredPosition;
        vh.AddVert(vertex);
        vertex.position = Move2.anchoredPosition;
        vh.AddVert(vertex);

        vertex.position = Move4.anchoredPosition;
        vh.AddVert(vertex);
        vertex.position = Move6.anchoredPosition;
        vh.AddVert(vertex);

        vertex.position = Self0;
        vh.AddVert(vertex);
        vertex.position = Self1;
        vh.AddVert(vertex);
        vertex.position = Self2;
        vh.AddVert(vertex);
        vertex.position = Self3;
        vh.AddVert(vertex);

        //添加四个顶角
        vh.AddTriangle(0, 4, 5);
        vh.AddTriangle(0, 5, 1);
        vh.AddTriangle(1, 6, 5);
        vh.AddTriangle(1, 6, 2);
        vh.AddTriangle(2, 6, 7);
        vh.AddTriangle(2, 7, 3);
        vh.AddTriangle(3, 7, 4);
        vh.AddTriangle(3, 4, 0);


        // Vertices 8 and 9 lie half a thickness outside the top-left and top-right corners, and 11
        // and 10 lie half a thickness inside them. The border is therefore centered on the crop
        // edge.
        vertex.position = Move0.anchoredPosition + new Vector2(-0.5f * LineThicknes, 0.5f * LineThicknes);
        vertex.color = LineColor;
        vh.AddVert(vertex);
        vertex.position = Move2.anchoredPosition + new Vector2(0.5f * LineThicknes, 0.5f * LineThicknes);
        vh.AddVert(vertex);
        vertex.position = Move2.anchoredPosition + new Vector2(-0.5f * LineThicknes, -0.5f * LineThicknes);
        vh.AddVert(vertex);
        vertex.position = Move0.anchoredPosition + new Vector2(0.5f * LineThicknes, -0.5f * LineThicknes);
        vh.AddVert(vertex);

        // Top border bar. The bars below reuse the shared corner vertices (9/10 for the right bar,
        // 12/13 for the bottom bar, 14/15 and 8/11 for the left bar), so each edge adds only two
        // vertices.
        vh.AddTriangle(8, 9, 10);
        vh.AddTriangle(8, 10, 11);
        
        vertex.position = Move4.anchoredPosition + new Vector2(0.5f * LineThicknes, -0.5f * LineThicknes);
        vh.AddVert(vertex);
        vertex.position = Move4.anchoredPosition + new Vector2(-0.5f * LineThicknes, 0.5f * LineThicknes);
        vh.AddVert(vertex);
        vh.AddTriangle(9, 12, 13);
        vh.AddTriangle(9, 13, 10);

        vertex.position = Move6.anchoredPosition + new Vector2(-0.5f * LineThicknes, -0.5f * LineThicknes);
        vh.AddVert(vertex);
        vertex.position = Move6.anchoredPosition + new Vector2(0.5f * LineThicknes, 0.5f * LineThicknes);
        vh.AddVert(vertex);
        vh.AddTriangle(12, 14, 15);
        vh.AddTriangle(12, 15, 13);

        vh.AddTriangle(14, 8, 11);
        vh.AddTriangle(14, 11, 15);
    }

    public void DragMove(RectTransform Move,Vector2 Delta)
    {
        // The proposed position is the handle's current position plus the already scaled pointer
        // delta.
        Vector2 targetPosition =Move.anchoredPosition+ Delta;
        
        Bounds bounds = new Bounds(rt.rect.center, rt.rect.size);
        float endX = targetPosition.x;
        float endY = targetPosition.y;
        //小于并且不相等
        if (!bounds.Contains(targetPosition))
        {
            if (endX > bounds.max.x)
            {
                endX = bounds.max.x;
            }

            if (endX < bounds.min.x)
            {
                endX = bounds.min.x;
            }

            if (endY > bounds.max.y)
            {
                endY = bounds.max.y;
            }

            if (endY < bounds.min.y)
            {
                endY = bounds.min.y;
            }
        }
        // The case is chosen by the handle's GameObject name, so these strings must match the
        // names found in Awake. Each corner keeps the rectangle at least twice the handle's size
        // from the opposite side and moves its two neighbours so the shape stays rectangular. For
        // example, a 20-wide handle with RightTop at x=100 and a proposed x of 80 has width 20 <
        // 40, so x becomes 60.
        switch (Move.name)
        {
            case "LeftTop"://我的宽度不可小于右上角的宽度
                float leftTopWidth = Move2.anchoredPosition.x - endX;
                if (leftTopWidth < Move.sizeDelta.x * 2)
                {
                    endX = Move2.anchoredPosition.x - Move.sizeDelta.x * 2;
                }
                float leftTopHeight = endY - Move6.anchoredPosition.y;
                if (leftTopHeight < Move.sizeDelta.y * 2)
                {
                    endY = Move6.anchoredPosition.y + Move.sizeDelta.y * 2;
                }
                Move2.anchoredPosition = new Vector2(Move2.anchoredPosition.x, endY);
                Move6.anchoredPosition = new Vector2(endX, Move6.anchoredPosition.y);
                break;
            case "RightTop":
                float rightTopWidth = endX - Move0.anchoredPosition.x;
                if (rightTopWidth < Move.sizeDelta.x * 2)
                {
                    endX = Move0.anchoredPosition.x + Move.sizeDelta.x * 2;
                }
                float rightTopHeight = endY - Move4.anchoredPosition.y;
                if (rightTopHeight < Move.sizeDelta.y * 2)
                {
                    endY = Move4.anchoredPosition.y + Move.sizeDelta.y * 2;
                }

                Move0.anchoredPosition = new Vector2(Move0.anchoredPosition.x, endY);
                Move4.anchoredPosition = new Vector2(endX, Move4.anchoredPosition.y);
                break;
            case "RightBottom":
                float rightBottomWidth = endX - Move6.anchoredPosition.x;
                if (rightBottomWidth < Move.sizeDelta.x * 2)
                {
                    endX = Move6.anchoredPosition.x + Move.sizeDelta.x * 2;
                }
                float rightBottomHeight = Move2.anchoredPosition.y - endY;
                if (rightBottomHeight < Move.sizeDelta.y * 2)
                {
                    endY = Move2.anchoredPosition.y - Move.sizeDelta.y * 2;
                }
                Move6.anchoredPosition = new Vector2(Move6.anchoredPosition.x, endY);
                Move2.anchoredPosition = new Vector2(endX, Move2.anchoredPosition.y);
                break;
            case "LeftBottom":
                float leftBottomWidth = Move4.anchoredPosition.x - endX;
                if (leftBottomWidth < Move.sizeDelta.x * 2)
                {
                    endX = Move2.anchoredPosition.x - Move.sizeDelta.x * 2;
                }
                float leftBottomHeight = Move0.anchoredPosition.y - endY;
                if (leftBottomHeight < Move.sizeDelta.y * 2)
                {
                    endY = Move0.anchoredPosition.y - Move.sizeDelta.y * 2;
                }
                Move4.anchoredPosition = new Vector2(Move4.anchoredPosition.x, endY);
                Move0.anchoredPosition = new Vector2(endX, Move0.anchoredPosition.y);
                break;

            case "MiddleTop":
                //我的宽度不可小于右上角的宽度
                float middleTopHeight = endY - Move5.anchoredPosition.y;
                if (middleTopHeight < Move.sizeDelta.y * 2)
                {
                    endY = Move5.anchoredPosition.y + Move.sizeDelta.y * 2;
                }
                // An edge-middle handle moves on one axis only, so its other coordinate is kept
                // from its current position.
                endX = Move1.anchoredPosition.x;
                Move2.anchoredPosition = new Vector2(Move2.anchoredPosition.x, endY);
                Move0.anchoredPosition = new Vector2(Move0.anchoredPosition.x, endY);
                break;
            case "MiddleBottom":

                //我的宽度不可小于右上角的宽度
                float middleBottomHeight = Move1.anchoredPosition.y - endY;
                if (middleBottomHeight < Move.sizeDelta.y * 2)
                {
                    endY = Move1.anchoredPosition.y - Move.sizeDelta.y * 2;
                }
                endX = Move5.anchoredPosition.x;
                Move6.anchoredPosition = new Vector2(Move6.anchoredPosition.x, endY);
                Move4.anchoredPosition = new Vector2(Move4.anchoredPosition.x, endY);
                break;
            case "RightMiddle":

                //我的宽度不可小于右上角的宽度
                float rightMiddleWidth = endX - Move7.anchoredPosition.x;
                if (rightMiddleWidth < Move.sizeDelta.y * 2)
                {
                    endX = Move7.anchoredPosition.x + Move.sizeDelta.y * 2;
                }
                endY = Move3.anchoredPosition.y;
                Move2.anchoredPosition = new Vector2(endX, Move2.anchoredPosition.y);
                Move4.anchoredPosition = new Vector2(endX, Move4.anchoredPosition.y);
                break;
            case "LeftMiddle":
                //我的宽度不可小于右上角的宽度
                float leftMiddleWidth = Move3.anchoredPosition.x - endX;
                if (leftMiddleWidth < Move.sizeDelta.y * 2)
                {
                    endX = Move3.anchoredPosition.x - Move.sizeDelta.y * 2;
                }
                endY = Move7.anchoredPosition.y;
                Move0.anchoredPosition = new Vector2(endX, Move0.anchoredPosition.y);
                Move6.anchoredPosition = new Vector2(endX, Move6.anchoredPosition.y);
                break;
        }

        // The handle is written only after the clamps and neighbour updates. The checks above
        // measure against the other handles' positions before the move.
        targetPosition = new Vector2(endX, endY);
        Move.anchoredPosition = targetPosition;
        // The dragged handle already holds its final position. Only the other edge midpoints are
        // recomputed from the updated corners.
        if (Move.name != Move1.name)
        {
            Move1.anchoredPosition = ((Move2.anchoredPosition - Move0.anchoredPosition).normalized * 0.5f * (Move2.anchoredPosition - Move0.anchoredPosition).magnitude) + Move0.anchoredPosition;
        }
        if (Move.name != Move7.name)
        {
            Move7.anchoredPosition = ((Move6.anchoredPosition - Move0.anchoredPosition).normalized * 0.5f * (Move6.anchoredPosition - Move0.anchoredPosition).magnitude) + Move0.anchoredPosition;
        }
        if (Move.name != Move3.name)
        {
            Move3.anchoredPosition = ((Move4.anchoredPosition - Move2.anchoredPosition).normalized * 0.5f * (Move4.anchoredPosition - Move2.anchoredPosition).magnitude) + Move2.anchoredPosition;
        }
        if (Move.name != Move5.name)
        {
            Move5.anchoredPosition = ((Move4.anchoredPosition - Move6.anchoredPosition).normalized * 0.5f * (Move4.anchoredPosition - Move6.anchoredPosition).magnitude) + Move6.anchoredPosition;
        }
        // Converts the handle from rect space to texture pixels. First it is shifted to a
        // bottom-left origin, then scaled by texture width over rect width. For a 600x400 rect, a
        // 1200-pixel-wide texture and a handle at (100,50): (400,250)*2 = (800,500) pixels.
        float aspect1 = (float)OriginalImage.texture.width /bounds.size.x;
        Vector2 texturePosition = new Vector2(Move.anchoredPosition.x + bounds.size.x * 0.5f, Move.anchoredPosition.y + bounds.size.y * 0.5f) * aspect1;
        var bigImageRect = BigImage.GetComponent<RectTransform>();
        //根据比例
        bigImageRect.anchoredPosition = -(texturePosition)*bigImageRect.sizeDelta.x/(float)OriginalImage.texture.width; //小图偏移 计算后为-  因为方向需要偏移
        RefreshImageSize();
        SetAllDirty();
    }
    public void OnDrag(PointerEventData eventData)
    {
        //根据x大小   1024*1024屏幕分辨率
        float aspect = 1024f / Screen.width;
        Vector2 dragDelta = eventData.delta * aspect;
        // Width and height come from the distances between the opposite edge midpoints. The center
        // is the midpoint of the top-left and bottom-right corners.
        float maskwidth = (Move7.anchoredPosition - Move3.anchoredPosition).magnitude;
        float maskheight = (Move1.anchoredPosition - Move5.anchoredPosition).magnitude;
        Vector2 mMaskPosition = (Move0.anchoredPosition - Move4.anchoredPosition).normalized * 0.5f * (Move0.anchoredPosition - Move4.anchoredPosition).magnitude + Move4.anchoredPosition;
        Bounds bounds = new Bounds(rt.rect.center, rt.rect.size);
        // When the crop rectangle covers the whole rect on both axes, it has no room to move, so
        // the drag is ignored.
        if (!Mathf.Approximately(maskwidth, bounds.size.x) || !Mathf.Approximately(maskheight, bounds.size.y))
        {
            ////根据鼠标拖拽移动计算
            Vector2 center = mMaskPosition + dragDelta; //新的位置
            SetMovesPosition(center, new Vector2(maskwidth, maskheight));
        }
    }
    /// <summary>
    /// Moves the crop rectangle without resizing it. The center is pushed back so that every edge
    /// stays inside the rect. With bounds x -300..300 and width 200, a center x of 250 becomes 200.
    /// If the rectangle is wider than the bounds, the left-edge clamp runs last and wins.
    /// </summary>
    private void SetMovesPosition(Vector2 center, Vector2 Size)
    {
        float centerx = center.x;
        float centery = center.y; //矩影心
        Bounds bounds = new Bounds(rt.rect.center, rt.rect.size);
        float maskwidth = Size.x;
        float maskheight = Size.y; //遮罩大小 维持状态不变
        if (maskwidth / 2f + centerx > bounds.max.x)
        {
            centerx = bounds.max.x - maskwidth / 2f;
        }

        if (centerx - maskwidth / 2f < bounds.min.x)
        {
            centerx = bounds.min.x + maskwidth / 2f;
        }
        if (maskheight / 2f + centery > bounds.max.y)
        {
            centery = bounds.max.y - maskheight / 2f;
        }

        if (centery - maskheight / 2f < bounds.min.y)
        {
            centery = bounds.min.y + maskheight / 2f;
        }
        // Rebuilds all four corners from the clamped center and the unchanged size, then derives
        // the edge midpoints as SetAdjustPoint does.
        Vector2 g1 = new Vector2(centerx - maskwidth / 2f, centery + maskheight / 2f);
        Vector2 g2 = new Vector2(centerx + maskwidth / 2f, centery + maskheight / 2f);
        Vector2 g3 = new Vector2(centerx + maskwidth / 2f, centery - maskheight / 2f);
        Vector2 g4 = new Vector2(centerx - maskwidth / 2f, centery - maskheight / 2f);
        Move0.anchoredPosition = g1;
        Move2.anchoredPosition = g2;
        Move4.anchoredPosition = g3;
        Move6.anchoredPosition = g4;
        Move1.anchoredPosition = ((Move2.anchoredPosition - Move0.anchoredPosition).normalized * 0.5f * (Move2.anchoredPosition - Move0.anchoredPosition).magnitude) + Move0.anchoredPosition;
        Move7.anchoredPosition = ((Move6.anchoredPosition - Move0.anchoredPosition).normalized * 0.5f * (Move6.anchoredPosition - Move0.anchoredPosition).magnitude) + Move0.anchoredPosition;
        Move3.anchoredPosition = ((Move4.anchoredPosition - Move2.anchoredPosition).normalized * 0.5f * (Move4.anchoredPosition - Move2.anchoredPosition).magnitude) + Move2.anchoredPosition;
        Move5.anchoredPosition = ((Move4.anchoredPosition - Move6.anchoredPosition).normalized * 0.5f * (Move4.anchoredPosition - Move6.anchoredPosition).magnitude) + Move6.anchoredPosition;
        RefreshImageSize();
        SetAllDirty();
    }
    /// <summary>
    /// This graphic reports a hit only for points inside the current crop rectangle. Drags that
    /// start outside it therefore do not reach OnDrag.
    /// </summary>
    public override bool Raycast(Vector2 sp, Camera eventCamera)
    {
        //遮罩大小
        float maskwidth = (Move7.anchoredPosition - Move3.anchoredPosition).magnitude;
        float maskheight = (Move1.anchoredPosition - Move5.anchoredPosition).magnitude;
        // The center is the midpoint between the top-middle and bottom-middle handles.
        Vector2 MaskPosition = (Move1.anchoredPosition - Move5.anchoredPosition).normalized * 0.5f * (Move1.anchoredPosition - Move5.anchoredPosition).magnitude + Move5.anchoredPosition;
        //创建一个这样大小的bound
        Bounds maskBounds;
        maskBounds = new Bounds();
        maskBounds.center = MaskPosition;
        maskBounds.size = new Vector2(maskwidth, maskheight);
        Vector2 local;
        // If the screen point cannot be mapped onto the rect's plane, the result is treated as a
        // miss.
        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(rt, sp, eventCamera, out local))
        {
            //包含
            if (maskBounds.Contains(local))
            {
                //返回可点击
                return true;
            }
            else
            {
                return false;
            }
        }
        else
        {
            return false;
        }
    }
    /// <summary>
    /// Replaces the displayed texture with the pixels under the crop rectangle. The mask size is
    /// floored to whole units, and the crop is skipped when the rectangle still covers the whole
    /// rect. The source texture must be CPU-readable for GetPixels.
    /// </summary>
    public void GetCutTex()
    {
        if (OriginalImage.texture != null)
        {
            //遮罩大小
            var currentTexture=OriginalImage.texture as Texture2D;
            var maskWidth = Mathf.FloorToInt((Move7.anchoredPosition - Move3.anchoredPosition).magnitude);
            var maskHeight = Mathf.FloorToInt((Move1.anchoredPosition - Move5.anchoredPosition).magnitude);//截取遮罩大小
            Vector2 MaskPosition = (Move0.anchoredPosition - Move4.anchoredPosition).normalized * 0.5f * (Move0.anchoredPosition - Move4.anchoredPosition).magnitude + Move4.anchoredPosition;
            //根据遮罩矩影  取得原遮罩大小值
            Bounds bounds = new Bounds(rt.rect.center, rt.rect.size);
            Vector2 mSize = bounds.size;
            if (!Mathf.Approximately(maskWidth, bounds.size.x) || !Mathf.Approximately(maskHeight, bounds.size.y))
            {
                //比例
                float aspect1 = (float)currentTexture.width / mSize.x;
                int cutWidth = Mathf.FloorToInt(maskWidth * aspect1);
                int cutHeight = Mathf.FloorToInt(maskHeight * aspect1);

                Debug.Log(Move6.anchoredPosition + ":" + (Vector2)bounds.size + ":" + aspect1);
                // The bottom-left handle gives the crop origin, because texture pixel rows start
                // at the bottom. For a 600x400 rect, a 1200x800 texture and a 300x200 mask with
                // bottom-left at (-150,-100): aspect 2, a 600x400 cut, and an origin of (300,200).
                Vector2 Pos = new Vector2(Move6.anchoredPosition.x + bounds.size.x * 0.5f, Move6.anchoredPosition.y + bounds.size.y * 0.5f) * aspect1;
                //xy坐标
                int X = Mathf.FloorToInt(Pos.x);
                int Y = Mathf.FloorToInt(Pos.y);
                // Shifts the origin back so the cut ends at the texture edge, then floors it at 0.
                // The GetPixels block must lie inside the texture.
                if (X + cutWidth > currentTexture.width)
                {
                    X = currentTexture.width - cutWidth;
                }
                if (Y + cutHeight > currentTexture.height)
                {
                    Y = currentTexture.height - cutHeight;
                }
                if (X < 0)
                {
                    X = 0;
                }
                if (Y < 0)
                {
                    Y = 0;
                }                //获得新图
                
                // The result is a new uncompressed texture without mipmaps. It becomes the source
                // for any later crop, while OriginalTexture still holds the pre-crop image.
                Texture2D cutTexture = new Texture2D(cutWidth, cutHeight, TextureFormat.ARGB32, false);
                cutTexture.filterMode = FilterMode.Trilinear;
                Color[] pixels = currentTexture.GetPixels(X, Y, cutWidth, cutHeight);
                cutTexture.SetPixels(pixels);
                cutTexture.Apply();

                OriginalImage.texture = cutTexture;
                BigImage.texture = cutTexture;
                RefreshImageSize();
                BigImage.GetComponent<RectTransform>().sizeDelta = OriginalImage.GetComponent<RectTransform>().sizeDelta * 3f;
                // Refits the display to the cut texture's aspect, sets the magnifier to three
                // times that size, and resets the handles to the full rect.
                SetAdjustPoint();
            }
        }
    }
}
