/*
 * Edits the lights of the mode selected in MainController. ShowAjustPanel opens the panel and
 * fills the toggle, sliders, details text and plan dropdown from the mode. Control callbacks then
 * change the lights live. Save stores the slider values in the mode, and Cancel restores the
 * sliders from it. CloseAdjustPanel resets the lights to the stored values.
 * IsGetProductInformation blocks callbacks while code fills the controls.
 */
using UnityEngine;
using UnityEngine.UI;

public class AdjustController : MonoBehaviour
{

    ModeBase LightMB;
    public Toggle OpenLight;
    string LastModeName;
    public Dropdown PlanDropdown;
    public Slider IntensitySlider;
    public Slider RangeSlider;
    public LinkImageText DetailsText;
    public TabsController TabControl;

    /// <summary>
    /// True while controls are set from code, so the handlers that check it return instead of
    /// writing back to the lights.
    /// </summary>
    bool IsGetProductInformation;


    public void ShowAjustPanel()
    {
        LightMB = MainController.Init.SelectMode;
        // A mode without plans is rejected with a notice, and the panel is left as it is.
        if (LightMB.GetComponent<ModeBase>().ModePlans.Count > 0)
        {
            // Position and tab are reset only when the panel opens; an already open panel just
            // reloads the values.
            if (!gameObject.activeSelf)
            {
                var parentRect = transform.parent.GetComponent<RectTransform>();
                var mRect = GetComponent<RectTransform>();
                Vector2 MoveValue = new Vector2(parentRect.rect.max.x - mRect.rect.max.x, parentRect.rect.min.y - mRect.rect.min.y);
                // If the selected item is right of its anchor, the panel moves to the parent's
                // left edge instead, keeping the bottom aligned.
                if (LightMB.GetComponent<RectTransform>().anchoredPosition.x > 0)
                {
                    MoveValue = new Vector2(parentRect.rect.min.x - mRect.rect.min.x, parentRect.rect.min.y - mRect.rect.min.y);
                }
                GetComponent<RectTransform>().anchoredPosition = MoveValue;
                gameObject.SetActive(true);
                TabControl.Index = 1;
            }
            GetModeInformation();
        }
        else
        {
            UguiNoticeBox.Show("文件格式不符");
        }
    }

    public void CloseAdjustPanel()
    {
        gameObject.SetActive(false);
        // Unsaved slider changes are discarded: lights return to the values last stored by Save.
        // Spot lights are placed at local z = -range*10, so a range of 3 puts them at z -30.
        if (LightMB != null)
        {
            for (int i = 0; i < LightMB.Lights.Count; i++)
            {
                LightMB.Lights[i].intensity = LightMB.Intensity;
                LightMB.Lights[i].range = LightMB.Range;
                Vector3 pos = LightMB.Lights[i].transform.localPosition;//调整位置
                if (LightMB.Lights[i].type == LightType.Spot)
                {
                    LightMB.Lights[i].transform.localPosition = new Vector3(pos.x, pos.y, -LightMB.Range * 10);
                }
            }
        }
    }

    public void DeleteProduct()
    {
        if (MainController.Init.SelectMode != null)
        {
            UguiMessageBox.Show("提示", "您确定要删除当前产品吗？", UguiMessageButtonStyle.OkAndCanel,
                ((UguiMessageButton Ubtn) =>
                {
                    if (Ubtn == UguiMessageButton.Ok)
                    {
                        Destroy(MainController.Init.SelectMode.gameObject);
                        CloseAdjustPanel();
                    }
                }
                    ));
        }
    }

    private void GetModeInformation()
    {
        IsGetProductInformation = true;
        OpenLight.isOn = LightMB.IsOpenLight;
        IntensitySlider.value = LightMB.Intensity;
        RangeSlider.value = LightMB.Range;
        // The key is the part of the object name before the first '*', so a name "Lamp*2" looks up
        // "Lamp".
        DetailsText.text = GlobalClass.ProductDictionary[LightMB.name.Split('*')[0]].Details;
        PlanDropdown.options.Clear();
        for (int i = 0; i < LightMB.ModePlans.Count; i++)
        {
            PlanDropdown.options.Add(new Dropdown.OptionData(LightMB.ModePlans[i].PlanName));
        }
        PlanDropdown.value = LightMB.PlanIndex;
        PlanDropdown.captionText.text = LightMB.ModePlans[LightMB.PlanIndex].PlanName;

        IsGetProductInformation = false;
    }

    //切换方案
    public void ChangeModePlan(Dropdown dp)
    {
        if (IsGetProductInformation || LightMB == null)
        {
            return;
        }
        var tempMode = LightMB;
        int index = dp.value;
        // A plan without its own image falls back to DefaultImage. The sprite is shown at half its
        // texture size, so 400x200 pixels becomes 200x100.
        if (tempMode.ModePlans[index].PlanImage.Length > 0)//添加图片
        {
            tempMode.ProductImage.sprite =
                ImageTool.CreatSprite(tempMode.ModePlans[index].PlanImage, TextureFormat.RGBA32);
        }
        else
        {
            tempMode.ProductImage.sprite = ImageTool.CreatSprite(tempMode.DefaultImage, TextureFormat.RGBA32);
        }
        tempMode.ProductImage.GetComponent<RectTransform>().sizeDelta = new Vector2((float)tempMode.ProductImage.sprite.texture.width / 2,
            (float)tempMode.ProductImage.sprite.texture.height / 2);

        tempMode.SetButtonPosition();
        // The new index is stored before CreatLights runs. The sliders are then refilled from the
        // mode under the guard, so their handlers do not apply the values again.
        tempMode.PlanIndex = index;
        IsGetProductInformation = true;
        tempMode.CreatLights();
        OpenLight.isOn = true;
        IntensitySlider.value = tempMode.Intensity;
        RangeSlider.value = tempMode.Range;
        IsGetProductInformation = false;
    }


    public void LightChangeIntensity()
    {
        if (IsGetProductInformation || LightMB == null)
        {
            return;
        }
        for (int i = 0; i < LightMB.Lights.Count; i++)
        {
            LightMB.Lights[i].intensity = IntensitySlider.value;
        }
    }

    public void LightChangeRange()
    {
        if (IsGetProductInformation || LightMB == null)
        {
            return;
        }
        for (int i = 0; i < LightMB.Lights.Count; i++)
        {
            // Each spot light moves to local z = -range*10, so a slider value of 2.5 gives -25.
            // Other light types keep their position.
            LightMB.Lights[i].range = RangeSlider.value;
            Vector3 pos = LightMB.Lights[i].transform.localPosition;//调整位置
            if (LightMB.Lights[i].type == LightType.Spot)
            {
                LightMB.Lights[i].transform.localPosition = new Vector3(pos.x, pos.y, -RangeSlider.value * 10);
            }
        }
    }

    public void LightChangeState(Toggle tog)
    {
        if (IsGetProductInformation && LightMB == null)
        {
            return;
        }
        LightMB.IsOpenLight = tog.isOn;
        LightMB.SetOpenLight();
    }

    /// <summary>
    /// Shows the child named True when the toggle is on and False when it is off. Both children
    /// must exist, or Find returns null.
    /// </summary>
    public void Switch(Toggle Tog)
    {

        Tog.transform.Find("True").gameObject.SetActive(Tog.isOn);
        Tog.transform.Find("False").gameObject.SetActive(!Tog.isOn);
    }
    //保存修改
    public void Save()
    {
        // Only Save writes the slider values into the mode. Until then, Cancel or CloseAdjustPanel
        // undo the live changes.
        if (LightMB != null)
        {
            LightMB.Intensity = IntensitySlider.value;
            LightMB.Range = RangeSlider.value;
            UguiMessageBox.Show("提示", "设置保存成功");
        }
    }

    //取消修改
    public void Cancel()
    {
        if (LightMB != null)
        {
            IntensitySlider.value = LightMB.Intensity;
            RangeSlider.value = LightMB.Range;
        }
    }
}
