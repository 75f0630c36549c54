/*
 * While the handle named Rotate is dragged, turns the target RectTransform so its top edge points
 * from its on-screen centre toward the mouse. It then drops the fractional degrees of the z angle.
 */
using UnityEngine;
using UnityEngine.EventSystems;
/// <summary>
/// 旋转模型类
/// </summary>
public class ModeRotate : MonoBehaviour, IDragHandler
{
    /// <summary>
    /// RectTransform组件
    /// </summary>
    public RectTransform MB;
    public void OnDrag(PointerEventData eventData)
    {
        if (gameObject.name == "Rotate")
        {
            Vector3 v = Input.mousePosition;               //鼠标的位置
            Vector3 u = Camera.main.WorldToScreenPoint(MB.position);        //图片的位置

            Vector3 dir = v - u;
            dir.z = 0;
            dir = dir.normalized;                 //得到每帧物体旋转方向的单位矢量

            MB.up = dir;                           //使图片的上方向和dir的方向一致
            MB.rotation = Quaternion.Euler(0, 0, (Mathf.FloorToInt(MB.rotation.eulerAngles.z)));
        }
    }
}
