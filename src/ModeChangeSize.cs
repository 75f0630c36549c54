/*
 * Turns drags on the Left, Right and Bottom edge handles of a ModeBase into size changes. The
 * handle's own GameObject name picks which edge it is, and the model's z rotation picks which
 * screen axis counts as moving outward. Each drag step changes Scale by 720 times the pointer
 * delta, divided by Screen.height and by the image's width or height, then multiplied by 2.
 * ModeBase.ChangeSize then clamps the result to the range 0.2 to 2 and repositions the handles.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 控制模型缩放类
/// </summary>
public class ModeChangeSize : MonoBehaviour, IDragHandler
{

    /// <summary>
    /// 模型类
    /// </summary>
    public ModeBase MB;
    public void OnDrag(PointerEventData eventData)
    {
        Vector2 size = MB.ProductImage.GetComponent<RectTransform>().sizeDelta;
        float angle = MB.GetComponent<RectTransform>().localRotation.eulerAngles.z;
        // The rotation is split into four 90-degree sectors centred on 0, 90, 180 and 270 degrees,
        // so that dragging a handle away from the image still enlarges it after the model is
        // turned. For example, at 180 degrees the Right handle sits on the screen's left, so a
        // leftward (negative x) drag grows the model.
        switch (gameObject.name)
        {
            case "Left":
                if (angle > 315f || angle < 45f)
                {
                    MB.ChangeSize(MB.Scale -= 720f * eventData.delta.x / Screen.height / size.x * 2f);
                }
                else if (angle >= 45 && angle < 135f)
                {
                    MB.ChangeSize(MB.Scale -= 720f * eventData.delta.y / Screen.height / size.x * 2f);
                }
                else if (angle >= 135f && angle < 225f)
                {
                    MB.ChangeSize(MB.Scale += 720f * eventData.delta.x / Screen.height / size.x * 2f);
                }
                else if (angle >= 225f && angle <= 315)
                {
                    MB.ChangeSize(MB.Scale += 720f * eventData.delta.y / Screen.height / size.x * 2f);
                }
                break;
            case "Right":
                if (angle > 315f || angle < 45f)
                {
                    // Example: with Screen.height 1440 and an image 200 wide at angle 0, dragging
                    // Right by 10 px adds 720·10/1440/200·2 = 0.05 to Scale. The compound
                    // assignment writes MB.Scale first, and ChangeSize then clamps it.
                    MB.ChangeSize(MB.Scale += 720f * eventData.delta.x / Screen.height / size.x * 2f);
                }
                else if (angle >= 45 && angle < 135f)
                {
                    MB.ChangeSize(MB.Scale += 720f * eventData.delta.y / Screen.height / size.x * 2f);
                }
                else if (angle >= 135f && angle < 225f)
                {
                    MB.ChangeSize(MB.Scale -= 720f * eventData.delta.x / Screen.height / size.x * 2f);
                }
                else if (angle >= 225f && angle <= 315)
                {
                    MB.ChangeSize(MB.Scale -= 720f * eventData.delta.y / Screen.height / size.x * 2f);
                }
                break;
            case "Bottom":
                if (angle > 315f || angle < 45f)
                {
                    MB.ChangeSize(MB.Scale -= 720f * eventData.delta.y / Screen.height / size.y * 2f);
                }
                else if (angle >= 45 && angle < 135f)
                {
                    MB.ChangeSize(MB.Scale += 720f * eventData.delta.x / Screen.height / size.y * 2f);
                }
                else if (angle >= 135f && angle < 225f)
                {
                    MB.ChangeSize(MB.Scale += 720f * eventData.delta.y / Screen.height / size.y * 2f);
                }
                else if (angle >= 225f && angle <= 315)
                {
                    MB.ChangeSize(MB.Scale -= 720f * eventData.delta.x / Screen.height / size.y * 2f);
                }
                break;
            // Any other handle name leaves Scale unchanged.
            default:
                break;
        }
        MB.UpdateScale();
    }
}
