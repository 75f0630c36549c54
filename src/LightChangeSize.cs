/*
 * Turns drags on edge handles named "Left", "Right" and "Bottom" into scale changes on the linked
 * LightModeBase, then asks it to refresh. The handle's name and the mode's z rotation decide which
 * drag axis and sign apply. A handle with any other name changes nothing but still triggers the
 * refresh.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
public class LightChangeSize : MonoBehaviour, IDragHandler
{
    public LightModeBase MB;
    public void OnDrag(PointerEventData eventData)
    {
        // The step is divided by the product image's width for the side handles and by its height
        // for the bottom handle.
        Vector2 ProductSize = MB.ProductImage.GetComponent<RectTransform>().sizeDelta;

        // eulerAngles.z lies between 0 and 360. Each branch below covers a 90-degree sector
        // centred on 0, 90, 180 or 270.
        float Rotatez = MB.GetComponent<RectTransform>().localRotation.eulerAngles.z;

        switch (gameObject.name)
        {
            case "Left":
                // The compound assignment updates Scale in place, and ChangeSize receives the new
                // value.
                if (Rotatez > 315f || Rotatez < 45f)
                    MB.ChangeSize(MB.Scale -= 720f * eventData.delta.x / Screen.height / ProductSize.x * 2f);
                else if (Rotatez >= 45f && Rotatez < 135f)
                    MB.ChangeSize(MB.Scale -= 720f * eventData.delta.y / Screen.height / ProductSize.x * 2f);
                else if (Rotatez >= 135f && Rotatez < 225f)
                    MB.ChangeSize(MB.Scale += 720f * eventData.delta.x / Screen.height / ProductSize.x * 2f);
                else if (Rotatez >= 225f && Rotatez <= 315f)
                    MB.ChangeSize(MB.Scale += 720f * eventData.delta.y / Screen.height / ProductSize.x * 2f);
                break;
            case "Right":
                // Example: the Right handle at rotation 0, with delta.x 10, screen height 1080 and
                // image width 400, adds 720*10/1080/400*2, about 0.033.
                if (Rotatez > 315f || Rotatez < 45f)
                    MB.ChangeSize(MB.Scale += 720f * eventData.delta.x / Screen.height / ProductSize.x * 2f);
                else if (Rotatez >= 45f && Rotatez < 135f)
                    MB.ChangeSize(MB.Scale += 720f * eventData.delta.y / Screen.height / ProductSize.x * 2f);
                else if (Rotatez >= 135f && Rotatez < 225f)
                    MB.ChangeSize(MB.Scale -= 720f * eventData.delta.x / Screen.height / ProductSize.x * 2f);
                else if (Rotatez >= 225f && Rotatez <= 315f)
                    MB.ChangeSize(MB.Scale -= 720f * eventData.delta.y / Screen.height / ProductSize.x * 2f);
                break;
            case "Bottom":              
                // At rotation 0 the Bottom handle grows the mode as the pointer moves down,
                // because screen y then falls.
                if (Rotatez > 315f || Rotatez < 45f)
                    MB.ChangeSize(MB.Scale -= 720f * eventData.delta.y / Screen.height / ProductSize.y * 2f);
                else if (Rotatez >= 45f && Rotatez < 135f)
                    MB.ChangeSize(MB.Scale += 720f * eventData.delta.x / Screen.height / ProductSize.y * 2f);
                else if (Rotatez >= 135f && Rotatez < 225f)
                    MB.ChangeSize(MB.Scale += 720f * eventData.delta.y / Screen.height / ProductSize.y * 2f);
                else if (Rotatez >= 225f && Rotatez <= 315f)
                    MB.ChangeSize(MB.Scale -= 720f * eventData.delta.x / Screen.height / ProductSize.y * 2f);
                break;
        }
        MB.UpdateScale();
    }
}
