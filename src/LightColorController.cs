/*
 * Edits one selected light's color and, for spot lights, its rotation and cone angle.
 * ShowAjustPanel records the light and its starting values, then sets the color picker and sliders
 * while SetInformation blocks their handlers, and opens the window beside the edited light mode.
 * Picker and slider events then change the light directly. Canel restores the recorded values, and
 * Delete removes the light from its mode.
 */
using UnityEngine;
using UnityEngine.UI;
public class LightColorController : MonoBehaviour {
    public GameObject MaskCollor;
    private LightModeBase LightMB;

    public ColorPicker CP;

    public RectTransform AdjustColorWindow;

    private Color LightDefaultColor;
    public GameObject RotateGO;
    public GameObject AnageGO; 
    public Slider RotateSlide;
    public Slider SpotAnageSlide;
    private float SpotAngle;
    private float RotateAnagle;
     
    /// <summary>
    /// Set by the first instance to wake, and used by LightBase to open the panel. Later instances
    /// leave it unchanged.
    /// </summary>
    public static LightColorController Init;

    void Awake()
    {
        if (Init == null)
            Init = this;
    }

    void Start()
    {
        // Picker changes reach the light through LightChangeColor.
        CP.ColorChange += LightChangeColor;
    }

    private bool SetInformation = false;
    public Light SelectLight;
    public void ShowAjustPanel(Light selectLight)
    {
        if (LightMainController.Init.EditMode != null)
        {
            SetInformation = true;
            SelectLight = selectLight;
            if (SelectLight.type == LightType.Spot)
            {
                RotateGO.SetActive(true);
                AnageGO.SetActive(true);
                SpotAngle = SelectLight.spotAngle;
                SpotAnageSlide.value = SpotAngle;
                // Removes the fixed 90-degree X base rotation and reads the remaining z angle.
                // This is the inverse of how RotateSliderValueChange builds the rotation.
                RotateAnagle = (SelectLight.transform.rotation * Quaternion.Inverse(Quaternion.Euler(90, 0, 0))).eulerAngles.z;
                RotateSlide.value = RotateAnagle;
            }
            else 
            {
                RotateGO.SetActive(false);
                AnageGO.SetActive(false);
            }
            // Saved for Canel. Color is recorded for every light type; rotation and angle are
            // recorded only for spots.
            LightDefaultColor = selectLight.color;
            LightMB = LightMainController.Init.EditMode.GetComponent<LightModeBase>();
            RectTransform parentRect = AdjustColorWindow.parent.GetComponent<RectTransform>();
            RectTransform AdjustWindowRect = AdjustColorWindow;
            // Same placement rule as LightAdjustController: the right-bottom corner, or the
            // left-bottom corner when the mode's anchored x is positive.
            Vector2 ToPosition = new Vector2(parentRect.rect.max.x - AdjustWindowRect.rect.max.x, parentRect.rect.min.y - AdjustWindowRect.rect.min.y);
            if (LightMB.GetComponent<RectTransform>().anchoredPosition.x > 0f)
                ToPosition = new Vector2(parentRect.rect.min.x - AdjustWindowRect.rect.min.x, parentRect.rect.min.y - AdjustWindowRect.rect.min.y);
            AdjustColorWindow.anchoredPosition = ToPosition;
            MaskCollor.SetActive(true);
            AdjustColorWindow.gameObject.SetActive(true);
            GetModeInformation();
            SetInformation = false;
        }
    }

    public void CloseAdjustPanel()
    {
        AdjustColorWindow.gameObject.SetActive(false);
        MaskCollor.SetActive(false);
    } 
     
    void GetModeInformation()
    { 
        CP.SetMainColor(SelectLight.color);
    }

    public void LightChangeColor(Color color)
    {
        // LightMB is set only by ShowAjustPanel, so picker events before the panel first opens are
        // ignored.
        if (LightMB != null)
            SelectLight.color = color;
    }

    public void Canel()
    {
        if (LightMB != null)
        {
            CP.SetMainColor(LightDefaultColor);
            // Rotation and angle are restored only for spot lights, rebuilding the rotation the
            // same way as the slider handler.
            if (SelectLight.type == LightType.Spot)
            {
                RotateSlide.value = RotateAnagle;
                SpotAnageSlide.value = SpotAngle;
                SelectLight.transform.rotation = Quaternion.AngleAxis(RotateAnagle, Vector3.forward) * Quaternion.Euler(90, 0, 0);
                SelectLight.spotAngle = SpotAngle;
            }
        }
    }

    public void RotateSliderValueChange(Slider SR)
    {
        if (!SetInformation)
        {
            // The light keeps its 90-degree X base rotation and is turned by the slider value
            // around world z.
            SelectLight.transform.rotation = Quaternion.AngleAxis(SR.value, Vector3.forward) * Quaternion.Euler(90, 0, 0); ;
        }
    }

    public void AngleSliderValueChange(Slider SR)
    {
        if (!SetInformation)
        {
            SelectLight.spotAngle = SR.value; 
        }
    }

    public void Delete()
    {
        if (LightMainController.Init.EditMode != null && SelectLight != null)
        {
            LightModeBase PMB = LightMainController.Init.EditMode.GetComponent<LightModeBase>();
            // Removing the light from the mode's list before destroying it keeps later loops over
            // Lights from reaching the destroyed light.
            PMB.Lights.Remove(SelectLight);
            Destroy(SelectLight.gameObject);
            CloseAdjustPanel();
        }
    }
}
