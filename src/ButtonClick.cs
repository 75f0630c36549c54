/*
 * Forwards a button passed to Button_Click to every ButtonOnClick subscriber; with none
 * subscribed, nothing happens.
 */
using UnityEngine;

public class ButtonClick : MonoBehaviour
{
    public delegate void ButtonClickEventHandler(UnityEngine.UI.Button Btn);

    public event ButtonClickEventHandler ButtonOnClick;

    public void Button_Click(UnityEngine.UI.Button Btn)
    {
        if (ButtonOnClick != null)
        {
            ButtonOnClick(Btn);
        }
    }
}
