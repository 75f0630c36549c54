/*
 * Tests whether a screen point hits any UI graphic, through one shared instance created when the
 * class loads. One overload raycasts only a given canvas at a given position, and the other asks
 * every raycaster of the current EventSystem at the mouse position.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class IPointerOverUI
{
    //单例
    private static IPointerOverUI instance = new IPointerOverUI();
    public static IPointerOverUI Instance
    {
        get { return instance; }
    }

    /// <summary>
    /// 判断鼠标是否在Canvas上  
    /// </summary>
    public bool IsPointerOverUIObject(Canvas canvas, Vector2 screenPosition)
    {

        PointerEventData eventData = new PointerEventData(EventSystem.current);
        eventData.position = screenPosition;

        // The canvas must carry a GraphicRaycaster, and only graphics under this canvas are
        // tested.
        GraphicRaycaster gr = canvas.gameObject.GetComponent<GraphicRaycaster>();
        List<RaycastResult> results = new List<RaycastResult>();
        gr.Raycast(eventData, results);

        return results.Count > 0;
    }
    public bool IsPointerOverUIObject()
    {

        PointerEventData eventData = new PointerEventData(EventSystem.current);
        eventData.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);

        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventData, results);
       
        return results.Count > 0;
    }


}
