/*
 * Adjusts intensity, range and depth for every light in the light mode being edited, through three
 * sliders. ShowAjustPanel binds the panel to LightMainController.Init.EditMode, positions it and
 * loads the stored values into the sliders; the slider handlers then change the lights live. Save
 * copies the slider values into the LightModeBase fields. Closing or cancelling puts the lights
 * back to those fields, so unsaved changes are discarded. IsGetProductInformation blocks the
 * handlers while the sliders are being set by code.
 */
using UnityEngine;
using UnityEngine.UI;

public class LightAdjustController : MonoBehaviour { 
    public GameObject MaskCollor;
    private LightModeBase LightMB;
    public Slider IntensitySlider;
    public Slider RangeSlider;
    public Slider ZdistanceSlider;
    /// <summary>
    /// Starts true, so slider events before the first ShowAjustPanel do nothing. It becomes false
    /// once values are loaded.
    /// </summary>
    private bool IsGetProductInformation = true;

    public void ShowAjustPanel()
    {
        if (LightMainController.Init.EditMode != null)
        {
            // Depth only applies to spot lights, so the slider is enabled only if at least one
            // light in the mode is a spot.
            ZdistanceSlider.interactable = false;
             LightMB = LightMainController.Init.EditMode.GetComponent<LightModeBase>();
             RectTransform parentRect = transform.parent.GetComponent<RectTransform>();
           RectTransform AdjustWindowRect = GetComponent<RectTransform>();
           // Aligns the window's right and bottom edges with the parent's. When the light mode's
           // anchored x is positive, the window moves to the left edge instead, opposite the mode.
           Vector2 ToPosition = new Vector2(parentRect.rect.max.x - AdjustWindowRect.rect.max.x, parentRect.rect.min.y - AdjustWindowRect.rect.min.y);
           if (LightMB.GetComponent<RectTransform>().anchoredPosition.x > 0f)
              ToPosition = new Vector2(parentRect.rect.min.x - AdjustWindowRect.rect.min.x, parentRect.rect.min.y - AdjustWindowRect.rect.min.y);  
           for(int i=0;i< LightMB.Lights.Count;i++)
           {
               if(LightMB.Lights[i].GetComponent<Light>().type == LightType.Spot)
               {
                  ZdistanceSlider.interactable = true;
                  break;
               }
           }
           GetComponent<RectTransform>().anchoredPosition = ToPosition;
           MaskCollor.SetActive(true);
           gameObject.SetActive(true);
           GetModeInformation();
        }
    }

    public void CloseAdjustPanel()
    { 
        gameObject.SetActive(false);
        MaskCollor.SetActive(false);
        // Rebuilds every light from the stored values. Point lights sit at z = -Range * 10 (e.g.
        // Range 3 gives z -30), and spot lights at the stored Z. After Save these match the
        // sliders; otherwise this discards the live edits.
        if (LightMB != null)
        {
            for(int i=0;i< LightMB.Lights.Count;i++)
            {
                LightMB.Lights[i].intensity = LightMB.Intensity;
                LightMB.Lights[i].range = LightMB.Range;
                if(LightMB.Lights[i].type == LightType.Point)
                {
                    Vector3 originPostion = LightMB.Lights[i].transform.localPosition;
                    LightMB.Lights[i].transform.localPosition = new Vector3(originPostion.x, originPostion.y,(-LightMB.Range)* 10 );
                }else
                {
                    Vector3 originPostion = LightMB.Lights[i].transform.localPosition;
                    LightMB.Lights[i].transform.localPosition = new Vector3(originPostion.x, originPostion.y, LightMB.Z);
                }
            }
        }
    }

    //获取产品本身属性并刷新
    void GetModeInformation()
    {
        IsGetProductInformation = true;
        IntensitySlider.value = LightMB.Intensity;
        RangeSlider.value = LightMB.Range;
        // Z is kept negative, so the slider shows its magnitude.
        ZdistanceSlider.value = Mathf.Abs(LightMB.Z);
        IsGetProductInformation = false;
    }

    public void LightChangeIntensity()
    {
        // Ignores events raised while GetModeInformation or Canel set slider values, and any event
        // before a mode is bound.
        if (IsGetProductInformation || LightMB == null)
            return;
        for (int i = 0; i < LightMB.Lights.Count; i++)
            LightMB.Lights[i].intensity = IntensitySlider.value;
    }

    public void LightChangeRange()
    {
        if (IsGetProductInformation || LightMB == null)
            return;
        Debug.Log("Range");
        for (int i = 0; i < LightMB.Lights.Count; i++)
        {
            LightMB.Lights[i].range = RangeSlider.value;
            // Point lights also move in depth with range, using the same -value * 10 rule as
            // CloseAdjustPanel.
            if (LightMB.Lights[i].type == LightType.Point)
            {
                Vector3 originPostion = LightMB.Lights[i].transform.localPosition;
                LightMB.Lights[i].transform.localPosition = new Vector3(originPostion.x, originPostion.y, -RangeSlider.value * 10);
            }
        }
    }

    public void LightChangeZdistance()
    {
        if (IsGetProductInformation || LightMB == null)
            return;
        for (int i = 0; i < LightMB.Lights.Count; i++)
        {
            // Only spot lights move, and the slider value is applied as a negative local z.
            if (LightMB.Lights[i].type == LightType.Spot)
            {
                 Vector3 originPostion = LightMB.Lights[i].transform.localPosition;
                 LightMB.Lights[i].transform.localPosition = new Vector3(originPostion.x, originPostion.y, - ZdistanceSlider.value);
            }
        }
    }

    //保存当前效果
    public void Save()
    {
        if (LightMB != null)
        {
            LightMB.Intensity = IntensitySlider.value;
            LightMB.Range = RangeSlider.value; 
            for (int i = 0; i < LightMB.Lights.Count; i++)
            {
                if(LightMB.Lights[i].type == LightType.Spot)
                {
                    // Stored only when the mode has a spot light, since the depth slider is
                    // disabled otherwise. One match is enough because Z is shared by the whole
                    // mode.
                    LightMB.Z = -ZdistanceSlider.value;
                    break;
                }
            }
            // Closing reapplies the now-updated fields, so the lights keep the saved state.
            CloseAdjustPanel();
            UguiMessageBox.Show("提示","设置保存成功");
        }
    }

    //放弃当前效果
    public void Canel()
    {
        if (LightMB != null)
        {
            // The guard stays on while the sliders are reset below, so their change events do not
            // reapply the values. Unlike closing, this leaves the panel open.
            IsGetProductInformation = true;
            for (int i = 0; i < LightMB.Lights.Count; i++)
            {
                Vector3 originPostion = LightMB.Lights[i].transform.localPosition;
                LightMB.Lights[i].intensity = LightMB.Intensity;
                LightMB.Lights[i].range = LightMB.Range;
                if (LightMB.Lights[i].type == LightType.Point)
                {
                    LightMB.Lights[i].transform.localPosition = new Vector3(originPostion.x, originPostion.y, (-LightMB.Range) * 10);
                }
                else
                {
                    LightMB.Lights[i].transform.localPosition = new Vector3(originPostion.x, originPostion.y,  LightMB.Z);
                }
            }
            IntensitySlider.value = LightMB.Intensity;
            RangeSlider.value = LightMB.Range;
            ZdistanceSlider.value = Mathf.Abs(LightMB.Z);
            IsGetProductInformation = false;
        }
    }
}
