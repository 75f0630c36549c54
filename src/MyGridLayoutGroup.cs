/*
 * Lays out children in wrapping rows. Each child's width is its LayoutElement.preferredWidth and
 * every row is cellHeight tall; children go left to right and move to a new row once they no
 * longer fit the container width. CalculateLayoutInputVertical counts rows with the same wrapping
 * rules that SetLayoutVertical uses to place children, so the height it reports and sets on its
 * own RectTransform matches the placement. Both x and y are assigned in the vertical pass, because
 * x depends on where rows break.
 */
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
        // Reports the current rect width as both min and preferred width with flexible -1, so the
        // group asks its parent for no width of its own.
        SetLayoutInputForAxis(rectTransform.rect.size.x, rectTransform.rect.size.x, -1, 0);
    }

    public override void CalculateLayoutInputVertical()
    {
        int rank = 0;//行数 = rank+1
        float width = rectTransform.rect.size.x;

        float cursorX = padding.left;

        // Wrapping compares cursorX only with the full rect width; padding.right is not
        // subtracted. Example: width 300, padding.left 10, spacing.x 10 and three 100-wide
        // children. The cursor goes to 110, then 220, then 330 > 300, so the third child wraps and
        // the cursor restarts at 110.
        for (int i = 0, length = rectChildren.Count; i < length; i++)
        {
            float itemW = rectChildren[i].GetComponent<LayoutElement>().preferredWidth;

            if (cursorX == padding.left)//每行开始第一个物体
            {
                cursorX += itemW;
                if (cursorX > width)
                {
                    Debug.LogWarning("单个子物体宽度大于容器宽度");
                    // A child wider than the container ends the pass here, so
                    // SetLayoutInputForAxis and the resizing of this group's own rect are skipped.
                    return;
                }
            }
            else//余下的物体
            {
                cursorX += spacing.x;
                if (cursorX >= width)
                {
                    rank++;
                    cursorX = padding.left + itemW;
                }
                else
                {
                    cursorX += itemW;
                    if (cursorX > width)
                    {
                        rank++;
                        cursorX = padding.left + itemW;
                    }
                    else if (cursorX == width)
                    {
                        // An exact fit ends the row, so the cursor resets to padding.left and the
                        // next child is treated as the first of a new row.
                        rank++;
                        cursorX = padding.left;
                    }
                }
            }
        }

        // Turns the last row index into a row count; with no children this is still one row. In
        // the example above rank 1 becomes 2 rows. With cellHeight 100, spacing.y 10 and
        // padding.vertical 20 the height is 20 + 110 * 2 - 10 = 230.
        rank++;
        float valueTotal = padding.vertical + (cellHeight + spacing.y) * rank - spacing.y;
        SetLayoutInputForAxis(valueTotal, valueTotal, -1, 1);

        // Stretches this rect across the parent's full width along its top edge, with a height of
        // exactly valueTotal measured down from the top offset.
        rectTransform.anchorMin = new Vector2(0, 1);
        rectTransform.anchorMax = new Vector2(1, 1);
        rectTransform.offsetMax = new Vector2(0, rectTransform.offsetMax.y);
        rectTransform.offsetMin = new Vector2(0, rectTransform.offsetMax.y - valueTotal);//0是左下方的距离，1是右上方距离其实是个负数
    }

    /// <summary>
    /// Left empty because x positions are set together with y in SetLayoutVertical.
    /// </summary>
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

        float cursorX = padding.left;
        float itemX = 0;
        float YIndex = 0;

        for (int i = 0, length = rectChildren.Count; i < length; i++)
        {
            // YIndex is the row this child is placed in. It stays at the current row for children
            // that fit or fill the row exactly, and moves to the new rank only when the child
            // wraps.
            YIndex = rank;
            float itemW = rectChildren[i].GetComponent<LayoutElement>().preferredWidth;

            if (cursorX == padding.left)//每行开始第一个物体
            {
                cursorX += itemW;
                if (cursorX > width)
                {
                    Debug.LogWarning("单个子物体宽度大于容器宽度");
                    return;
                }
                // itemX is the child's left edge: the cursor after adding the child, minus the
                // child's width.
                itemX = cursorX - itemW;
            }
            else//余下的物体
            {
                cursorX += spacing.x;
                if (cursorX >= width)
                {
                    rank++;
                    YIndex = rank;
                    cursorX = padding.left + itemW;
                    itemX = cursorX - itemW;
                }
                else
                {
                    cursorX += itemW;
                    if (cursorX > width)
                    {
                        rank++;
                        YIndex = rank;
                        cursorX = padding.left + itemW;
                        itemX = cursorX - itemW;
                    }
                    else if (cursorX == width)
                    {
                        // Rank advances for the children that follow, but YIndex keeps the old
                        // row, since this child still sits at the end of the current row.
                        rank++;
                        itemX = cursorX-itemW;
                        cursorX = padding.left;
                        Debug.Log(rectChildren[i].name+":"+itemX);
                    }
                    else
                    {
                        itemX = cursorX - itemW;
                    }
                }
            }

            RectTransform rectChild = rectChildren[i];
            float width1 = rectChild.GetComponent<LayoutElement>().preferredWidth;

            rectChild.anchorMin = Vector2.up;
            rectChild.anchorMax = Vector2.up;
            rectChild.pivot = new Vector2(0.5f, 0.5f);
            rectChild.sizeDelta = new Vector2(width1, cellHeight);
            SetChildAlongAxis(rectChild, 0, itemX, width1);
            // Vertical offset from the top is padding.top plus one cellHeight + spacing.y per
            // earlier row; with 100 and 10, row 1 lands at padding.top + 110.
            SetChildAlongAxis(rectChildren[i], 1, padding.top + (cellHeight + this.spacing[1]) * YIndex, cellHeight);
        }
    }


}
