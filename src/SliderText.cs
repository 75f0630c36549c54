/*
 * Shows the slider value as a percent of maxValue, e.g. a value of 3 out of 4 shows "75.0%".
 */
using UnityEngine;
using UnityEngine.UI;

public class SliderText : MonoBehaviour
{
    public Text SliderTextObject;


    public void ValueChange(Slider SLD)
    {
        SliderTextObject.text = ((SLD.value / SLD.maxValue) * 100f).ToString("0.0") + "%";
    }


}
