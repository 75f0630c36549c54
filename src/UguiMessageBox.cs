using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// 消息提示框，可同时打开多个
/// </summary>
public class UguiMessageBox : MonoBehaviour
{
    /// <summary>
    /// 按钮点击委托
    /// </summary>
    public delegate void MessageBoxButtonEventArgs(UguiMessageButton button);

    private static readonly List<GameObject> Boxes = new List<GameObject>();     //已打开的提示框

    public Text Title;                              //标题

    public Text Message;                            //提示信息

    public Button OkBtn;                            //确定按钮

    public Button CanelBtn;                         //取消按钮

    private MessageBoxButtonEventArgs CallBack;

    /// <summary>
    /// 是否有提示框打开
    /// </summary>
    public static bool IsShow
    {
        get
        {
            Boxes.RemoveAll(box => box == null);
            return Boxes.Count > 0;
        }
    }

    public static void Show(string title, string message)
    {
        Show(title, message, null, UguiMessageButtonStyle.Ok, null);
    }

    public static void Show(string title, string message, UguiMessageButtonStyle style)
    {
        Show(title, message, null, style, null);
    }

    public static void Show(string title, string message, UguiMessageButtonStyle style, MessageBoxButtonEventArgs callback)
    {
        Show(title, message, null, style, callback);
    }

    /// <summary>
    /// 提示框
    /// </summary>
    /// <param name="buttonTexts">按钮文字 {确定, 取消}</param>
    public static void Show(string title, string message, string[] buttonTexts, UguiMessageButtonStyle style, MessageBoxButtonEventArgs callback)
    {
        GameObject MessageCanvas = (GameObject)Instantiate(Resources.Load("MessageBoxCanvas"));
        MessageCanvas.name = "MessageBoxCanvas";
        Boxes.Add(MessageCanvas);
        UguiMessageBox box = MessageCanvas.GetComponent<UguiMessageBox>();
        box.Title.text = title;
        box.Message.text = message;
        box.CallBack = callback;
        box.CanelBtn.gameObject.SetActive(style == UguiMessageButtonStyle.OkAndCanel);
        if (buttonTexts != null)
        {
            box.OkBtn.transform.Find("Text").GetComponent<Text>().text = buttonTexts[0];
            box.CanelBtn.transform.Find("Text").GetComponent<Text>().text = buttonTexts[1];
        }
        box.OkBtn.onClick.AddListener(() => box.Click(UguiMessageButton.Ok));
        box.CanelBtn.onClick.AddListener(() => box.Click(UguiMessageButton.Canel));
    }

    private void Click(UguiMessageButton button)
    {
        Boxes.Remove(gameObject);
        Destroy(gameObject);
        if (CallBack != null)
        {
            CallBack(button);
        }
    }
}
