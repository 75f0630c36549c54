/*
 * Checks that both the title and content fields are filled, then posts them with the user's name
 * to the network API and reports the reply in a message box.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class FeedBack : MonoBehaviour {

    public InputField TitleInputField;

    public InputField ContentInputField;

	public void Sumbit_Click()
    {
        // The title is checked first, so when both fields are empty only the missing-title prompt
        // appears.
        if (TitleInputField.text != string.Empty)
        {
            if (ContentInputField.text != string.Empty)
            {
                StartCoroutine(SumbitFeedBack(UserDataHelper.User_Name, TitleInputField.text, ContentInputField.text));
            }
            else
            {
                UguiMessageBox.Show("提示", "请输入内容", UguiMessageButtonStyle.Ok);
            }
        }
        else
        {
            UguiMessageBox.Show("提示", "请输入主题", UguiMessageButtonStyle.Ok);
        }    
    }

    /// <summary>
    /// 提交反馈信息
    /// </summary>
    private IEnumerator SumbitFeedBack(string userName, string Title, string Content)
    {
        UguiWaitingBox.Show("信息提交中...");
        WWWForm message = new WWWForm();
        message.AddField("a", "feedback");
        message.AddField("title", Title);
        message.AddField("content", Content);
        message.AddField("name", userName);

        // Writes the submitted title, content and user name to the Unity console.
        Debug.Log(Title + ":" + Content + ":" + userName);

        WWW NetWorkObject = new WWW(GlobalClass.NetworkApi, message);
        yield return NetWorkObject;
        UguiWaitingBox.Close();

        if (string.IsNullOrEmpty(NetWorkObject.error))
        {
            Debug.Log(NetWorkObject.text);
            // Reply 1 shows success and clears both fields when the message box button is pressed.
            // Reply -1 asks the user to retry, and any other text shows nothing.
            switch (NetWorkObject.text)
            {
                case "1":
                    UguiMessageBox.Show("提示", "信息提交成功", UguiMessageButtonStyle.Ok, (UguiMessageButton Ubtn) => { TitleInputField.text = ContentInputField.text = string.Empty; });
                    break;
                case "-1":
                    UguiMessageBox.Show("提示", "信息提交失败，请重试");
                    break;
            }
        }
        else
        {
            UguiMessageBox.Show("提示", "网络连接错误，请重试");
        }
    }

    /// <summary>
    /// 重置
    /// </summary>
    public void Reset_Click()
    {
        // Clears both fields in one chained assignment.
        TitleInputField.text = ContentInputField.text = string.Empty;
    }
}
