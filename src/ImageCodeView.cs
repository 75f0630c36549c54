/*
 * Drives an image captcha dialog that comes before an SMS code request. Each Show overload
 * instantiates the dialog in one of two modes: by country code and phone number, or by user name.
 * A non-empty UserName selects user-name mode everywhere afterwards. The dialog downloads a
 * captcha image and Sumbit posts the typed answer; on success the callback receives the second
 * field of the reply and the dialog closes.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Events;

public class ImageCodeView : MonoBehaviour
{
	private UnityAction<string> CallBack;
	public RawImage CodeImage;
	public InputField CodeInputField;
	public GameObject Loading;
	/// <summary>
	/// An empty string marks the mode not in use; Reset and Sumbit branch on UserName alone.
	/// </summary>
	private string PhoneNumber = string.Empty;
	private string CountryCode = string.Empty;
	private string UserName = string.Empty;
	/// <summary>
	/// 手机验证图片
	/// </summary>
	/// <param name="countryCode">国家码</param>
	/// <param name="phoneNumber">手机号码</param>
	/// <param name="_callback">回调</param>
	public static void Show (string countryCode, string phoneNumber, UnityAction<string> _callback)
	{
		GameObject go = Instantiate (Resources.Load ("ImageCodeCanvas")) as GameObject;
        go.name = "ImageCodeCanvas";
		go.GetComponent<ImageCodeView> ().CallBack = _callback;
		go.GetComponent<ImageCodeView> ().CountryCode = countryCode;
		go.GetComponent<ImageCodeView> ().PhoneNumber = phoneNumber;
		go.GetComponent<ImageCodeView> ().GetPhoneImage ();
	}
	/// <summary>
	/// 用户验证图片
	/// </summary>
	/// <param name="userName">用户名</param>
	/// <param name="_callback">回调</param>
	public static void Show (string userName, UnityAction<string> _callback)
	{
		GameObject go = Instantiate (Resources.Load ("ImageCodeCanvas")) as GameObject;
        go.name = "ImageCodeCanvas";
		go.GetComponent<ImageCodeView> ().CallBack = _callback;
		go.GetComponent<ImageCodeView> ().UserName = userName;
		go.GetComponent<ImageCodeView> ().GetUserImage ();
	}
	/// <summary>
	/// 手机验证
	/// </summary>
	private void GetPhoneImage ()
	{
		StartCoroutine (IGetPhoneImage ());
	}
	/// <summary>
	/// 用户名验证
	/// </summary>
	private void GetUserImage ()
	{
		StartCoroutine (IGetUserImage ());
	}
    /// <summary>
    /// 下载验证图片
    /// </summary>
    /// <returns></returns>
	IEnumerator IGetPhoneImage ()
	{
		// Clears and hides the old image and shows the loading indicator until a new image is set.
		CodeImage.texture = null;
		CodeImage.gameObject.SetActive (false);
		Loading.SetActive (true);
		WWWForm message = new WWWForm ();
		message.AddField ("a", "verify");
		message.AddField ("coutrycode", CountryCode);
		message.AddField ("tel", PhoneNumber);
		WWW NetworkObject = new WWW (GlobalClass.NetworkApi, message);
		yield return NetworkObject;
		if (string.IsNullOrEmpty (NetworkObject.error)) {
			CodeImage.texture = NetworkObject.textureNonReadable;
			CodeImage.gameObject.SetActive (true);
			Loading.SetActive (false);
		} else {
			UguiMessageBox.Show ("提示", "网络连接错误，请点击\"换一换\"重新获取");
		}
	}
    /// <summary>
    /// 下载验证图片
    /// </summary>
    /// <returns></returns>
	IEnumerator IGetUserImage ()
	{
		CodeImage.texture = null;
		CodeImage.gameObject.SetActive (false);
		Loading.SetActive (true);
		WWWForm message = new WWWForm ();
		message.AddField ("a", "verify");
		message.AddField ("name", UserName);
		Debug.Log (UserName);
		WWW NetworkObject = new WWW (GlobalClass.NetworkApi, message);
		yield return NetworkObject;
		if (string.IsNullOrEmpty (NetworkObject.error)) {
			// A PNG content type means the reply is the captcha image; any other body is text of
			// the form code*message. Example: "-1*text" splits into "-1" and the text, which is
			// shown while the image area is hidden; other codes show a generic load failure.
			if (NetworkObject.responseHeaders ["CONTENT-TYPE"] == "image/png") {
				CodeImage.texture = NetworkObject.textureNonReadable;
				CodeImage.gameObject.SetActive (true);
				Loading.SetActive (false);
			} else {
				string[] _result = NetworkObject.text.Split (new char[]{ '*' });
				if (_result [0] == "-1") {
					UguiMessageBox.Show ("提示", _result [1]);
					CodeImage.gameObject.SetActive (false);
					Loading.SetActive (false);
				} else {
					UguiMessageBox.Show ("提示", "加载失败，请重试");
				}
			}
		} else {
			UguiMessageBox.Show ("提示", "网络连接错误，请点击\"换一换\"重新获取");
		}
	}
	/// <summary>
	/// 重新获取验证码
	/// </summary>
	public void Reset ()
	{
		// Refetches in the same mode the dialog was opened with.
		if (UserName != string.Empty) {
			StartCoroutine (IGetUserImage ());
		} else {
			StartCoroutine (IGetPhoneImage ());
		}
	}
	/// <summary>
	/// 提交验证
	/// </summary>
	public void Sumbit ()
	{
		if (CodeInputField.text != string.Empty) {
			WWWForm message = new WWWForm ();
			message.AddField ("a", "sendsms");
			if (UserName != string.Empty) {
				message.AddField ("name", UserName);
			} else {
				message.AddField ("coutrycode", CountryCode);
				message.AddField ("tel", PhoneNumber);
			}
			message.AddField ("verify", CodeInputField.text);
			WWW NetWorkObject = new WWW (GlobalClass.NetworkApi, message);    
			// The waiting box is given the request and calls back with it when it finishes; the
			// callback closes the box first.
			UguiWaitingBox.Show ("获取验证码...", NetWorkObject, (WWW WWWResult) => {
				UguiWaitingBox.Close ();
				if (string.IsNullOrEmpty (WWWResult.error)) {
					string[] _result = WWWResult.text.Split (new char[]{ '*' });
					// Replies are code*value: "-1" shows the server's message and, once OK is
					// pressed, fetches a fresh captcha; "1" hands the value to the callback and
					// closes the dialog; other codes leave the dialog open with no message.
					switch (_result [0]) {
					case "-1":
						UguiMessageBox.Show ("提示", _result [1], UguiMessageButtonStyle.Ok, (UguiMessageButton Ubtn) => {
							if (UserName != string.Empty) {
								StartCoroutine (IGetUserImage ());
							} else {
								StartCoroutine (IGetPhoneImage ());
							}
						});
						break;
					case "1":
						//返回验证结果
						CallBack (_result [1]);
						Close ();
						break;
					}
				} else {
					UguiMessageBox.Show ("提示", "网络错误，请重试");
				}
			});
		} else {
			UguiMessageBox.Show ("提示", "请输入图形内容");
		}
	}
	/// <summary>
	/// 清除
	/// </summary>
	public void Clear ()
	{
		// Clears only the typed answer and keeps the image.
		CodeInputField.text = string.Empty;
	}

	public void Close ()
	{
		// Destroys the whole dialog without calling the callback.
		Destroy (gameObject);
	}
}
