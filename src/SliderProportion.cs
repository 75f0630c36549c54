/*
 * Mirrors a slider as a whole percentage of its maxValue in an input field.
 */
using UnityEngine;
using UnityEngine.UI;

public class SliderProportion : MonoBehaviour {
    public InputField SliderInputField;
    Slider CSlider;
    void Awake()
    {
        CSlider = GetComponent<Slider>();
        // This floors while GetSliderValue rounds: 49.6 shows 49 here, 50 there.
        SliderInputField.text=Mathf.FloorToInt((CSlider.value / CSlider.maxValue) * 100).ToString();
    }
    public void SetSliderValue()
    {
        CSlider.value = float.Parse(SliderInputField.text) / 100 * CSlider.maxValue;
    }
    public void GetSliderValue()
    {
        SliderInputField.text = ((CSlider.value / CSlider.maxValue) * 100).ToString("0");
    }
}
