using UnityEngine;
using UnityEngine.UI;

public class MyGridLayoutGroup : LayoutGroup
{
    [SerializeField] protected float m_CellHeight = 100;
    [SerializeField] protected Vector2 m_Spacing = Vector2.zero;

    protected MyGridLayoutGroup()
    {
    }

    public float cellHeight
    {
        get { return m_CellHeight; }
        set { SetProperty(ref m_CellHeight, value); }
    }

    public Vector2 spacing { get { return m_Spacing; } set { SetProperty(ref m_Spacing, value); } }


    public override void CalculateLayoutInputHorizontal()
    {
        base.CalculateLayoutInputHorizontal();
        SetLayoutInputForAxis(rectTransform.rect.size.x, rectTransform.rect.size.x, -1, 0);
    }

    public override void CalculateLayoutInputVertical()
    {
        int rank = 0;//行数 = rank+1
        float width = rectTransform.rect.size.x;

        float currentH = padding.left;

        for (int i = 0, length = rectChildren.Count; i < length; i++)
        {
            float itemW = rectChildren[i].GetComponent<LayoutElement>().preferredWidth;

            if (currentH == padding.left)//每行开始第一个物体
            {
                currentH += itemW;
                if (currentH > width)
                {
                    Debug.LogWarning("单个子物体宽度大于容器宽度");
                    return;
                }
            }
            else//余下的物体
            {
                currentH += spacing.x;
                if (currentH >= width)
                {
                    rank++;
                    currentH = padding.left + itemW;
                }
                else
                {
                    currentH += itemW;
                    if (currentH > width)
                    {
                        rank++;
                        currentH = padding.left + itemW;
                    }
                    else if (currentH == width)
                    {
                        rank++;
                        currentH = padding.left;
                    }
                }
            }
        }

        rank++;
        float valueTotal = padding.vertical + (cellHeight + spacing.y) * rank - spacing.y;
        SetLayoutInputForAxis(valueTotal, valueTotal, -1, 1);

        rectTransform.anchorMin = new Vector2(0, 1);
        rectTransform.anchorMax = new Vector2(1, 1);
        rectTransform.offsetMax = new Vector2(0, rectTransform.offsetMax.y);
        rectTransform.offsetMin = new Vector2(0, rectTransform.offsetMax.y - valueTotal);//0是左下方的距离，1是右上方距离其实是个负数
    }

    public override void SetLayoutHorizontal()
    {

    }

    public override void SetLayoutVertical()
    {
        SetCellsAlongAxis(1);
    }

    private void SetCellsAlongAxis(int axis)
    {
        if (axis == 0)
        {
            for (int i = 0; i < rectChildren.Count; i++)
            {
                RectTransform rect = rectChildren[i];

                m_Tracker.Add(this, rect, DrivenTransformProperties.Anchors | DrivenTransformProperties.Pivot | DrivenTransformProperties.SizeDelta);

                rect.anchorMin = Vector2.up;
                rect.anchorMax = Vector2.up;
                rect.sizeDelta = new Vector2(rect.GetComponent<LayoutElement>().preferredWidth, cellHeight);
            }

            return;
        }

        int rank = 0;//行数 = rank+1
        float width = rectTransform.rect.size.x;

        float currentH = padding.left;
        float currentY = 0;
        float YIndex = 0;

        for (int i = 0, length = rectChildren.Count; i < length; i++)
        {
            YIndex = rank;
            float itemW = rectChildren[i].GetComponent<LayoutElement>().preferredWidth;

            if (currentH == padding.left)//每行开始第一个物体
            {
                currentH += itemW;
                if (currentH > width)
                {
                    Debug.LogWarning("单个子物体宽度大于容器宽度");
                    return;
                }
                currentY = currentH - itemW;
            }
            else//余下的物体
            {
                currentH += spacing.x;
                if (currentH >= width)
                {
                    rank++;
                    YIndex = rank;
                    currentH = padding.left + itemW;
                    currentY = currentH - itemW;
                }
                else
                {
                    currentH += itemW;
                    if (currentH > width)
                    {
                        rank++;
                        YIndex = rank;
                        currentH = padding.left + itemW;
                        currentY = currentH - itemW;
                    }
                    else if (currentH == width)
                    {
                        rank++;
                        currentY = currentH-itemW;
                        currentH = padding.left;
                        Debug.Log(rectChildren[i].name+":"+currentY);
                    }
                    else
                    {
                        currentY = currentH - itemW;
                    }
                }
            }

            RectTransform rectChild = rectChildren[i];
            float min = LayoutUtility.GetMinSize(rectChild, axis);
            float preferred = LayoutUtility.GetPreferredSize(rectChild, axis);
            float width1 = rectChild.GetComponent<LayoutElement>().preferredWidth;

            rectChild.anchorMin = Vector2.up;
            rectChild.anchorMax = Vector2.up;
            rectChild.pivot = new Vector2(0.5f, 0.5f);
            rectChild.sizeDelta = new Vector2(width1, cellHeight);
            SetChildAlongAxis(rectChild, 0, currentY, width1);
            SetChildAlongAxis(rectChildren[i], 1, padding.top + (cellHeight + this.spacing[1]) * YIndex, cellHeight);
        }
    }


}
