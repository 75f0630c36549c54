/*
 * Static helper hub for the app. It holds shared global state such as scene names, cached XML
 * catalogs and server URLs. It builds per-brand and per-user folder paths under the persistent
 * data path and creates each folder on request. It parses the brand's XML files into in-memory
 * catalogs, and most loaders fill their static field only while it is null, so ClearMemory (which
 * nulls most of them) makes the next call reload. Every path depends on UserDataHelper.Brand and
 * User_Name, so those must be set before any path or loader call, and caches keep whatever brand
 * and user were current at first load. The rest are value parsers, web-view inset math, Unix-time
 * conversion, MD5 hashing, and DES encoding in two formats: Base64 with the fixed DesIV, or
 * uppercase hex with the key reused as IV.
 */
using System;
using System.IO;
using System.Xml;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Data;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Linq;

/// <summary>
/// app 公共方法 
/// </summary>
public class GlobalClass : MonoBehaviour
{
	/// <summary>
	/// 隐藏的场景名称
	/// </summary>
	public static string HideSceneName = string.Empty;
	/// <summary>
	/// 打开场景名称
	/// </summary>
	public static string OpenSceneName = "JXKT110";
	/// <summary>
	/// 卸载的场景名称
	/// </summary>
	public static string UnLoadSceneName = string.Empty;
	/// <summary>
	/// 动画时间
	/// </summary>
	public static float AnimSpeed = 0.3f;
	/// <summary>
	/// 页面响应
	/// </summary>
	public static bool IsTouch = false;
	/// <summary>
	/// 存储场景按钮事件
	/// </summary>
	public static Hashtable SceneClicks = new Hashtable();
	/// <summary>
	/// 选中模式下背景颜色
	/// </summary>
	public static Color SelectModeColor = Color.green;
	/// <summary>
	/// 程序当前平台类型
	/// </summary>
	public static FileDownloaded.AppPlatform App_Type = FileDownloaded.AppPlatform.Ios;
	/// <summary>
	/// A const, so callers get this value built in at compile time; changing it needs every
	/// dependent assembly rebuilt.
	/// </summary>
	public const string PayKey = "PAYKEY01";	//支付订单号加密密钥，与服务器 PAY_KEY 一致
	/// <summary>
	/// 用户权限更新URL
	/// </summary>
	public static string UpdateUrl { get { return "http://app.vendor.example/front/?m=api&a=updatepermissions&username=" + UserDataHelper.User_Name; } }


	#region Keep Xml information
	/// <summary>
	/// 菜单填充数据
	/// </summary>
	public static XmlNodeList ProductMenuNodes = null;
	/// <summary>
	/// 菜单填充数据
	/// </summary>
	public static Dictionary<string, ProductData> ProductDictionary = null;

	/// <summary>
	/// 场景类型列表
	/// </summary>
	public static XmlNodeList SceneTypeNodes = null;
	/// <summary>
	/// 装饰边框列表
	/// </summary>
	public static List<ChamferZFData> ChamferZFList = null;
	/// <summary>
	/// 画像位置信息列表
	/// </summary>
	public static Hashtable HXLayout = null;
	/// <summary>
	/// 书架移动位置信息
	/// </summary>
	public static List<LayoutMoveData> LayoutMoves = null;
	/// <summary>
	/// DES加密向量
	/// </summary>
	private static byte[] DesIV = { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08 };

	#endregion
	/// <summary>
	/// Backing cache for persistentDataPath; null until the first read, then reused by every path
	/// helper below.
	/// </summary>
	static string _persistentDataPath;
	/// <summary>
	/// 应用沙盒路径
	/// </summary>
	public static string persistentDataPath
	{
		get
		{
			// Reads Unity's path only once; an empty result would be re-read on the next access
			// rather than cached.
			if (string.IsNullOrEmpty(_persistentDataPath))
			{
				_persistentDataPath = Application.persistentDataPath;
			}
			return _persistentDataPath;
		}
	}
	/// <summary>
	/// 自定义产品目录编号
	/// </summary>
	public static string UserProductPid
	{
		get
		{
			// Example: user name "abc" gives "uabc". The loaders compare each product's parentid
			// with this value to route user products to the user folder, and it is the tid of the
			// extra menu entry appended in SetProductMenuAndContent.
			return "u" + UserDataHelper.User_Name;
		}
	}

	/// <summary>
	/// Backing cache for AppVersion, filled from Application.version on first read.
	/// </summary>
	static string _appversion;
	/// <summary>
	/// 应用版本号
	/// </summary>
	public static string AppVersion
	{
		get
		{
			if (string.IsNullOrEmpty(_appversion))
			{
				_appversion = Application.version;
			}
			return _appversion;
		}
	}


	/// <summary>
	/// Stays null until some caller assigns AppUpdateUrl; the getter performs no lookup of its own.
	/// </summary>
	static string _appUpdateURL;
	/// <summary>
	/// App更新地址
	/// </summary>
	public static string AppUpdateUrl
	{
		set
		{
			_appUpdateURL = value;
		}
		get
		{
			return _appUpdateURL;
		}
	}

	/// <summary>
	/// 下载地址替换
	/// </summary>
	public static string DownURLReplace;

	/// <summary>
	/// Stays null until assigned. NetworkApi concatenates onto it, and a null here concatenates as
	/// empty, leaving only the relative query path.
	/// </summary>
	static string _networkURL;
	/// <summary>
	/// 下载数据来源
	/// </summary>
	public static string NetworkUrl
	{
		set
		{
			_networkURL = value;
		}
		get
		{
			return _networkURL;
		}
	}
	/// <summary>
	/// API接口地址
	/// </summary>
	public static string NetworkApi
	{
		get
		{
			// Appends the interface query to whatever NetworkUrl holds at the moment of the read,
			// so a later change to NetworkUrl changes this result too.
			return NetworkUrl + "/front/?m=interface";
		}
	}

	/// <summary>
	/// Set the Product Category and list ;If the product category has been loaded, does not loaded
	/// </summary>
	public static void SetProductMenuAndContent()
	{
		// One document object serves both loads below; the second Load replaces its contents.
		XmlDocument doc = new XmlDocument();
		// With no resolver, DTDs and external entities referenced by the XML are not fetched.
		doc.XmlResolver = null;

		try
		{
			// Loaded only once. After reading the brand menu, it appends a synthetic "xml" element
			// whose tid is UserProductPid, so a menu entry exists whose id matches the parentid of
			// user-defined products.
			if (ProductMenuNodes == null)
			{
				doc.Load(GetXml_Path() + "/products_menu.xml");

				// Expects the root element to be named "note". If it is missing, node is null, the
				// AppendChild throws, the catch below logs it, and ProductMenuNodes stays null.
				XmlNode node = doc.SelectSingleNode("note");
				XmlElement newelement = doc.CreateElement("xml");
				newelement.SetAttribute("title", "自定义产品");
				newelement.SetAttribute("parentid", "6");
				newelement.SetAttribute("prodiy", "1");
				newelement.SetAttribute("protype", string.Empty);
				newelement.SetAttribute("tid", UserProductPid);

				node.AppendChild(newelement);

				//产品目录
				ProductMenuNodes = node.ChildNodes;
			}

			// Built only once. Brand products are read first and the user's own products file, if
			// present, is appended after them.
			if (ProductDictionary == null)
			{
				doc.Load(GetXml_Path() + "/products_content.xml");

				if (File.Exists(GetUserProduct_Path() + "/products_content.xml"))
				{
					XmlDocument newdoc = new XmlDocument();
					newdoc.XmlResolver = null;
					newdoc.Load(GetUserProduct_Path() + "/products_content.xml");
					XmlNodeList newnodes = newdoc.SelectSingleNode("note").ChildNodes;
					// ImportNode copies each node into doc without removing it from newdoc, so the
					// indices stay valid. Walking from last to first appends user products in
					// reverse file order: file order A,B,C becomes C,B,A.
					for (int i = newnodes.Count - 1; i >= 0; i--)
					{
						XmlNode node = doc.ImportNode(newnodes[i], true);
						doc.SelectSingleNode("note").AppendChild(node);
					}
				}

				//产品
				XmlNodeList nodes = doc.SelectSingleNode("note").ChildNodes;
				ProductDictionary = new Dictionary<string, ProductData>();

				for (int i = 0; i < nodes.Count; i++)
				{
					XmlNode node = nodes[i];
					// cid, parentid, title, ptitle, file and src must exist on every node; a
					// missing one throws and ends the whole load in the catch. The dictionary,
					// already non-null and partly filled, is then not rebuilt by later calls.
					string cid = node.Attributes["cid"].Value;
					string parentid = node.Attributes["parentid"].Value;
					string title = node.Attributes["title"].Value;
					string ptitle = node.Attributes["ptitle"].Value;
					string path = GetProduct_Path();
					// Only file, src and bigthumb switch to the user folder here; the xiaoguo and
					// peijian paths below always use GetProduct_Path.
					if (parentid == UserProductPid)
					{
						path = GetUserProduct_Path();
					}
					Debug.Log(parentid + path);
					string file = path + "/" + node.Attributes["file"].Value; //产品线稿
					string src = path + "/" + node.Attributes["src"].Value;  //产品缩率图
					string bigthumb = node.Attributes["bigthumb"] != null ? path + "/" + node.Attributes["bigthumb"].Value : string.Empty;//产品大图
					string content = node.Attributes["content"] == null ? string.Empty : node.Attributes["content"].Value;//产品属性
					string size = node.Attributes["size"] == null ? string.Empty : node.Attributes["size"].Value;
					string weight = node.Attributes["weight"] == null ? string.Empty : node.Attributes["weight"].Value;
					// A missing price and a price of exactly "0" both become empty.
					string price = node.Attributes["price"] == null || node.Attributes["price"].Value == "0" ? string.Empty : node.Attributes["price"].Value;


					// Scans xiaoguo1, xiaoguo2, … and stops at the first index that is missing or
					// empty. With xiaoguo1, xiaoguo2 and xiaoguo4 set, only the first two are
					// kept; the loop ends only through the break.
					ArrayList xiaoguo = new ArrayList();
					int count = 1;
					while (count > 0)
					{
						if ((node.Attributes["xiaoguo" + count.ToString()] != null) && (node.Attributes["xiaoguo" + count.ToString()].Value != string.Empty))
						{
							//产品效果图
							xiaoguo.Add(GetProduct_Path() + "/" + node.Attributes["xiaoguo" + count.ToString()].Value);
							count++;
						}
						else
						{
							break;
						}
					}

					count = 1;
					// Same numbered scan for peijianN. The matching pnN (name) and psN (price) are
					// optional and default to empty.
					ArrayList peijian = new ArrayList();
					while (count > 0)
					{
						if ((node.Attributes["peijian" + count.ToString()] != null) && (node.Attributes["peijian" + count.ToString()].Value != string.Empty))
						{
							string pn = node.Attributes["pn" + count.ToString()] != null ?
								node.Attributes["pn" + count.ToString()].Value : string.Empty;
							//配件名称

							string ps = node.Attributes["ps" + count.ToString()] != null ?
								node.Attributes["ps" + count.ToString()].Value : string.Empty;
							//配件价格
							string url = GetProduct_Path() + "/" + node.Attributes["peijian" + count.ToString()].Value;
							//配件路径
							peijian.Add(new PeiJian(url, pn, ps));
							count++;
						}
						else
						{
							break;
						}
					}
					ProductData product = new ProductData(cid, parentid, ptitle, title, src, bigthumb, file,
														   content, size, weight, price, xiaoguo, peijian);
					// The first product with a given cid wins. Brand products come first, so a
					// user product reusing a brand cid is dropped.
					if (!ProductDictionary.ContainsKey(cid))
					{
						ProductDictionary.Add(cid, product);
					}
				}
			}
		}
		catch (Exception ex)
		{

			// Only the message is logged. Whatever was assigned before the failure stays cached.
			Debug.Log(ex.Message);
		}

	}

	/// <summary>
	/// 重设产品内容
	/// </summary>
	public static void ResetProductContent()
	{
		// Rebuilds ProductDictionary unconditionally from the same two files as the content half
		// of SetProductMenuAndContent, leaving ProductMenuNodes as is. It has no try/catch, so a
		// missing file or attribute throws to the caller.
		XmlDocument doc = new XmlDocument();
		doc.XmlResolver = null;

		doc.Load(GetXml_Path() + "/products_content.xml");

		if (File.Exists(GetUserProduct_Path() + "/products_content.xml"))
		{
			XmlDocument newdoc = new XmlDocument();
			newdoc.XmlResolver = null;
			newdoc.Load(GetUserProduct_Path() + "/products_content.xml");
			XmlNodeList newnodes = newdoc.SelectSingleNode("note").ChildNodes;
			for (int i = newnodes.Count - 1; i >= 0; i--)
			{
				XmlNode node = doc.ImportNode(newnodes[i], true);
				doc.SelectSingleNode("note").AppendChild(node);
			}
		}

		//产品
		XmlNodeList nodes = doc.SelectSingleNode("note").ChildNodes;
		// The new dictionary is assigned before it is filled, so an exception partway leaves a
		// partial catalog in the field.
		ProductDictionary = new Dictionary<string, ProductData>();

		for (int i = 0; i < nodes.Count; i++)
		{
			XmlNode node = nodes[i];
			string cid = node.Attributes["cid"].Value;
			string parentid = node.Attributes["parentid"].Value;
			string title = node.Attributes["title"].Value;
			string ptitle = node.Attributes["ptitle"].Value;
			string path = GetProduct_Path();
			if (parentid == UserProductPid)
			{
				path = GetUserProduct_Path();
			}
			string file = path + "/" + node.Attributes["file"].Value; //产品线稿
			string src = path + "/" + node.Attributes["src"].Value;  //产品缩率图
			string bigthumb = node.Attributes["bigthumb"] != null ? path + "/" + node.Attributes["bigthumb"].Value : string.Empty;//产品大图
			string content = node.Attributes["content"] == null ? string.Empty : node.Attributes["content"].Value;//产品属性
			string size = node.Attributes["size"] == null ? string.Empty : node.Attributes["size"].Value;
			string weight = node.Attributes["weight"] == null ? string.Empty : node.Attributes["weight"].Value;
			string price = node.Attributes["price"] == null || node.Attributes["price"].Value == "0" ? string.Empty : node.Attributes["price"].Value;


			ArrayList xiaoguo = new ArrayList();
			int count = 1;
			while (count > 0)
			{
				if ((node.Attributes["xiaoguo" + count.ToString()] != null) && (node.Attributes["xiaoguo" + count.ToString()].Value != string.Empty))
				{
					//产品效果图
					xiaoguo.Add(GetProduct_Path() + "/" + node.Attributes["xiaoguo" + count.ToString()].Value);
					count++;
				}
				else
				{
					break;
				}
			}

			count = 1;
			ArrayList peijian = new ArrayList();
			while (count > 0)
			{
				if ((node.Attributes["peijian" + count.ToString()] != null) && (node.Attributes["peijian" + count.ToString()].Value != string.Empty))
				{
					string pn = node.Attributes["pn" + count.ToString()] != null ?
						node.Attributes["pn" + count.ToString()].Value : string.Empty;
					//配件名称

					string ps = node.Attributes["ps" + count.ToString()] != null ?
						node.Attributes["ps" + count.ToString()].Value : string.Empty;
					//配件价格
					string url = GetProduct_Path() + "/" + node.Attributes["peijian" + count.ToString()].Value;
					//配件路径
					peijian.Add(new PeiJian(url, pn, ps));
					count++;
				}
				else
				{
					break;
				}
			}
			ProductData product = new ProductData(cid, parentid, ptitle, title, src, bigthumb, file,
												   content, size, weight, price, xiaoguo, peijian);
			if (!ProductDictionary.ContainsKey(cid))
			{
				ProductDictionary.Add(cid, product);
			}
		}
	}

	/// <summary>
	/// 加载装饰边框列表
	/// </summary>
	public static void LoadChamferZFData()
	{
		// The list is assigned before the try, so the XML is read at most once until the field is
		// nulled; ClearMemory does this.
		if (ChamferZFList == null)
		{
			ChamferZFList = new List<ChamferZFData>();
			try
			{
				XmlDocument doc = new XmlDocument();
				doc.XmlResolver = null;
				doc.Load(GetXml_Path() + "/zf.xml");
				XmlNodeList nodes = doc.SelectSingleNode("note").ChildNodes;
				foreach (XmlNode node in nodes)
				{
					string cid = node.Attributes["id"].Value;
					string title = node.Attributes["title"].Value;
					// The ZF folder is the brand's uploadfile folder, so src and bigimage are
					// resolved there.
					string src = GetZF_Path() + "/" + node.Attributes["src"].Value;
					string bigimage = GetZF_Path() + "/" + node.Attributes["bigimage"].Value;

					ChamferZFList.Add(new ChamferZFData(cid, title, src, bigimage));
				}
			}
			catch (Exception ex)
			{
				Debug.Log(ex.Message);
				// On any failure the catalog becomes an empty list rather than null, so callers
				// can iterate it but it is not retried.
				ChamferZFList = new List<ChamferZFData>();
			}
		}
	}

	/// <summary>
	/// 加载画像位置信息
	/// </summary>
	public static void GetHXLayout()
	{
		// Keys are the "id" attribute. Values are the XmlNode objects themselves, so callers read
		// any further layout attributes straight from the node. The first node with a given id
		// wins.
		if (HXLayout == null)
		{
			HXLayout = new Hashtable();
			try
			{
				XmlDocument doc = new XmlDocument();
				doc.XmlResolver = null;
				doc.Load(GetXml_Path() + "/layout.xml");
				XmlNodeList nodes = doc.SelectSingleNode("note").ChildNodes;
				foreach (XmlNode node in nodes)
				{
					string id = node.Attributes["id"].Value;
					if (!HXLayout.Contains(id))
					{
						HXLayout.Add(node.Attributes["id"].Value, node);
					}
				}
			}
			catch (Exception ex)
			{
				Debug.Log(ex.Message);
				// A load failure leaves an empty table instead of a partial one.
				HXLayout = new Hashtable();
			}
		}
	}

	/// <summary>
	/// 加载书架移动路线
	/// </summary>
	public static void GetLayoutMove()
	{
		// Each top-level node is one route whose child nodes are steps, each with title, position
		// ("x,y,z") and movescene; all three attributes are required.
		if (LayoutMoves == null)
		{
			LayoutMoves = new List<LayoutMoveData>();
			try
			{
				XmlDocument doc = new XmlDocument();
				doc.XmlResolver = null;
				doc.Load(GetXml_Path() + "/layout_move.xml");
				XmlNodeList nodes = doc.SelectSingleNode("note").ChildNodes;
				for (int i = 0; i < nodes.Count; i++)
				{
					XmlNode node = nodes[i];
					string title = node.Attributes["title"].Value;
					XmlNodeList childnodes = node.ChildNodes;
					List<LMoveData> movedata = new List<LMoveData>();
					for (int m = 0; m < childnodes.Count; m++)
					{
						XmlNode childnode = childnodes[m];

						string childtitle = childnode.Attributes["title"].Value;
						Vector3 position = GlobalClass.StringToVector3(childnode.Attributes["position"].Value);
						string movescene = childnode.Attributes["movescene"].Value;
						movedata.Add(new LMoveData(childtitle, position, movescene));
					}
					LayoutMoves.Add(new LayoutMoveData(title, movedata));
				}
			}
			catch
			{
				// Any failure, including a bad position string, discards every route and leaves an
				// empty list with no log message.
				LayoutMoves = new List<LayoutMoveData>();
			}
		}
	}

	/// <summary>
	/// 通过画布宽度获取缩放高度
	/// </summary>
	/// <returns></returns>
	public static float GetScaleSceneHeight()
	{
		// Returns the height the screen would have if scaled to a width of 1024. For example,
		// 2048×1536 gives 1536×0.5 = 768, and 1920×1080 gives 1080×0.5333 = 576.
		return Screen.height * (1024f / Screen.width);
	}

	/// <summary>
	/// 字符串转换成Vector3（格式：(x,y,z)）
	/// </summary>
	/// <returns>The V ector3.</returns>
	/// <param name="text">Text.格式 0.1,0.5,0.12 or (0.1,0.5,0.12)</param>
	public static Vector3 StringToVector3(string text)
	{
		// Removes every parenthesis and splits on commas. Extra components are ignored, fewer than
		// three throw, and float.Parse uses the current culture's number format.
		string[] vector3data = text.Replace("(", string.Empty).Replace(")", string.Empty).Split(',');
		return new Vector3(float.Parse(vector3data[0]), float.Parse(vector3data[1]), float.Parse(vector3data[2]));
	}


	/// <summary>
	/// 解析Color格式
	/// </summary>
	/// <returns>The to color.</returns>
	/// <param name="text">Text.RGBA(1,1,0,1)</param>
	public static Color StringToColor(string text)
	{
		// Keeps the text after the first "(" minus the last character. For "RGBA(1,1,0,1)", "(" is
		// at index 4, so the start is 5 and the length is 13−4−2 = 7, giving "1,1,0,1". Without a
		// "(", the start is 0 and only the final character is dropped. Four values are required.
		string str = text.Substring(text.IndexOf("(") + 1, text.Length - text.IndexOf("(") - 2);
		string[] values = str.Split(',');

		return new Color(float.Parse(values[0]), float.Parse(values[1]), float.Parse(values[2]), float.Parse(values[3]));
	}


	/// <summary>
	/// 字符串转换成vector2
	/// </summary>
	/// <returns>The vector2.</returns>
	/// <param name="text">Text.格式 (213.2,456.5) or 213.2,456.5</param>
	public static Vector2 StringToVector2(string text)
	{
		// Same stripping and splitting as StringToVector3, but only the first two values are read.
		string[] parts = text.Replace("(", string.Empty).Replace(")", string.Empty).Split(',');
		return new Vector2(float.Parse(parts[0]), float.Parse(parts[1]));
	}

	/// <summary>
	/// 获取装饰边框文件夹
	/// </summary>
	/// <returns>The zfpath.</returns>
	public static string GetZF_Path()
	{
		// Like every getter here built on GetPath, this creates the folder on each call if it does
		// not exist yet.
		string mobilePath = persistentDataPath + "/Files/" + UserDataHelper.Brand + "/uploadfile";
		return GetPath(mobilePath);
	}

	/// <summary>
	/// 获取用户定义产品存放路径
	/// </summary>
	/// <returns></returns>
	public static string GetUserProduct_Path()
	{
		// The user's product folder lives under Files/user/<name>, separate from the User/<name>
		// tree used for plans, prints and VR.
		string mobilePath = persistentDataPath + "/Files/user/" + UserDataHelper.User_Name;
		return GetPath(mobilePath);
	}

	/// <summary>
	/// 获取帮助文档文件夹
	/// </summary>
	/// <returns>The help path.</returns>
	public static string GetHelp_Path()
	{
		string mobilePath = persistentDataPath + "/Files/help";
		return GetPath(mobilePath);
	}

	/// <summary>
	/// 获取自定义画片Plan存放路径
	/// </summary>
	/// <returns></returns>
	public static string GetZDYHP_Path()
	{
		string mobilePath = persistentDataPath + "/User/" + UserDataHelper.User_Name + "/" + UserDataHelper.Brand + "/ZDYHP";
		return GetPath(mobilePath);
	}

	/// <summary>
	/// 镜像边框路径
	/// </summary>
	/// <returns></returns>
	public static string GetZJBDX_Path()
	{
		string mobilePath = persistentDataPath + "/User/" + UserDataHelper.User_Name + "/" + UserDataHelper.Brand + "/ZJBDX";
		return GetPath(mobilePath);
	}

	/// <summary>
	/// 页面设计保存路径
	/// </summary>
	/// <returns>The user plan path.</returns>
	public static string GetUserPlan_Path()
	{
		string mobilePath = persistentDataPath + "/User/" + UserDataHelper.User_Name + "/Plan";
		return GetPath(mobilePath);
	}

	/// <summary>
	/// 获取场景文件夹
	/// </summary>
	/// <returns>The scene path.</returns>
	public static string GetScene_Path()
	{
		string mobilePath = persistentDataPath + "/Files/scene";
		return GetPath(mobilePath);
	}

	/// <summary>
	/// 获取产品文件夹
	/// </summary>
	/// <returns>The product path.</returns>
	public static string GetProduct_Path()
	{
		//用户定义产品地址
		if (UserDataHelper.Role == "5")
		{
			// For this role, every product asset path, including the xiaoguo and peijian images in
			// the loaders, resolves to the user's folder instead of the brand upload folder.
			return GetUserProduct_Path();
		}

		string mobilePath = persistentDataPath + "/Files/" + UserDataHelper.Brand + "/uploadfile";
		return GetPath(mobilePath);
	}

	/// <summary>
	/// 获取Xml GetXml_Path
	/// </summary>
	/// <returns>The xml path.</returns>
	public static string GetXml_Path()
	{
		// Every XML loader reads from this brand folder. Changing Brand does not refresh already
		// cached catalogs until they are nulled.
		string mobilePath = persistentDataPath + "/Files/" + UserDataHelper.Brand + "/xml";
		return GetPath(mobilePath);
	}

	/// <summary>
	/// 获取文件存放相对路径。
	/// </summary>
	/// <returns>The path.</returns>
	public static string GetApp_FilePath()
	{
		string mobilePath = persistentDataPath + "/Files";
		return GetPath(mobilePath);

	}

	/// <summary>
	/// 获取文件的临时目录
	/// </summary>
	public static string GetApp_Temp()
	{
		string mobilePath = persistentDataPath + "/Files/Temp";
		return GetPath(mobilePath);

	}

	/// <summary>
	/// 获取厂家文件的临时目录
	/// </summary>
	public static string GetBrand_TempPath()
	{
		string mobilePath = persistentDataPath + "/Files/" + UserDataHelper.Brand + "/temp";
		return GetPath(mobilePath);

	}

	/// <summary>
	/// 获取厂家文件目录
	/// </summary>
	/// <returns>The brand file path.</returns>
	public static string GetBrand_FilePath()
	{
		string mobilePath = persistentDataPath + "/Files/" + UserDataHelper.Brand;
		return GetPath(mobilePath);
	}

	/// <summary>
	/// 获取用户目录
	/// </summary>
	/// <returns>The user_ file path.</returns>
	public static string GetUser_FilePath()
	{
		string mobilePath = persistentDataPath + "/User/" + UserDataHelper.User_Name;
		return GetPath(mobilePath);
	}

	/// <summary>
	/// 获取用户打印目录
	/// </summary>
	/// <returns></returns>
	public static string GetUser_PrintPath()
	{
		string mobilePath = persistentDataPath + "/User/" + UserDataHelper.User_Name + "/" + "Print";
		return GetPath(mobilePath);
	}

	/// <summary>
	/// 获取目录
	/// </summary>
	/// <returns>The path.</returns>
	/// <param name="path">Path.</param>
	public static string GetPath(string path)
	{
		// Directory.CreateDirectory also creates any missing parent folders. The path comes back
		// unchanged, so callers get a folder that exists at that moment.
		if (!Directory.Exists(path))
		{
			Directory.CreateDirectory(path);
		}
		return path;
	}

	/// <summary>
	/// 获取VR目录的面板路径
	/// </summary>
	/// <returns></returns>
	public static string GetUser_VRPath()
	{
		string mobilePath = persistentDataPath + "/User/" + UserDataHelper.User_Name + "/VR";
		return GetPath(mobilePath);
	}

	/// <summary>
	/// 拼画相关资源目录
	/// </summary>
	/// <returns></returns>
	public static string GetPinhuaImage_Path()
	{
		// The same create-if-missing pattern as GetPath, written inline; it returns a path without
		// a trailing slash.
		if (!Directory.Exists(persistentDataPath + "/Files/" + UserDataHelper.Brand + "/assetbunldeimages/Pinhua"))
		{
			Directory.CreateDirectory(persistentDataPath + "/Files/" + UserDataHelper.Brand + "/assetbunldeimages/Pinhua");
		}

		return persistentDataPath + "/Files/" + UserDataHelper.Brand + "/assetbunldeimages/Pinhua";
	}

	/// <summary>
	/// 标准画相关资源目录
	/// </summary>
	/// <returns></returns>
	public static string GetHuapianImage_Path()
	{
		if (!Directory.Exists(persistentDataPath + "/Files/" + UserDataHelper.Brand + "/assetbunldeimages/Huapian"))
		{
			Directory.CreateDirectory(persistentDataPath + "/Files/" + UserDataHelper.Brand + "/assetbunldeimages/Huapian");
		}

		return persistentDataPath + "/Files/" + UserDataHelper.Brand + "/assetbunldeimages/Huapian";
	}

	/// <summary>
	/// 正尺带相关资源目录
	/// </summary>
	/// <returns></returns>
	public static string GetZjbdxImage_Path()
	{
		if (!Directory.Exists(persistentDataPath + "/Files/" + UserDataHelper.Brand + "/assetbunldeimages/ZjBdx"))
		{
			Directory.CreateDirectory(persistentDataPath + "/Files/" + UserDataHelper.Brand + "/assetbunldeimages/ZjBdx");
		}

		return persistentDataPath + "/Files/" + UserDataHelper.Brand + "/assetbunldeimages/ZjBdx";
	}

	/// <summary>
	/// 异形画放心片相关资源目录
	/// </summary>
	/// <returns></returns>
	public static string GetIrregularImage_Path()
	{
		if (!Directory.Exists(persistentDataPath + "/Files/" + UserDataHelper.Brand + "/assetbunldeimages/Irregular"))
		{
			Directory.CreateDirectory(persistentDataPath + "/Files/" + UserDataHelper.Brand + "/assetbunldeimages/Irregular");
		}

		return persistentDataPath + "/Files/" + UserDataHelper.Brand + "/assetbunldeimages/Irregular";
	}

	/// <summary>
	/// Convention部件资源目录
	/// </summary>
	/// <returns></returns>
	public static string GetConventionImage_Path()
	{
		if (!Directory.Exists(persistentDataPath + "/Files/" + UserDataHelper.Brand + "/assetbunldeimages/Convention"))
		{
			Directory.CreateDirectory(persistentDataPath + "/Files/" + UserDataHelper.Brand + "/assetbunldeimages/Convention");
		}

		return persistentDataPath + "/Files/" + UserDataHelper.Brand + "/assetbunldeimages/Convention";
	}

	/// <summary>
	/// 获取AssetBundle文件夹
	/// </summary>
	/// <returns>The asset bundle folder path.</returns>
	public static string GetAssetBunlde_Path()
	{
		if (!Directory.Exists(persistentDataPath + "/Files/" + UserDataHelper.Brand + "/assetbunldes"))
		{
			Directory.CreateDirectory(persistentDataPath + "/Files/" + UserDataHelper.Brand + "/assetbunldes");
		}

		return persistentDataPath + "/Files/" + UserDataHelper.Brand + "/assetbunldes";
	}

	/// <summary>
	/// 加载场景类型
	/// </summary>
	public static void GetSceneType()
	{
		XmlDocument doc = new XmlDocument();
		doc.XmlResolver = null;
		// Reads the same brand xml folder as GetXml_Path, but with no null guard or try/catch. It
		// reloads on every call and lets a missing file or root throw.
		doc.Load(GlobalClass.GetBrand_FilePath() + "/xml/typeclass.xml");
		GlobalClass.SceneTypeNodes = doc.SelectSingleNode("note").ChildNodes;

	}

	/// <summary>
	/// 载入页面适应全屏
	/// </summary>
	public static UniWebViewEdgeInsets GetInsetsByHeight(UniWebViewEdgeInsets insets)
	{
		// Scales insets by screen height against 768, with a 1024-wide area centred horizontally.
		// On 2436×1125 the scale is 1.4648 and the area is 1500 wide, so each side gets
		// (2436−1500)/2 = 468 plus its scaled inset: left 10 gives floor(482.6) = 482.
		float screen_scale = UniWebViewHelper.screenHeight / 768f;
		return new UniWebViewEdgeInsets(Mathf.FloorToInt(insets.top * screen_scale),
			Mathf.FloorToInt((UniWebViewHelper.screenWidth - 1024 * screen_scale) / 2 + insets.left * screen_scale),
			Mathf.FloorToInt(insets.bottom * screen_scale),
			Mathf.FloorToInt((UniWebViewHelper.screenWidth - 1024 * screen_scale) / 2 + insets.right * screen_scale)
			);
	}
	/// <summary>
	/// 载入页面适应全屏
	/// </summary>
	public static UniWebViewEdgeInsets GetInsetByWidth(UniWebViewEdgeInsets insets)
	{
		// The portrait counterpart: scale by width against 1024, with a 768-tall area centred
		// vertically. On 1080×1920 the scale is 1.0547 and the area is 810 tall, so top and bottom
		// each start at (1920−810)/2 = 555 plus their scaled insets, floored.
		float screen_scale = UniWebViewHelper.screenWidth / 1024f;
		return new UniWebViewEdgeInsets(Mathf.FloorToInt((UniWebViewHelper.screenHeight - 768 * screen_scale) / 2 + insets.top * screen_scale),
			Mathf.FloorToInt(insets.left * screen_scale),
			Mathf.FloorToInt((UniWebViewHelper.screenHeight - 768 * screen_scale) / 2 + insets.bottom * screen_scale),
			Mathf.FloorToInt(insets.right * screen_scale)
			);
	}


	/// <summary>
	/// MD5 加密字符串
	/// </summary>
	/// <returns>The encrypt.</returns>
	/// <param name="EncryptString">String text.需要加密的字串</param>
	public static string MD5Encrypt(string EncryptString)
	{
		System.Security.Cryptography.MD5 m_MD5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
		string md5 = string.Empty;
		// ASCII encoding turns each non-ASCII character into '?' before hashing. BitConverter
		// yields "AB-CD-…", and removing the dashes leaves 32 hex characters, which are then
		// lowercased.
		md5 = System.BitConverter.ToString(m_MD5.ComputeHash(System.Text.Encoding.ASCII.GetBytes(EncryptString))).Replace("-", string.Empty);
		return md5.ToLower();
	}

	/// <summary>
	/// 获取URL参数值。
	/// </summary>
	/// <returns>The URL parameter value.</returns>
	/// <param name="Url">URL.链接地址</param>
	/// <param name="ParameterName">Parameter name.参数名称</param>
	public static string GetUrlParameter(string Url, string ParameterName)
	{
		// ParameterName is inserted into the pattern unescaped, so regex metacharacters in it take
		// effect. The name must follow the start, "?" or "&", so "id" does not match "xid".
		// Example: "a?id=5&x=1" with "id" gives "5". The value is not URL-decoded, and matching
		// ignores case.
		Regex regex = new Regex("(?:^|\\?|&)" + ParameterName + "=([^&]*)(?:&|$)", RegexOptions.IgnoreCase);

		Match m = regex.Match(Url);
		if (m.Success)
		{
			return m.Groups[1].Value;
		}

		return string.Empty;
	}

	/// <summary>
	/// 转义URL字符
	/// </summary>
	/// <returns>The UR.</returns>
	/// <param name="path">Path.</param>
	public static string EscapeURL(string path)
	{
		return path;
	}

	/// <summary>
	/// 判断当前屏幕能否进入VR
	/// </summary>
	/// <returns><c>true</c>, if enable Was VRed, <c>false</c> otherwise.</returns>
	public static bool IsEnableVR()
	{
		// Width÷height must exceed 1.5. For example, 1920×1080 (1.78) passes, 1024×768 (1.33)
		// fails, and exactly 3:2 fails.
		return (float)Screen.width / (float)Screen.height > 1.5f;
	}

	/// <summary>
	/// Unix时间戳转日期
	/// </summary>
	/// <returns>The to date time.</returns>
	/// <param name="Unix">Time stamp.Unix时间戳格式</param>
	public static DateTime UnixToDateTime(string Unix)
	{
		try
		{
			// The string is read as whole seconds and added to the 1970 epoch converted with the
			// current zone's ToLocalTime. Any parse error or overflow returns DateTime.MinValue.
			long unixTimeStampInTicks = long.Parse(Unix);
			DateTime defaultDateTime = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
			return defaultDateTime.AddSeconds(unixTimeStampInTicks);
		}
		catch
		{
			return DateTime.MinValue;
		}

	}

	/// <summary>
	/// 日期转Unix时间戳
	/// </summary>
	/// <returns>The to unix.</returns>
	/// <param name="datetime">Datetime.</param>
	public static string DateTimeToUnix(DateTime datetime)
	{
		DateTime defaultDateTime = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
		// The inverse of UnixToDateTime using the same local epoch. The cast to long truncates
		// fractional seconds toward zero.
		long unixTimeStampInTicks = (long)(datetime - defaultDateTime).TotalSeconds;
		return unixTimeStampInTicks.ToString();
	}

	public static Vector2 GetRectSize(RectTransform RT)
	{
		// The Bounds size equals the rect size given to it, so this returns RT.rect's width and
		// height in local units with z dropped.
		Bounds b = new Bounds(RT.rect.center, RT.rect.size);
		return (Vector2)b.size;
	}

	/// <summary>
	/// 清除内存，准备重启
	/// </summary>
	public static void ClearMemory()
	{
		try
		{
			// Destroy is deferred by Unity. The try/catch swallows the error when the singleton
			// instance is missing, so the resets below still run.
			Destroy(DownSceneController.Init.gameObject);
		}
		catch
		{
		}

		// Nulling these makes the lazy loaders rebuild on their next call. LayoutMoves is not
		// reset, so its cached routes survive.
		ProductMenuNodes = null;
		ProductDictionary = null;
		SceneTypeNodes = null;
		HXLayout = null;
		ChamferZFList = null;
		// SceneClicks becomes null rather than empty, so code that adds to it afterwards must
		// assign a new table first.
		SceneClicks = null;
		OpenSceneName = string.Empty;
		HideSceneName = string.Empty;

		FloatingController.Hide();
	}

	/// <summary>
	/// 支持IOS/Android统一方式获取设备ID
	/// </summary>
	/// <returns></returns>
	public static string GetDeviceId()
	{
		string deviceID = string.Empty;
		string path = persistentDataPath + "/DeviceId.txt";
		// The first call stores Unity's device identifier in a file. Later calls return the stored
		// text, so the value stays fixed until that file is deleted.
		if (File.Exists(path))
		{
			deviceID = File.ReadAllText(path);
		}
		else
		{
			deviceID = SystemInfo.deviceUniqueIdentifier;
			File.WriteAllText(path, deviceID);
		}

		return deviceID;
	}

	/// <summary>
	/// DES加密字符串
	/// </summary>
	/// <returns>The DE.</returns>
	/// <param name="encryptString">Encrypt string.加密字符串</param>
	/// <param name="encryptKey">Encrypt key.加密密钥</param>
	public static string EncryptDES(string encryptString, string encryptKey = "CHANGEME")
	{
		try
		{
			// DES needs an 8-byte key, so only the first 8 characters are used. A key shorter than
			// 8 characters throws in Substring, and non-ASCII characters in that span produce more
			// than 8 bytes and an invalid key; both failures land in the catch.
			byte[] rgbKey = Encoding.UTF8.GetBytes(encryptKey.Substring(0, 8));
			byte[] rgbIV = DesIV;
			byte[] inputByteArray = Encoding.UTF8.GetBytes(encryptString);
			DESCryptoServiceProvider dCSP = new DESCryptoServiceProvider();
			MemoryStream mStream = new MemoryStream();
			CryptoStream cStream = new CryptoStream(mStream, dCSP.CreateEncryptor(rgbKey, rgbIV), CryptoStreamMode.Write);
			cStream.Write(inputByteArray, 0, inputByteArray.Length);
			// FlushFinalBlock writes the padded last block. Without it the final bytes would be
			// missing from mStream.
			cStream.FlushFinalBlock();
			return Convert.ToBase64String(mStream.ToArray());
		}
		catch
		{
			// Any failure returns the input unchanged, so callers cannot tell failure from success
			// by the return type alone.
			return encryptString;
		}
	}

	/// <summary>
	/// 解密DES字符串
	/// </summary>
	/// <returns>The DE.</returns>
	/// <param name="decryptString">Decrypt string.解密字符串</param>
	/// <param name="decryptKey">Decrypt key.解密密钥</param>
	public static string DecryptDES(string decryptString, string decryptKey = "CHANGEME")
	{
		try
		{
			byte[] rgbKey = Encoding.UTF8.GetBytes(decryptKey.Substring(0, 8));
			byte[] rgbIV = DesIV;
			// Invalid Base64 or a padding error from a wrong key throws here or at the flush. The
			// catch then returns the input unchanged.
			byte[] inputByteArray = Convert.FromBase64String(decryptString);
			DESCryptoServiceProvider dcsp = new DESCryptoServiceProvider();
			MemoryStream mStream = new MemoryStream();
			CryptoStream cStream = new CryptoStream(mStream, dcsp.CreateDecryptor(rgbKey, rgbIV), CryptoStreamMode.Write);
			cStream.Write(inputByteArray, 0, inputByteArray.Length);
			cStream.FlushFinalBlock();
			return Encoding.UTF8.GetString(mStream.ToArray());
		}
		catch
		{
			return decryptString;
		}
	}

	/// <summary>
	/// The key's ASCII bytes serve as both key and IV, so sKey must give exactly 8 bytes; otherwise
	/// the setter throws to the caller, since there is no catch. Output is uppercase hex of the
	/// padded ciphertext: a 5-byte input pads to one 8-byte block, giving 16 hex characters, and an
	/// exact 8-byte input adds a full padding block, giving 32.
	/// </summary>
	public static string DESEnCodePHP(string pToEncrypt, string sKey = "CHANGEME")
	{
		DESCryptoServiceProvider DES = new DESCryptoServiceProvider();
		byte[] inputByteArray = Encoding.GetEncoding("UTF-8").GetBytes(pToEncrypt);//转换为utf-8编码  
		DES.Key = ASCIIEncoding.ASCII.GetBytes(sKey);
		DES.IV = ASCIIEncoding.ASCII.GetBytes(sKey);
		MemoryStream ms = new MemoryStream();
		CryptoStream cs = new CryptoStream(ms, DES.CreateEncryptor(), CryptoStreamMode.Write);
		cs.Write(inputByteArray, 0, inputByteArray.Length);
		cs.FlushFinalBlock();
		// 每个字节格式化为“X2”，结果为大写十六进制字符串
		StringBuilder ret = new StringBuilder();

		foreach (byte b in ms.ToArray())//格式化为十六进制
		{
			ret.AppendFormat("{0:X2}", b);
		}
		return ret.ToString();

	}

	public static string DESCodePHP(string pToDecrypt, string sKey)
	{
		DESCryptoServiceProvider DES = new DESCryptoServiceProvider();
		// Two hex characters make one byte. An odd trailing character is ignored, and a non-hex
		// pair makes Convert.ToInt32 throw.
		byte[] inputByteArray = new byte[pToDecrypt.Length / 2];
		// 每两个十六进制字符对应一个字节
		for (int x = 0; x < pToDecrypt.Length / 2; x++)
		{
			int i = (Convert.ToInt32(pToDecrypt.Substring(x * 2, 2), 16));
			// pToDecrypt.Substring(x * 2, 2)一次取两个字符串，将内容转换为16进制数
			inputByteArray[x] = (byte)i;
		}

		// The same key must be given as when encoding, and it is used again as the IV. It must be
		// exactly 8 ASCII bytes.
		DES.Key = ASCIIEncoding.ASCII.GetBytes(sKey);
		DES.IV = ASCIIEncoding.ASCII.GetBytes(sKey);
		MemoryStream ms = new MemoryStream();
		CryptoStream cs = new CryptoStream(ms, DES.CreateDecryptor(), CryptoStreamMode.Write);
		cs.Write(inputByteArray, 0, inputByteArray.Length);
		cs.FlushFinalBlock();
		// Decrypted bytes are decoded with Encoding.Default. Any exception from bad hex, key or
		// padding propagates to the caller.
		return Encoding.Default.GetString(ms.ToArray());

	}

	public static void ClearList(RectTransform List)
	{
		// Destroy only takes effect at the end of the frame, so childCount does not shrink during
		// this loop and every child is visited.
		for (int i = 0; i < List.childCount; i++)
		{
			Destroy(List.GetChild(i).gameObject);
		}
		// Unparents the children at once so the list reads empty immediately. UnloadUnusedAssets
		// then frees assets no longer referenced once the destroyed objects are gone.
		List.DetachChildren();
		Resources.UnloadUnusedAssets();
	}
}
