/*
 * Runs a slide-in feedback form. Show instantiates the prefab, the first instance becomes the
 * static Init and slides its window in, and Close slides the window away and destroys Init's
 * object. Submitting checks that both fields are non-empty, then posts the title, content and user
 * name and reports the server's reply in message boxes.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;

public class FeedbackController : MonoBehaviour
{
    public RectTransform Windows;

    public static FeedbackController Init;

    public InputField TitleInputField;

    public InputField ContentInputField;

    void Start ()
    {
        // Only the instance that claims Init animates in; another one created while Init is set
        // stays where the prefab places it.
        if (Init == null)
        {
            Init = this;
            StartCoroutine(IStart());
        }
    }
    #region 初始化
    public static void Show ()
    {
        Instantiate(Resources.Load("FeedbackCanvas"));
    }

    /// <summary>
    /// 初始化
    /// </summary>
    /// <returns></returns>
    IEnumerator IStart ()
    {
        // Waits one frame before tweening the window to anchored y 0.
        yield return null;
        Windows.DOAnchorPosY(0, 0.3f);
    }
    #endregion

    public void Close ()
    {
        Windows.DOAnchorPosY(700, 0.3f).OnComplete(() =>
        {
            Destroy(Init.gameObject);
        });
    }
    /// <summary>
    /// 提交意见
    /// </summary>
    public void Sumbit_Click ()
    {
        // The title is checked before the content, so with both empty only the title prompt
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

    IEnumerator SumbitFeedBack (string UserID, string Title, string Content)
    {
        UguiWaitingBox.Show("信息提交中...");
        WWWForm message = new WWWForm();
        message.AddField("a", "feedback");
        message.AddField("title", Title);
        message.AddField("content", Content);
        message.AddField("name", UserID);
        Debug.Log(Title + ":" + Content + ":" + UserID);
        WWW NetWorkObject = new WWW(GlobalClass.NetworkApi, message);
        yield return NetWorkObject;
        UguiWaitingBox.Close();
        if (string.IsNullOrEmpty(NetWorkObject.error))
        {
            Debug.Log(NetWorkObject.text);
            // The reply body is a status code: "1" shows success and clears both fields when OK is
            // pressed, "-1" asks for a retry, and any other body shows nothing.
            switch (NetWorkObject.text)
            {
                case "1":
                    UguiMessageBox.Show("提示", "信息提交成功", UguiMessageButtonStyle.Ok, (UguiMessageButton Ubtn) =>
                    {
                        TitleInputField.text = ContentInputField.text = string.Empty;
                    });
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
        NetWorkObject.Dispose();
    }

    public void Reset_Click ()
    {
        TitleInputField.text = ContentInputField.text = string.Empty;
    }
}
