/*
 * Enables camera orbiting only while the pointer is over this element: entering sets the static
 * CameraOrbit.IsMove flag, and leaving clears it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class BackGroud : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    #region IPointerEnterHandler 实现
    public void OnPointerEnter(PointerEventData eventData)
    {
        CameraOrbit.IsMove = true;
    }
    #endregion

    #region IPointerExitHandler 实现
    public void OnPointerExit(PointerEventData eventData)
    {
        CameraOrbit.IsMove = false;
    }
    #endregion
}
