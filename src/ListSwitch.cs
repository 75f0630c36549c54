/*
 * Expands or collapses a grid list when a Toggle changes. It tweens the list's LayoutElement
 * preferred height between zero and the height its GridLayoutGroup needs, rotates a state icon to
 * match, and scrolls the ScrollRect to the bottom when the opened list would end below the
 * viewport. The toggle stays non-interactable until each 0.3-second height tween completes, so a
 * second switch cannot start mid-animation.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

public class ListSwitch : MonoBehaviour
{
    public RectTransform List;

    public RectTransform StateIco;

    public ScrollRect SR;

    public void Switch(Toggle Tog)
    {
        Tog.interactable = false;
        // The list is activated in both branches so the collapse tween stays visible; it is
        // deactivated only in the collapse tween's OnComplete.
        List.gameObject.SetActive(true);
        LayoutElement Layout = List.GetComponent<LayoutElement>();

        if (Tog.isOn)
        {
            float ListHeight = GetListHeight();

            StateIco.DOLocalRotate(new Vector3(0, 0, -90), 0.3f);
            Layout.DOPreferredSize(new Vector2(Layout.preferredWidth, ListHeight), 0.3f).OnComplete(() => { Tog.interactable = true; });
            StartCoroutine(IMoveBottom(ListHeight));
        }
        else
        {
            StateIco.DOLocalRotate(Vector3.zero, 0.3f);
            Layout.DOPreferredSize(new Vector2(Layout.preferredWidth, 0), 0.3f).OnComplete(() => { Tog.interactable = true; List.gameObject.SetActive(false); });
        }
    }

    private float GetListHeight()
    {
        GridLayoutGroup GLG = List.GetComponent<GridLayoutGroup>();
        // Rows are rounded up. For example, 7 children with constraintCount 3 give 2 full rows
        // plus a remainder, so 3 rows. With cellSize.y 100, spacing.y 10 and padding 5+5 the
        // height is 10 + 20 + 300 = 330.
        int row = List.childCount / GLG.constraintCount;
        if (List.childCount % GLG.constraintCount > 0)
        {
            row++;
        }
        float SpacingHeight = 0;
        if (row > 1)
        {
            SpacingHeight = (row - 1) * GLG.spacing.y;
        }

        float CellHeight = row * GLG.cellSize.y;
        float PaddingHeight = GLG.padding.top + GLG.padding.bottom;

        return PaddingHeight + SpacingHeight + CellHeight;

    }



    private IEnumerator IMoveBottom(float ListHeight)
    {
        // Defers the check one frame, so positions are read after the frame in which the list was
        // activated. ListHeight is the target height, not the height partway through the tween.
        yield return null;

        float MaskBottomY = -GlobalClass.GetRectSize(SR.viewport).y;
        // The list's bottom relative to the viewport top is its top, shifted by the content's
        // scroll offset, minus the full height; anything below minus the viewport height is cut
        // off.
        float ListBottomY = List.anchoredPosition.y - ListHeight + SR.content.anchoredPosition.y;
        if (ListBottomY < MaskBottomY)
        {
            SR.DOVerticalNormalizedPos(0, 0.3f);
        }

    }

    /// <summary>
    /// Repeats GetListHeight's computation for any list and tweens only its height, with no icon,
    /// toggle or scroll step. The list needs both a GridLayoutGroup and a LayoutElement.
    /// </summary>
    public static void AdjustSize(RectTransform List)
    {
        GridLayoutGroup GLG = List.GetComponent<GridLayoutGroup>();
        int row = List.childCount / GLG.constraintCount;
        if (List.childCount % GLG.constraintCount > 0)
        {
            row++;
        }
        float SpacingHeight = 0;
        if (row > 1)
        {
            SpacingHeight = (row - 1) * GLG.spacing.y;
        }

        float CellHeight = row * GLG.cellSize.y;
        float PaddingHeight = GLG.padding.top + GLG.padding.bottom;

        float ListHeight = PaddingHeight + SpacingHeight + CellHeight;

        LayoutElement Layout = List.GetComponent<LayoutElement>();

        Layout.DOPreferredSize(new Vector2(Layout.preferredWidth, ListHeight), 0.3f);

    }

}
