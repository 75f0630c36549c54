/*
 * Recolours all lights of the selected mode whenever the colour picker changes. ShowAjustPanel
 * places this panel against the parent's edge on the side away from the selected item.
 */
using UnityEngine;

public class AdjustColorController : MonoBehaviour
{

    ModeBase LightMB;
    public ColorPicker CP;
	


    // Use this for initialization
    void Start()
    {
        // Subscribes once. Picker changes are ignored until ShowAjustPanel has set LightMB.
        CP.ColorChange += LightChangeColor;
    }

    public void ShowAjustPanel()
    {
        LightMB = MainController.Init.SelectMode;

        var parentRect = transform.parent.GetComponent<RectTransform>();
        var mRect = GetComponent<RectTransform>();
        // This offset aligns the panel's right and bottom edges with the parent's edges.
        Vector2 MoveValue = new Vector2(parentRect.rect.max.x - mRect.rect.max.x, parentRect.rect.min.y - mRect.rect.min.y);
        if (LightMB.GetComponent<RectTransform>().anchoredPosition.x > 0)//在右边
        {
            MoveValue = new Vector2(parentRect.rect.min.x - mRect.rect.min.x, parentRect.rect.min.y - mRect.rect.min.y);
        }
       GetComponent<RectTransform>().anchoredPosition = MoveValue;
    }

    public void LightChangeColor(Color color)
    {
        if(LightMB!=null)
        {
            for(int i=0;i<LightMB.Lights.Count;i++)
            {
                LightMB.Lights[i].color = color;
            }
        }
    }

    public void Close()
    {
        MainController.Init.AdjustColorPanel.SetActive(false);
    }



}
