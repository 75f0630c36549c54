/*
 * Shows the objects in HideGameObjects once this machine is bound to a device id. The id is the
 * MD5 of the first Ethernet MAC address, or GlobalClass.GetDeviceId when no such adapter is found.
 * Initialize posts the id to GlobalClass.NetworkApi. Depending on the reply, it either writes the
 * DES-encrypted id to a Binding file under persistentDataPath or opens the QR binding view through
 * SumbitBinding. When the request fails, IsBinding decrypts that file and compares it with the id
 * instead. KeyFind checks a hardware lock against an XML config decrypted from a resource, and
 * DESCodePHP and UnDESCodePHP are the paired hex DES helpers used throughout.
 */
using UnityEngine;
using Mono.Data.Sqlite;
using System;
using System.Security.Cryptography;
using System.Text;
using System.IO;
using System.Net.NetworkInformation;
using System.Xml;

public class BindingHardware:MonoBehaviour
{
	public string Key;
	public string VikeyConfigFileKey;
	public GameObject[] HideGameObjects;
	string FilePath = string.Empty;
	/// <summary>
	/// Set from the server reply in Initialize and read by SumbitBinding's callback; when true, a
	/// declined or failed binding still shows the objects instead of quitting.
	/// </summary>
	bool AbleSkip;//是否可跳过绑定，用于体验场景

	/// <summary>
	/// Recomputed on every read, so each use calls GetMacAddress again; an empty MAC switches to
	/// the platform device id.
	/// </summary>
	string DevId {
		get {
			string mac = GetMacAddress ();
			string devId = GlobalClass.MD5Encrypt (mac);
			if (mac == string.Empty) {
				devId = GlobalClass.GetDeviceId ();
			}
			return devId;
		}
	}
	void Awake ()
	{
		// FilePath must be set here before Initialize, Binding or IsBinding touch the file.
		FilePath = Application.persistentDataPath + "/Binding";
		Debug.Log (DevId);
	}
	void Start ()
	{
		ShowGameObjects ();
	}

	void KeyFind(){
		// The config is decrypted before the lock is queried, so the resource must hold hex DES
		// text readable with VikeyConfigFileKey even when no lock is present.
		string cfg = UnDESCodePHP (Resources.Load<TextAsset> ("TextAssets/Vikey").text, VikeyConfigFileKey);
		//获取加密锁验证码
		string vikey = Vikey.FindVikeys ();
		if (!string.IsNullOrEmpty (vikey)) {
			XmlDocument xml = new XmlDocument ();
			xml.LoadXml (cfg);
			XmlNode xn = xml.SelectSingleNode ("note");
			// The note element must carry userpassword, content and appid attributes, which are
			// passed on to ValidationVikey.
			string userpassword = xn.Attributes ["userpassword"].Value;
			string content = xn.Attributes ["content"].Value;
			string appid = xn.Attributes ["appid"].Value;
			string res = string.Empty;
			if (Vikey.ValidationVikey (vikey, userpassword, content, appid, ref res)) {
				MonitorVikeyer.Show (vikey);
				ShowGameObjects ();
			} else {
				UguiMessageBox.Show ("提示", "错误：001\n（软件会关闭）",UguiMessageButtonStyle.Ok,(ubtn)=>{
					Application.Quit ();
				});
			}
		} else {
			// With no hardware lock found, the device-id route is taken instead.
			Initialize ();
		}
	}

	/// <summary>
	/// 第一次验证服务器端是否有该记录
	/// </summary>
	void Initialize(){
		WWWForm form = new WWWForm ();
		form.AddField ("a", "uPcYaoCodeT");
		form.AddField ("uuid", DevId);
		Debug.Log("uuid:"+DevId);
		WWW www = new WWW (GlobalClass.NetworkApi, form);

		UguiWaitingBox.Show ("设备认证中...", www, delegate(WWW WWWResult) {
			Debug.Log(WWWResult.text);
			UguiWaitingBox.Close ();
			if (string.IsNullOrEmpty (WWWResult.error)) {
				Debug.Log (WWWResult.text);
				//返回结果有多种：
				//1.该设备码存在且绑定信息无误：-2*1
				//2.该设备码不存在：-2*0
				//3.该设备存在且未绑定：1
				string[] t = WWWResult.text.Split (new char[]{ '*' });
				// The reply is split on '*': "-2*1" gives t[0] "-2" and t[1] "1", which sets
				// AbleSkip false; a first part other than "-2" or "1" falls through with no
				// action.
				switch (t [0]) {
				case "-2":
					if (t [1] == "0") {
						//存在为绑定
						AbleSkip = true;
						SumbitBinding ();
					} else {
						AbleSkip = false;
						SumbitBinding ();
					}
					break;
				case "1":
					// A reply of 1 records the binding locally so IsBinding can pass later when
					// the server cannot be reached.
					File.WriteAllText (FilePath, DESCodePHP (DevId, Key));
					ShowGameObjects ();
					break;
				}
			} else {
				// Offline case: the locally written file decides between showing the objects and
				// asking for binding.
				if (!IsBinding ()) {
					SumbitBinding ();
				} else {
					ShowGameObjects ();
				}
			}
		});
	}

	/// <summary>
	/// 提交绑定信息
	/// </summary>
	void SumbitBinding(){
		// The view's result uses the same star-separated form; for "-1", t[1] holds the message
		// shown before quitting or continuing.
		QRBindingHardwareView.Show (AbleSkip, delegate(string Result) {
			Debug.Log (Result);
			string[] t = Result.Split (new char []{ '*' });
			switch (t [0]) {
			case "-1":
				UguiMessageBox.Show ("提示", t [1],UguiMessageButtonStyle.Ok, ubtn=>{
					if (!AbleSkip) {
						Application.Quit ();
					} else {
						ShowGameObjects ();
					}
				});
				break;
			case "-2":
				if (!AbleSkip) {
					//关闭程序
					Debug.Log ("close");
					Application.Quit ();
				} else {
					//继续程序
					ShowGameObjects ();
				}
				break;
			case "1":
				ShowGameObjects ();
				// The encrypted id is written only after a successful binding, matching what
				// Initialize writes on reply 1.
				Binding ();
				break;
			}
		});
	}

	void Binding(){
		File.WriteAllText (FilePath, DESCodePHP (DevId, Key));
	}

	void ShowGameObjects ()
	{
		for (int i = 0; i < HideGameObjects.Length; i++) {
			HideGameObjects [i].SetActive (true);
		}
	}

	bool IsBinding(){
		if (File.Exists (FilePath)) {
			// The file holds hex DES text written by DESCodePHP with the same Key, so decrypting
			// it round-trips to the stored id for comparison with DevId.
			string BindingInfo = UnDESCodePHP (File.ReadAllText (FilePath), Key);
			if (BindingInfo == DevId) {
				return true;
			}
		}
		return false;
	}
	//获取设备的mac
	public static string GetMacAddress ()
	{
		string firstMacAddress = string.Empty;

		NetworkInterface[] nics = NetworkInterface.GetAllNetworkInterfaces ();

		foreach (NetworkInterface nic in nics) {
			// Matches on the enum name containing "Ethernet", so types such as Ethernet3Megabit
			// also count; the first match in the order GetAllNetworkInterfaces returns wins.
			if (nic.NetworkInterfaceType.ToString().Contains("Ethernet"))
			{
				firstMacAddress = nic.GetPhysicalAddress().ToString();
				break;
			}
		}
		return firstMacAddress;
	}

	//DES字符串加密
	public static string DESCodePHP (string pToEncrypt, string sKey = "changeme")
	{
		//把字符串放到byte数组中  
		//DESCryptoServiceProvider DES加密服务提供者
		DESCryptoServiceProvider des = new DESCryptoServiceProvider ();
		byte[] inputByteArray = Encoding.GetEncoding ("UTF-8").GetBytes (pToEncrypt); 

		//建立加密对象的密钥和偏移量    
		//使用ASCIIEncoding.ASCII方法的GetBytes方法   
		//使得输入密码必须输入英文文本   
		//DES.Key与DES.IV保持一致偏移量
		des.Key = ASCIIEncoding.ASCII.GetBytes (sKey);  
		// Key and IV both come from sKey, so sKey must be 8 ASCII characters (64 bits) or the
		// setters throw.
		des.IV = ASCIIEncoding.ASCII.GetBytes (sKey);  
		MemoryStream ms = new MemoryStream ();  
		//把内存流对象包装成加密流对象   CreateEncryptor创建加密器
		CryptoStream cs = new CryptoStream (ms, des.CreateEncryptor (), CryptoStreamMode.Write);  
		cs.Write (inputByteArray, 0, inputByteArray.Length);  
		//写下一个块
		cs.FlushFinalBlock ();  
		//声明StringBuilder对象   
		StringBuilder ret = new StringBuilder ();  
		//存储加密后的数值    
		foreach (byte b in ms.ToArray()) {  
			//以十六进制的格式写入    
			ret.AppendFormat ("{0:X2}", b);  
		}
		ret.ToString ();  
		// Each cipher byte became two uppercase hex digits; with the default PKCS7 padding, a
		// 5-byte input fills one 8-byte block and gives 16 characters.
		return ret.ToString ();  
	} 
	//解密(也属于对称加密)   
	public static string UnDESCodePHP (string pToDecrypt, string sKey)  
	{            
		//实例化加密服务提供者对象   
		DESCryptoServiceProvider des = new DESCryptoServiceProvider (); 
		//把字符串放到数组中  
		byte[] inputByteArray = new byte[pToDecrypt.Length / 2];
		// Reverses the hex form pair by pair, e.g. "0A" parses to byte 10; an odd trailing
		// character is dropped by the integer division.
		for (int x = 0; x < pToDecrypt.Length / 2; x++)            
		{                
			int i = (Convert.ToInt32 (pToDecrypt.Substring (x * 2, 2), 16));                
			inputByteArray [x] = (byte)i;            
		}           
		//DES.Key与DES.IV保持一致偏移量
		des.Key = ASCIIEncoding.ASCII.GetBytes (sKey);  
		des.IV = ASCIIEncoding.ASCII.GetBytes (sKey);  
		MemoryStream ms = new MemoryStream ();  
		//把内存流对象包装成加密流对象           
		CryptoStream cs = new CryptoStream (ms, des.CreateDecryptor (), CryptoStreamMode.Write);  
		cs.Write (inputByteArray, 0, inputByteArray.Length); 
		//写下一个块
		cs.FlushFinalBlock ();  
		//把内存流对象转换成字符串           
		return Encoding.Default.GetString (ms.ToArray ());  
	}
}
