using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;

public class CutImageMask : Graphic, IDragHandler
{
    private DrivenRectTransformTracker m_Tracker;
    public GameObject Panel;
    public GameObject AMagnifyingGlass;
    public Vector2 MaxMaskSize=new Vector2(600,400);
    public RawImage BigImage; //放大镜图片
    public RawImage OriginalImage;//原图片
    public Texture2D OriginalTexture;
    private RectTransform rt;
    private RectTransform Move0, Move1, Move2, Move3, Move4, Move5, Move6, Move7, Move8;
    private  Vector2 Self0, Self1,Self2,Self3;

    public  Color LineColor;
    public float LineThicknes=1f;
    public UnityAction<Texture2D> CallBack;

    private static Dictionary<string, int> hy;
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

            Bounds bounds = new Bounds(rt.rect.center, rt.rect.size);
            Vector2 mSize = bounds.size;
            float aspect1 = (float)OriginalImage.texture.width / ((Vector2)mSize).x;
            float aspect2 = (float)OriginalImage.texture.height / ((Vector2)mSize).y;
            int mImgWidth = Mathf.FloorToInt((Move7.anchoredPosition - Move3.anchoredPosition).magnitude * aspect1);
            int mImgHeight = Mathf.FloorToInt((Move1.anchoredPosition - Move5.anchoredPosition).magnitude * aspect2);
        }
    }
    [ContextMenu("Awake")]
    protected override void Awake()
    {
        LineThicknes = 0.9375f * LineThicknes;
        LineThicknes = LineThicknes < 1 ? 1 : LineThicknes;
        rt = GetComponent<RectTransform>();
        rt.pivot = new Vector2(0.5f, 0.5f);
        Move0 = transform.Find("LeftTop").GetComponent<RectTransform>();
        Move1 = transform.Find("MiddleTop").GetComponent<RectTransform>();
        Move2 = transform.Find("RightTop").GetComponent<RectTransform>();
        Move3 = transform.Find("RightMiddle").GetComponent<RectTransform>();
        Move4 = transform.Find("RightBottom").GetComponent<RectTransform>();
        Move5 = transform.Find("MiddleBottom").GetComponent<RectTransform>();
        Move6 = transform.Find("LeftBottom").GetComponent<RectTransform>();
        Move7 = transform.Find("LeftMiddle").GetComponent<RectTransform>();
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
            BigImage.GetComponent<RectTransform>().sizeDelta = OriginalImage.GetComponent<RectTransform>().sizeDelta* 3f;
            RefreshImageSize();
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
        Panel.SetActive(false);
    }
    /// <summary>
    /// 保存
    /// </summary>
    public void Save()
    {
        if(CallBack!=null)
        {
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
        Vector2 mSize = bounds.size;
        Move0.anchoredPosition = new Vector2(-mSize.x, mSize.y) * 0.5f;
        Move2.anchoredPosition = new Vector2(mSize.x, mSize.y) * 0.5f;
        Move4.anchoredPosition = new Vector2(mSize.x, -mSize.y) * 0.5f;
        Move6.anchoredPosition = new Vector2(-mSize.x, -mSize.y) * 0.5f;
        Move1.anchoredPosition = ((Move2.anchoredPosition - Move0.anchoredPosition).normalized * 0.5f * (Move2.anchoredPosition - Move0.anchoredPosition).magnitude) + Move0.anchoredPosition;
        Move7.anchoredPosition = ((Move6.anchoredPosition - Move0.anchoredPosition).normalized * 0.5f * (Move6.anchoredPosition - Move0.anchoredPosition).magnitude) + Move0.anchoredPosition;
        Move3.anchoredPosition = ((Move4.anchoredPosition - Move2.anchoredPosition).normalized * 0.5f * (Move4.anchoredPosition - Move2.anchoredPosition).magnitude) + Move2.anchoredPosition;
        Move5.anchoredPosition = ((Move4.anchoredPosition - Move6.anchoredPosition).normalized * 0.5f * (Move4.anchoredPosition - Move6.anchoredPosition).magnitude) + Move6.anchoredPosition;
        //界面层更新
        SetAllDirty();
    }
    protected override void OnPopulateMesh(VertexHelper vh)
    {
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
        UIVertex Center_Point = UIVertex.simpleVert;
        Center_Point.color = color;
        //添加点
        Center_Point.position = Move0.anchoredPosition;
        vh.AddVert(Center_Point);
        Center_Point.position = Move2.anchoredPosition;
        vh.AddVert(Center_Point);

        Center_Point.position = Move4.anchoredPosition;
        vh.AddVert(Center_Point);
        Center_Point.position = Move6.anchoredPosition;
        vh.AddVert(Center_Point);

        Center_Point.position = Self0;
        vh.AddVert(Center_Point);
        Center_Point.position = Self1;
        vh.AddVert(Center_Point);
        Center_Point.position = Self2;
        vh.AddVert(Center_Point);
        Center_Point.position = Self3;
        vh.AddVert(Center_Point);

        //添加四个顶角
        vh.AddTriangle(0, 4, 5);
        vh.AddTriangle(0, 5, 1);
        vh.AddTriangle(1, 6, 5);
        vh.AddTriangle(1, 6, 2);
        vh.AddTriangle(2, 6, 7);
        vh.AddTriangle(2, 7, 3);
        vh.AddTriangle(3, 7, 4);
        vh.AddTriangle(3, 4, 0);


        Center_Point.position = Move0.anchoredPosition + new Vector2(-0.5f * LineThicknes, 0.5f * LineThicknes);
        Center_Point.color = LineColor;
        vh.AddVert(Center_Point);
        Center_Point.position = Move2.anchoredPosition + new Vector2(0.5f * LineThicknes, 0.5f * LineThicknes);
        vh.AddVert(Center_Point);
        Center_Point.position = Move2.anchoredPosition + new Vector2(-0.5f * LineThicknes, -0.5f * LineThicknes);
        vh.AddVert(Center_Point);
        Center_Point.position = Move0.anchoredPosition + new Vector2(0.5f * LineThicknes, -0.5f * LineThicknes);
        vh.AddVert(Center_Point);

        vh.AddTriangle(8, 9, 10);
        vh.AddTriangle(8, 10, 11);
        
        Center_Point.position = Move4.anchoredPosition + new Vector2(0.5f * LineThicknes, -0.5f * LineThicknes);
        vh.AddVert(Center_Point);
        Center_Point.position = Move4.anchoredPosition + new Vector2(-0.5f * LineThicknes, 0.5f * LineThicknes);
        vh.AddVert(Center_Point);
        vh.AddTriangle(9, 12, 13);
        vh.AddTriangle(9, 13, 10);

        Center_Point.position = Move6.anchoredPosition + new Vector2(-0.5f * LineThicknes, -0.5f * LineThicknes);
        vh.AddVert(Center_Point);
        Center_Point.position = Move6.anchoredPosition + new Vector2(0.5f * LineThicknes, 0.5f * LineThicknes);
        vh.AddVert(Center_Point);
        vh.AddTriangle(12, 14, 15);
        vh.AddTriangle(12, 15, 13);

        vh.AddTriangle(14, 8, 11);
        vh.AddTriangle(14, 11, 15);
    }

    public void DragMove(RectTransform Move,Vector2 Delta)
    {
        Vector2 W_Point =Move.anchoredPosition+ Delta;
        
        Bounds bounds = new Bounds(rt.rect.center, rt.rect.size);
        float endX = W_Point.x;
        float endY = W_Point.y;
        //小于并且不相等
        if (!bounds.Contains(W_Point))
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
        switch (Move.name)
        {
            case "LeftTop"://我的宽度不可小于右上角的宽度
                float bx1x = Move2.anchoredPosition.x - endX;
                if (bx1x < Move.sizeDelta.x * 2)
                {
                    endX = Move2.anchoredPosition.x - Move.sizeDelta.x * 2;
                }
                float bx1y = endY - Move6.anchoredPosition.y;
                if (bx1y < Move.sizeDelta.y * 2)
                {
                    endY = Move6.anchoredPosition.y + Move.sizeDelta.y * 2;
                }
                Move2.anchoredPosition = new Vector2(Move2.anchoredPosition.x, endY);
                Move6.anchoredPosition = new Vector2(endX, Move6.anchoredPosition.y);
                break;
            case "RightTop":
                float by0 = endX - Move0.anchoredPosition.x;
                if (by0 < Move.sizeDelta.x * 2)
                {
                    endX = Move0.anchoredPosition.x + Move.sizeDelta.x * 2;
                }
                float by2 = endY - Move4.anchoredPosition.y;
                if (by2 < Move.sizeDelta.y * 2)
                {
                    endY = Move4.anchoredPosition.y + Move.sizeDelta.y * 2;
                }
                W_Point = new Vector2(endX,endY);

                Move0.anchoredPosition = new Vector2(Move0.anchoredPosition.x, endY);
                Move4.anchoredPosition = new Vector2(endX, Move4.anchoredPosition.y);
                break;
            case "RightBottom":
                float by2x = endX - Move6.anchoredPosition.x;
                if (by2x < Move.sizeDelta.x * 2)
                {
                    endX = Move6.anchoredPosition.x + Move.sizeDelta.x * 2;
                }
                float by2y = Move2.anchoredPosition.y - endY;
                if (by2y < Move.sizeDelta.y * 2)
                {
                    endY = Move2.anchoredPosition.y - Move.sizeDelta.y * 2;
                }
                W_Point = new Vector2(endX, endY);
                Move6.anchoredPosition = new Vector2(Move6.anchoredPosition.x, endY);
                Move2.anchoredPosition = new Vector2(endX, Move2.anchoredPosition.y);
                break;
            case "LeftBottom":
                float b4x = Move4.anchoredPosition.x - endX;
                if (b4x < Move.sizeDelta.x * 2)
                {
                    endX = Move2.anchoredPosition.x - Move.sizeDelta.x * 2;
                }
                float b4y = Move0.anchoredPosition.y - endY;
                if (b4y < Move.sizeDelta.y * 2)
                {
                    endY = Move0.anchoredPosition.y - Move.sizeDelta.y * 2;
                }
                W_Point = new Vector2(endX, endY);
                Move4.anchoredPosition = new Vector2(Move4.anchoredPosition.x, endY);
                Move0.anchoredPosition = new Vector2(endX, Move0.anchoredPosition.y);
                break;

            case "MiddleTop":
                //我的宽度不可小于右上角的宽度
                float By1 = endY - Move5.anchoredPosition.y;
                if (By1 < Move.sizeDelta.y * 2)
                {
                    endY = Move5.anchoredPosition.y + Move.sizeDelta.y * 2;
                }
                endX = Move1.anchoredPosition.x;
                Move2.anchoredPosition = new Vector2(Move2.anchoredPosition.x, endY);
                Move0.anchoredPosition = new Vector2(Move0.anchoredPosition.x, endY);
                break;
            case "MiddleBottom":

                //我的宽度不可小于右上角的宽度
                float By2 = Move1.anchoredPosition.y - endY;
                if (By2 < Move.sizeDelta.y * 2)
                {
                    endY = Move1.anchoredPosition.y - Move.sizeDelta.y * 2;
                }
                endX = Move5.anchoredPosition.x;
                Move6.anchoredPosition = new Vector2(Move6.anchoredPosition.x, endY);
                Move4.anchoredPosition = new Vector2(Move4.anchoredPosition.x, endY);
                break;
            case "RightMiddle":

                //我的宽度不可小于右上角的宽度
                float Bx2 = endX - Move7.anchoredPosition.x;
                if (Bx2 < Move.sizeDelta.y * 2)
                {
                    endX = Move7.anchoredPosition.x + Move.sizeDelta.y * 2;
                }
                endY = Move3.anchoredPosition.y;
                Move2.anchoredPosition = new Vector2(endX, Move2.anchoredPosition.y);
                Move4.anchoredPosition = new Vector2(endX, Move4.anchoredPosition.y);
                break;
            case "LeftMiddle":
                //我的宽度不可小于右上角的宽度
                float B7x = Move3.anchoredPosition.x - endX;
                if (B7x < Move.sizeDelta.y * 2)
                {
                    endX = Move3.anchoredPosition.x - Move.sizeDelta.y * 2;
                }
                endY = Move7.anchoredPosition.y;
                Move0.anchoredPosition = new Vector2(endX, Move0.anchoredPosition.y);
                Move6.anchoredPosition = new Vector2(endX, Move6.anchoredPosition.y);
                break;
        }

        W_Point = new Vector2(endX, endY);
        Move.anchoredPosition = W_Point;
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
        float aspect1 = (float)OriginalImage.texture.width /bounds.size.x;
        Vector2 GoPos = new Vector2(Move.anchoredPosition.x + bounds.size.x * 0.5f, Move.anchoredPosition.y + bounds.size.y * 0.5f) * aspect1;
        var rti = BigImage.GetComponent<RectTransform>();
        //根据比例
        rti.anchoredPosition = -(GoPos)*rti.sizeDelta.x/(float)OriginalImage.texture.width; //小图偏移 计算后为-  因为方向需要偏移
        RefreshImageSize();
        SetAllDirty();
    }
    public void OnDrag(PointerEventData eventData)
    {
        //根据x大小   1024*1024屏幕分辨率
        float aspect = 1024f / Screen.width;
        Vector2 EventPositon = eventData.delta * aspect;
        float maskwidth = (Move7.anchoredPosition - Move3.anchoredPosition).magnitude;
        float maskheight = (Move1.anchoredPosition - Move5.anchoredPosition).magnitude;
        Vector2 mMaskPosition = (Move0.anchoredPosition - Move4.anchoredPosition).normalized * 0.5f * (Move0.anchoredPosition - Move4.anchoredPosition).magnitude + Move4.anchoredPosition;
        Bounds bounds = new Bounds(rt.rect.center, rt.rect.size);
        if (!Mathf.Approximately(maskwidth, bounds.size.x) || !Mathf.Approximately(maskheight, bounds.size.y))
        {
            ////根据鼠标拖拽移动计算
            Vector2 Conter = mMaskPosition + EventPositon; //新的位置
            SetMovesPosition(Conter, new Vector2(maskwidth, maskheight));
        }
    }
    private void SetMovesPosition(Vector2 Conter, Vector2 Size)
    {
        float centerx = Conter.x;
        float centery = Conter.y; //矩影心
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
    public override bool Raycast(Vector2 sp, Camera eventCamera)
    {
        //遮罩大小
        float maskwidth = (Move7.anchoredPosition - Move3.anchoredPosition).magnitude;
        float maskheight = (Move1.anchoredPosition - Move5.anchoredPosition).magnitude;
        Vector2 MaskPosition = (Move1.anchoredPosition - Move5.anchoredPosition).normalized * 0.5f * (Move1.anchoredPosition - Move5.anchoredPosition).magnitude + Move5.anchoredPosition;
        //创建一个这样大小的bound
        Bounds rect;
        rect = new Bounds();
        rect.center = MaskPosition;
        rect.size = new Vector2(maskwidth, maskheight);
        Vector2 local;
        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(rt, sp, eventCamera, out local))
        {
            //包含
            if (rect.Contains(local))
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
    public void GetCutTex()
    {
        if (OriginalImage.texture != null)
        {
            //遮罩大小
            var OriginalTexture=OriginalImage.texture as Texture2D;
            var W = Mathf.FloorToInt((Move7.anchoredPosition - Move3.anchoredPosition).magnitude);
            var H = Mathf.FloorToInt((Move1.anchoredPosition - Move5.anchoredPosition).magnitude);//截取遮罩大小
            Vector2 MaskPosition = (Move0.anchoredPosition - Move4.anchoredPosition).normalized * 0.5f * (Move0.anchoredPosition - Move4.anchoredPosition).magnitude + Move4.anchoredPosition;
            //根据遮罩矩影  取得原遮罩大小值
            Bounds bounds = new Bounds(rt.rect.center, rt.rect.size);
            Vector2 mSize = bounds.size;
            if (!Mathf.Approximately(W, bounds.size.x) || !Mathf.Approximately(H, bounds.size.y))
            {
                //比例
                float aspect1 = (float)OriginalTexture.width / mSize.x;
                int CW = Mathf.FloorToInt(W * aspect1);
                int CH = Mathf.FloorToInt(H * aspect1);

                Debug.Log(Move6.anchoredPosition + ":" + (Vector2)bounds.size + ":" + aspect1);
                Vector2 Pos = new Vector2(Move6.anchoredPosition.x + bounds.size.x * 0.5f, Move6.anchoredPosition.y + bounds.size.y * 0.5f) * aspect1;
                //xy坐标
                int X = Mathf.FloorToInt(Pos.x);
                int Y = Mathf.FloorToInt(Pos.y);
                if (X + CW > OriginalTexture.width)
                {
                    X = OriginalTexture.width - CW;
                }
                if (Y + CH > OriginalTexture.height)
                {
                    Y = OriginalTexture.height - CH;
                }
                if (X < 0)
                {
                    X = 0;
                }
                if (Y < 0)
                {
                    Y = 0;
                }                //获得新图
                
                Texture2D new_t = new Texture2D(CW, CH, TextureFormat.ARGB32, false);
                new_t.filterMode = FilterMode.Trilinear;
                Color[] rect = OriginalTexture.GetPixels(X, Y, CW, CH);
                new_t.SetPixels(rect);
                new_t.Apply();

                OriginalImage.texture = new_t;
                BigImage.texture = new_t;
                RefreshImageSize();
                BigImage.GetComponent<RectTransform>().sizeDelta = OriginalImage.GetComponent<RectTransform>().sizeDelta * 3f;
                SetAdjustPoint();
            }
        }
    }
}
