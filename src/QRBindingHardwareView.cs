/*
 * Shows a QR code that binds this device to the brand account, then polls the server until the
 * binding is answered. Awake builds the link from the device id and the encoded brand, draws it
 * and starts the poll. Each round waits five seconds, posts the device id, and repeats while the
 * reply's first field is "-2". Any other reply goes to the callback and the view destroys itself;
 * Close hands over the last reply early.
 */
using UnityEngine;
using System.Collections;
using ZXing;
using ZXing.QrCode;
using UnityEngine.UI;
using UnityEngine.Events;


public class QRBindingHardwareView : MonoBehaviour
{
    UnityAction<string> CallBack;

    public RawImage QRImage;
    public GameObject CloseBtn;

    public static string QRText;
    /// <summary>
    /// Starts as "-2", so closing before any server reply passes "-2" to the callback. After a
    /// reply it holds the raw reply text.
    /// </summary>
    string Result = "-2";

    public static void Show(bool closeEnable, UnityAction<string> _callback)
    {
        GameObject s = Instantiate(Resources.Load("QRBindingHardwareCanvas")) as GameObject;
        s.name = "QRBindingHardwareCanvas";
        s.GetComponent<QRBindingHardwareView>().CallBack = _callback;
        s.GetComponent<QRBindingHardwareView>().CloseBtn.SetActive(closeEnable);
    }
    private void Awake()
    {
        QRText = GlobalClass.NetworkUrl + "/app/index.php/yaocode/?uuid=" + DevId + "&brandid=" + GlobalClass.DESEnCodePHP(UserDataHelper.AppBrand, "YOUR_DES_KEY");
        Debug.Log(DevId);
        ValidationBindingHardware();
    }
    string DevId
    {
        get
        {
            Debug.Log("mac:" + BindingHardware.GetMacAddress());
            string macStr = BindingHardware.GetMacAddress();
            string deviceId = GlobalClass.MD5Encrypt(macStr);
            // Falls back to GlobalClass.GetDeviceId only when the MAC address comes back empty.
            // Otherwise the id is the MD5 of the MAC address.
            if (macStr == string.Empty)
            {
                Debug.Log("null");
                deviceId = GlobalClass.GetDeviceId();
            }
            return deviceId;
        }
    }
    /// <summary>
    /// 配置硬件设备
    /// </summary>
    public void ValidationBindingHardware()
    {
        QRImage.texture = QRTool.CreatQRTextureForString(QRText, 0);
        StartCoroutine(ValidationHardware(true));
    }
    /// <summary>
    /// 异步请求配置硬件设备
    /// </summary>
    /// <param name="Waiting">是否等待mac接口返回</param>
    /// <returns></returns>
    IEnumerator ValidationHardware(bool Waiting = true)
    {
        if (Waiting)
        {
            yield return new WaitForSeconds(5f);
        }
        WWWForm message = new WWWForm();
        message.AddField("a", "uPcYaoCodeT");
        message.AddField("uuid", DevId);
        WWW NetworkObject = new WWW(GlobalClass.NetworkApi, message);
        yield return NetworkObject;
        if (string.IsNullOrEmpty(NetworkObject.error))
        {
            Result = NetworkObject.text;
            // Only the part before the first '*' is compared, but the callback still receives the
            // whole reply.
            string[] Results = NetworkObject.text.Split('*');
            if (Results[0] == "-2")
            {
                // Each repeat is a nested coroutine that waits five seconds again. Polling
                // therefore continues every five seconds until a different reply arrives or the
                // network fails.
                yield return StartCoroutine(ValidationHardware(true));
            }
            else
            {
                if (Waiting)
                {
                    if (CallBack != null)
                    {
                        CallBack.Invoke(Result);
                    }
                    Destroy(gameObject);
                }
            }
        }
        else
        {
            // A network error stops the polling. Ok restarts it with the five-second wait, while
            // cancelling leaves the code on screen with nothing polling.
            UguiMessageBox.Show("提示", "服务器失联了，是否重试？", UguiMessageButtonStyle.OkAndCanel, delegate (UguiMessageButton Ubtn)
            {
                if (Ubtn == UguiMessageButton.Ok)
                {
                    StartCoroutine(ValidationHardware(true));
                }
            });
        }
    }
    /// <summary>
    /// 关闭页面
    /// </summary>
    public void Close()
    {
        // The callback receives whatever Result holds at this point, even when no reply has
        // arrived yet.
        if (Result != string.Empty && CallBack != null)
        {
            CallBack.Invoke(Result);
        }
        Destroy(gameObject);
    }
}
