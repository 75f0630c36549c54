/*
 * Shows the VR button only when GlobalClass.IsEnableVR() allows it. CloseVR destroys the sky and
 * panorama objects, and restores the menu canvas, its camera and the floating controller.
 */
using UnityEngine;

public class UserVRController : MonoBehaviour
{
    public GameObject Sky;
    public GameObject Panoramic;
    public GameObject VRButton;
    // Start is called before the first frame update
    void Start()
    {
        VRButton.SetActive(GlobalClass.IsEnableVR());
    }
    public void CloseVR()
    {
        Destroy(Sky);
        MenuController.Init.UICanvas.worldCamera.gameObject.SetActive(true);
        MenuController.Init.UICanvas.gameObject.SetActive(true);
        Resources.UnloadUnusedAssets();
        FloatingController.Show();
        Destroy(Panoramic);
    }
}
