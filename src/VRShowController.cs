/*
 * Switches between the normal view and a panoramic view. ShowVR creates a VR canvas and a VR
 * camera from Resources at the main camera's position and hides the main camera and UI. CloseVR,
 * subscribed to the canvas's close button, restores them and destroys both VR objects. Update
 * shows the close button on each click and hides it after about two seconds.
 */
using UnityEngine;
using UnityEngine.UI;

public class VRShowController : MonoBehaviour
{
    public GameObject MainCamera;
    GameObject VRCamera;
    public GameObject UI;
    GameObject VRUI;
    GameObject CloseVRBtn;
    /// <summary>
    /// Seconds since a click last showed the close button.
    /// </summary>
    float UIShowTime = 0f;

    //展示全景海报
    public void ShowVR(Button Btn)
    {
        VRUI = Instantiate(Resources.Load("VRCanvas")) as GameObject;
        VRUI.transform.localScale = new Vector3(1, 1, 1);
        CloseVRBtn = VRUI.transform.Find("UIWindow/CloseVRBtn").gameObject;
        CloseVRBtn.GetComponent<ButtonClick>().ButtonOnClick += new ButtonClick.ButtonClickEventHandler(CloseVR);

        VRCamera = Instantiate(Resources.Load("VRCamera")) as GameObject;
        VRCamera.transform.localScale = new Vector3(1, 1, 1);

        VRCamera.transform.position = MainCamera.transform.position;

        MainCamera.SetActive(false);
        UI.SetActive(false);

        VRCamera.SetActive(true);
        VRUI.SetActive(true);
    }

    //关闭全景海报
    public void CloseVR(Button Btn)
    {
        MainCamera.SetActive(true);
        UI.SetActive(true);
        Destroy(VRCamera);
        Destroy(VRUI);
    }

    void Update()
    {
        // After CloseVR destroys the canvas, Unity's == reports it as null, so Update does nothing
        // until the next ShowVR.
        if (VRUI == null)
        {
            return;
        }
        if (VRUI.activeSelf && Input.GetMouseButtonDown(0))
        {
            CloseVRBtn.SetActive(true);
            UIShowTime = 0f;
        }
        if (CloseVRBtn.activeSelf)
        {
            UIShowTime += Time.deltaTime;
            // Each click resets the timer to 0, so the button hides two seconds after the last
            // click.
            if (UIShowTime > 2f)
            {
                CloseVRBtn.SetActive(false);
            }
        }
    }
}
