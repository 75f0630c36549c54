/*
 * Resolves the app's server addresses at startup, stores them in GlobalClass and then loads the
 * Login scene. Awake first tries an encoded cache file under persistent data, decoded with the
 * first eight upper-cased characters of GlobalClass.MD5Encrypt(UserDataHelper.AppBrand) as key. If
 * the file is missing or any step throws, it shows the waiting UI, decodes the bundled
 * TextAssets/Url list with Key and asks each listed host in turn through RequestDomain. Update
 * animates the waiting text meanwhile.
 */
using System.Collections;
using System.IO;
using Napi;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


/// <summary>
/// 用于获取服务器地址
/// </summary>
public class Server : MonoBehaviour
{
	public GameObject UI;
	public Text MessageText;
	private float elapsed;
    [SerializeField,Header("是否支持触摸")]
    public bool EnableTouch = false;//是否支持触摸

     public string Key;
	public string PostKey;
    /// <summary>
    /// Candidate hosts, tried in order from index 0; filled only on the paths that fall back to the
    /// network lookup.
    /// </summary>
    private string [] URLS;

    private string FilePath;
    private string Message = "获取服务器地址";
    
    

    private void Awake()
    {
        GlobalClass.IsTouch = false;
        FilePath = GlobalClass.persistentDataPath + "/Server";

        if (!File.Exists(FilePath))
        {
            UI.SetActive(true);
            string urls = GlobalClass.DESCodePHP(Resources.Load<TextAsset>("TextAssets/Url").text,Key);
            URLS = urls.Split(new char[] { '*' });

            GetURL();
            
        }
        else {

            // Any exception here falls through to the network lookup, whether it comes from
            // reading, decoding, or a decoded text with fewer than three '*'-separated parts.
            try
            {
                string urlsTmp = System.IO.File.ReadAllText(FilePath);
                string urls = GlobalClass.DESCodePHP(urlsTmp,GlobalClass.MD5Encrypt(UserDataHelper.AppBrand).Substring(0, 8).ToUpper());
                string[] urlParts = urls.Split(new char[] { '*' });

                GlobalClass.NetworkUrl = urlParts[0];
                GlobalClass.AppUpdateUrl = urlParts[1];
                GlobalClass.DownURLReplace = urlParts[2];
                SceneManager.LoadScene("Login");
            }
            catch
            {
                UI.SetActive(true);
                string urls = GlobalClass.DESCodePHP(Resources.Load<TextAsset>("TextAssets/Url").text,Key);
                URLS = urls.Split(new char[] { '*' });
                GetURL();
            }
        }
	}

	/// <summary>
	/// 获取网站域名
	/// </summary>
	private void GetURL()
	{

        StartCoroutine(RequestDomain(0));

	}

    /// <summary>
    /// Asks URLS[i]. A "-1" status, any other status or a network error on a host that is not the
    /// last starts a new coroutine with i + 1. Hosts are therefore tried one after another, and
    /// only the last host's failure is reported to the user.
    /// </summary>
    IEnumerator RequestDomain(int i)
    {
        Debug.Log(i);
        WWWForm message = new WWWForm();
       // AppName carries the brand and the current timestamp joined by a fixed separator, encoded
       // with PostKey through GlobalClass.DESEnCodePHP.
       message.AddField("AppName",GlobalClass.DESEnCodePHP(UserDataHelper.AppBrand + "*PDB*" + GetTimeStamp(),PostKey));

        WWW NetWorkObject = new WWW(URLS[i] + "/appDomain/index.php?m=index&a=index", message);
        yield return NetWorkObject;

        if (string.IsNullOrEmpty(NetWorkObject.error))
        {
            string[] result = NetWorkObject.text.Split(new char[] { '*' });
            // The reply is read as "status*payload". A reply without '*' gets an empty payload, so
            // the trims and the switch still run.
            if (result.Length < 2)
            {
                result = new string[] { result[0], string.Empty };
            }
            result[0] = result[0].Trim();
            result[1] = result[1].Trim();
            switch (result[0])
            {
                case "1":
                    //获取到请求的域名
                    string[] urls = GlobalClass.DESCodePHP(result[1],GlobalClass.MD5Encrypt(UserDataHelper.AppBrand).Substring(0, 8).ToUpper()).Split(new char[] { '*' });
                    GlobalClass.NetworkUrl = urls[0];
                    GlobalClass.AppUpdateUrl = urls[1];
                    GlobalClass.DownURLReplace = urls[2];

                    // Caches the payload still encoded, which Awake decodes on the next launch
                    // with the same brand-derived key.
                    File.WriteAllText(FilePath, result[1]);
                    SceneManager.LoadScene("Login");

                    yield break;
                case "-1":

                    if (i == URLS.Length - 1)
                    {
                        // The server's own message is shown, and the app is not quit on this path.
                        UguiMessageBox.Show("提示",result[1]);
                        yield break;
                    }

                    break;

                default:
                    //退出程序
                    if (i == URLS.Length - 1)
                    {
                        UguiMessageBox.Show("提示", "服务器地址获取失败,软件将退出", UguiMessageButtonStyle.Ok, (ubtn) => { Application.Quit(); });
                        yield break;
                    }

                    break;
            }
        }
        else
        {

            if (i == URLS.Length - 1)
            {
                UguiMessageBox.Show("提示", "服务器地址获取失败,软件将退出", UguiMessageButtonStyle.Ok, (ubtn) => { Application.Quit(); });
                yield break;
            }

        }


        i++;

        StartCoroutine(RequestDomain(i));

    }

    /// <summary>
    /// 获取时间戳
    /// </summary>
    /// <returns>返回时间戳</returns>
    public string GetTimeStamp()
    {
        // Whole seconds from 1970-01-01 to the local clock time in DateTime.Now, rounded to an
        // integer by Convert.ToInt64.
        return System.Convert.ToInt64((System.DateTime.Now - new System.DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds).ToString();
    }


    /// <summary>
    /// Repeats every 2 seconds, appending 0, 1, 2 and 3 dots in 0.5-second steps. Once elapsed
    /// reaches 2 it resets to 0, and that frame keeps the previous text.
    /// </summary>
    void Update()
	{
		elapsed += Time.deltaTime;
		if (elapsed > 0 && elapsed < 0.5f)
		{
			MessageText.text = Message;
		}
		else if (elapsed >= 0.5f && elapsed < 1f)
		{
			MessageText.text = Message + ".";
		}
		else if (elapsed >= 1f && elapsed < 1.5f)
		{
			MessageText.text = Message + "..";
		}
		else if (elapsed >= 1.5f && elapsed < 2f)
		{
			MessageText.text =  Message + "...";
		}
		else {
			if (elapsed >= 2f) elapsed = 0;
		}
	}
}
