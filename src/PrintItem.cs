/*
 * Steps a copy-count input with Add and Minus buttons, which are told apart by their GameObject
 * name. Minus decrements only values above 1, and it is disabled once the number reaches 1 or
 * less. Finishing an edit with "0" or empty text resets the field to 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class PrintItem : MonoBehaviour
{
    public InputField NumberInputField;
    public Button MinusBtn;

    /// <summary>
    /// 增加减少按钮
    /// </summary>
    /// <param name="Btn"></param>
    public void NumberChange(Button Btn)
    {

        if (NumberInputField.text != string.Empty)
        {
            int Number = int.Parse(NumberInputField.text);

            // Any other button name leaves the number unchanged but still refreshes the Minus
            // state.
            switch (Btn.name)
            {
                case "Add":
                    Number++;
                    break;
                case "Minus":
                    if (Number > 1)
                        Number--;
                    break;
            }
            //限制减少按钮是否可以使用
            MinusBtn.interactable = Number > 1;
            NumberInputField.text = Number.ToString();
        }
    }
    /// <summary>
    /// 输入框编辑结束时调用
    /// </summary>
    /// <param name="IField"></param>
    public void NumberInputFieldEdit(InputField IField)
    {
        // Any text other than "0" or empty, including "1", re-enables Minus.
        if (IField.text == "0" || IField.text == string.Empty)
        {
            IField.text = "1";
            MinusBtn.interactable = false;
        }
        else
        {
            MinusBtn.interactable = true;
        }
    }
}
