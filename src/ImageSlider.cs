/*
 * Setting SliderValue updates an image fill fraction and a percentage label.
 */
using UnityEngine;
using UnityEngine.UI;

public class ImageSlider: MonoBehaviour {
    //显示Slider的值
    public Text SliderText;
    //Slider的数值域
    public float MaxValue;
    //slider的实际值
    private float _slidervalue;
    //显示Slider的背景图片
    public Image Area;

    public float SliderValue {
        get { return _slidervalue; }
        set {
            // Assignments are ignored while MaxValue is zero or negative, avoiding division by
            // zero; 25 of 50 gives fill 0.5 and 50.0%.
            if (MaxValue > 0) {
                _slidervalue = value;
                Area.GetComponent<Image>().fillAmount = _slidervalue / MaxValue;
                SliderText.text = (_slidervalue / MaxValue * 100).ToString("0.0") + "%";
            }
        }
    }

}
