/*
 * Drives the scene's ambient light from a slider. Each value sets a grey ambient sky colour and
 * the static Intensity. Above 0.95, every open mode light under ModePanel is switched off and
 * remembered. At 0.95 or below, exactly those lights are switched back on. A percentage label is
 * visible only while the slider is dragged.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class AmbientController : MonoBehaviour, IDragHandler,IBeginDragHandler,IEndDragHandler
{
    public static float Intensity = 0.9f;

    public GameObject AmbientShow;
    public Transform ModePanel;
    public Slider AmbientSlider;
    /// <summary>
    /// The first instance wins, and later ones leave Init unchanged.
    /// </summary>
    public static AmbientController Init;
    bool IsClose;
    ArrayList CloseLights = new ArrayList();
    void Awake()
    {
        if (Init == null)
        {
            Init = this;
        }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        AmbientShow.SetActive(true);
    }


    public void OnDrag(PointerEventData eventData)
    {
        
    }


    public void OnEndDrag(PointerEventData eventData)
    {
        AmbientShow.SetActive(false);
    }

    public void SetAmbientIntensity(float intensity, bool UpdateUI)
    {
        if (UpdateUI)
        {
            AmbientSlider.value = intensity;
        }
        // IsClose limits the switch to once per crossing. For example, 0.96 then 0.98 closes
        // lights only on the first call, and a later 0.9 reopens the lights in CloseLights.
        if (intensity > 0.95f)//达到95%亮度自动关掉所有打开的灯
        {
            if (!IsClose)
            {
                for (int i = 0; i < ModePanel.childCount; i++)
                {
                    var mode = ModePanel.GetChild(i).GetComponent<ModeBase>();
                    if (mode.IsOpenLight)
                    {
                        CloseLights.Add(mode);
                        mode.IsOpenLight = false;
                        mode.SetOpenLight();
                    }
                }
                IsClose = true;
            }
        }
        else
        {
            if (IsClose)
            {
                for (int j = 0; j < CloseLights.Count; j++)
                {
                    var mode = (ModeBase)CloseLights[j];
                    mode.IsOpenLight = true;
                    mode.SetOpenLight();
                }
                CloseLights.Clear();
                IsClose = false;
            }
        }

        RenderSettings.ambientSkyColor = new Color(intensity, intensity, intensity, 1);
        Intensity = intensity;
    }



    public void Slider_ValueChange(Slider Sld)
    {

        SetAmbientIntensity(Sld.value, false);
        // The percentage is rounded to no decimals, so 0.874 shows as 87%.
        AmbientShow.transform.Find("Text").GetComponent<Text>().text = (Sld.value * 100).ToString("0") + "%";
    }

}
