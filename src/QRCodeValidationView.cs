/*
 * Shows a QR code for a scan link and polls that link until the server returns a non-empty reply,
 * which goes to the callback. The link is kept in the static AddressUrl, so reopening the same
 * link checks it at once instead of after the usual five-second wait. Add_Address draws the code
 * and starts ValidationAddress, which posts the user name and calls itself again while the reply
 * is empty. Reset sends the same request with an extra type field. A second Show overload only
 * displays a code and starts no polling.
 */
using UnityEngine;
using System.Collections;
using ZXing;
using ZXing.QrCode;
using System.Diagnostics;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// 二维码识别面板，本控件用到的二维码为扫描连接，非序列号绑定控件，主要用于创建扫描连接或者重置连接
/// </summary>
public class QRCodeValidationView : MonoBehaviour
{
    UnityAction<string> CallBack;

    /// <summary>
    /// Set only when a waiting poll gets a non-empty reply. Close passes it on only when it is not
    /// empty.
    /// </summary>
    string AddResult;

    public RawImage QRImage;
    public GameObject ResetBtn;

    public static string AddressUrl;
    /// <summary>
    /// 打开二维码验证页面
    /// </summary>
    /// <param name="Url">要创建的连接</param>
    /// <param name="_callback">返回方法</param>
    public static void Show(string Url,UnityAction<string> _callback)
    {
        GameObject s = Instantiate(Resources.Load("QRCodeAddressCanvas")) as GameObject;
        s.name = "QRCodeAddressCanvas";
        s.GetComponent<QRCodeValidationView>().CallBack = _callback;
        //如果打开的连接是之前留下的，就判断是否已经扫描成功，如果本地完成，才打开之前的连接
        if (AddressUrl == Url)
        {
            // A repeat check runs without the wait. A non-empty reply in that mode only shows the
            // reset button: the callback is not called and the view stays open.
            s.GetComponent<QRCodeValidationView>().Add_Address(true);
        }
        else
        {
            AddressUrl = Url;
            s.GetComponent<QRCodeValidationView>().Add_Address(false);
        }
    }
    /// <summary>
    /// 打开二维码验证界面
    /// </summary>
    /// <param name="Url">创建的链接网址</param>
    public static void Show(string Url)
    {
        // Uses a different prefab and sets no callback, so this view only displays the code and
        // nothing here starts a poll.
        GameObject s = Instantiate(Resources.Load("QRCodeValidationCanvas")) as GameObject;
        s.name = "QRCodeValidationCanvas";
        s.GetComponent<QRCodeValidationView>().QRImage.texture = QRTool.CreatQRTextureForString(Url, false);
    }

    /// <summary>
    /// 生成图片二维码
    /// </summary>
    /// <param name="IsRepeat">重复验证</param>
    public void Add_Address(bool IsRepeat = false)
    {
        // Cleared first so that Close cannot report a reply from an earlier check.
        AddResult = string.Empty;
        ResetBtn.SetActive(false);
        QRImage.texture = QRTool.CreatQRTextureForString(AddressUrl, 0);
        if (IsRepeat)
        {
            StartCoroutine(ValidationAddress(false));
        }
        else
        {
            StartCoroutine(ValidationAddress());
        }
    }
    /// <summary>
    /// 验证连接
    /// </summary>
    /// <param name="Waiting">执行方法是否等待</param>
    /// <param name="Reset">是否重置账户</param>
    /// <returns></returns>
    IEnumerator ValidationAddress(bool Waiting = true, bool Reset = false)
    {
        if (Waiting)
        {
            yield return new WaitForSeconds(5f);
        }
        WWWForm message = new WWWForm();
        if (Reset)
        {
            message.AddField("type", "pdb");
        }
        message.AddField("username", UserDataHelper.User_Name);
        WWW NetworkObject = new WWW(AddressUrl, message);
        yield return NetworkObject;
        if (string.IsNullOrEmpty(NetworkObject.error))
        {
            UnityEngine.Debug.Log(NetworkObject.text);
            // An empty reply means keep polling. The repeat uses the defaults, so it waits five
            // seconds and sends no type field, even after a Reset.
            if (NetworkObject.text == string.Empty)
            {
                if (Reset)
                {
                    ResetBtn.SetActive(false);
                }
                yield return StartCoroutine(ValidationAddress());
            }
            else
            {
                // Only a waiting call reports its reply and closes the view. The immediate calls
                // from a repeat Show, from Reset or from a retry just reveal the reset button.
                if (Waiting)
                {
                    AddResult = NetworkObject.text;
                    if (CallBack != null)
                    {
                        CallBack.Invoke(AddResult);
                    }
                    Destroy(gameObject);
                }
                ResetBtn.SetActive(true);
            }
        }
        else
        {
            UguiMessageBox.Show("提示", "服务器失联了，是否重试？", UguiMessageButtonStyle.OkAndCanel, delegate (UguiMessageButton Ubtn)
            {
                if (Ubtn == UguiMessageButton.Ok)
                {
                    // A retry runs without the wait, so a non-empty reply after a retry only
                    // reveals the reset button and does not call back.
                    StartCoroutine(ValidationAddress(false));
                }
            });
        }
    }
    /// <summary>
    /// 重置账户对应的扫描验证连接
    /// </summary>
    public void Reset()
    {
        // Checks at once with the type field added. An empty reply hides the reset button and
        // resumes the five-second polling.
        StartCoroutine(ValidationAddress(false, true));
    }
    /// <summary>
    /// 关闭页面
    /// </summary>
    public void Close()
    {
        if (AddResult != string.Empty && CallBack != null)
        {
            CallBack.Invoke(AddResult);
        }
        Destroy(gameObject);
    }
}
