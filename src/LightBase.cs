/*
 * Drag handle for the light on its parent object. Dragging moves the light. Holding the left
 * button marks it selected and, for spot lights, lets the input axes turn and widen it. Two
 * releases close together open the color panel for that light.
 */
using UnityEngine;


using UnityEngine.EventSystems;
public class LightBase : MonoBehaviour, IDragHandler,IPointerDownHandler,IPointerUpHandler,IPointerClickHandler {


    public bool IsEnter;

	public Transform LightGO;
    void Start() {
        LightGO = transform.parent;
    }
	public void OnDrag(PointerEventData eventData)
    {
        Vector3 worldPoint;
        // Projects the pointer onto the plane of the handle's rectangle; if the projection fails,
        // the light stays where it is.
        if (RectTransformUtility.ScreenPointToWorldPointInRectangle(GetComponent<RectTransform>(), eventData.position, eventData.pressEventCamera, out worldPoint))
		{
			LightGO.position = worldPoint;
		}
    }

    public void OnPointerDown(PointerEventData eventData)
    {
         if(eventData.button == PointerEventData.InputButton.Left)
         {
             IsEnter = true; 
             LightModeBase.SelectMode = LightGO.gameObject;
         }
          
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (eventData.button == PointerEventData.InputButton.Left)
        {
            LightModeBase.SelectMode = null;
            IsEnter = false;
            // Opens the panel when this release comes within 0.2 seconds of the previous left
            // release.
            if (Time.time - CheckTime <= 0.2f)
            {
                LightColorController.Init.ShowAjustPanel(LightGO.GetComponent<Light>());
            }
            CheckTime = Time.time;
        }
    }

    float CheckTime;

    void Update()
    {
        if (LightGO.GetComponent<Light>().type == LightType.Spot)
        {
            if (IsEnter)
            {
                // Each frame while held, the Horizontal axis turns the spot around its own up axis
                // and the Vertical axis changes the cone angle. Both change by up to 0.5 per
                // frame, and the angle is kept within 0 to 179.
                LightGO.rotation = Quaternion.AngleAxis(Input.GetAxis("Horizontal") * 0.5f, LightGO.up) * LightGO.rotation;
                LightGO.GetComponent<Light>().spotAngle = Mathf.Clamp(LightGO.GetComponent<Light>().spotAngle + Input.GetAxis("Vertical") * 0.5f,0,179);
            } 
        }
    }

    public void OnPointerClick (PointerEventData eventData)
    {
        if (eventData.button == PointerEventData.InputButton.Right)
        {
           
        }
    }
}
