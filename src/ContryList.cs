/*
 * Culls the scrolled grid's children each frame, keeping active only those whose anchored y lies
 * within the mask's visible height plus a 25-unit margin.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ContryList : MonoBehaviour
{
    public RectTransform Mask;
    public RectTransform GridList;

    private void LateUpdate()
    {
        float SceII = 25;
        // Example: grid at y 100 with a 400-high mask gives bounds -75 and -525, so a child hides
        // when y + 12.5 < -525 or y - 12.5 > -75.
        float miXPos = (-GridList.anchoredPosition.y) + SceII;
        float miYpos = -(GridList.anchoredPosition.y + Mask.rect.height) - SceII;
        for (int i = 0; i < GridList.childCount; i++)
        {
            if (GridList.GetChild(i).GetComponent<RectTransform>().anchoredPosition.y + SceII / 2 < miYpos || GridList.GetChild(i).GetComponent<RectTransform>().anchoredPosition.y - SceII / 2 > miXPos)
            {
                GridList.GetChild(i).gameObject.SetActive(false);
            }
            else
            {
                GridList.GetChild(i).gameObject.SetActive(true);
            }
        }
    }
}
