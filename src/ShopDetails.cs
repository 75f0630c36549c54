/*
 * Shows a product detail panel built from an XML description and lets the user pick a colour
 * variant, optional add-ons and a quantity, then add the item to the cart or start an order. Show
 * fills the text fields and the thumbnail strip, then starts LoadImageData for the colour,
 * ZengZhi, introduction and size sections. Picking another colour posts a request whose reply is
 * fed back into Show, so the whole panel is rebuilt. The ZengZhiData lists and the children of
 * ZengZhiList share one index, which AddShopCar and PayClick rely on when they total the add-on
 * prices.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ShopDetails : MonoBehaviour
{
	
	public GameObject Panel;

	
	/// <summary>
	/// URL prefix read from the XML; it is put before the main thumbnail and colour swatch file
	/// names. It keeps its previous value if the XML has no matching url node.
	/// </summary>
	public string SRCBIGTHUMB;

	
	/// <summary>
	/// URL prefix put before the extra thumbnails and the ZengZhi icons.
	/// </summary>
	public string XIAOGUODIRTHUMB;

	
	/// <summary>
	/// Instance reached through the class; the first one to wake up keeps it.
	/// </summary>
	public static ShopDetails Init;

	
	private string Id;

	
	private int Stock;

	
	/// <summary>
	/// Parsed price, sent with the order in PayClick; it falls back to 0 when the attribute is not
	/// a number.
	/// </summary>
	private float Price;

	
	public Text TitleText;

	
	public Text PriceText;

	
	public Text WeigthText;

	
	public Text StockText;

	
	public Text ServiceText;

	[Header("产品主图")]
	
	public Image MainImage;

	
	public RectTransform MinImageList;

	
	public Button ProBtn;

	
	public Button NextBtn;

	[Header("产品数量")]
	
	public Button AddBtn;

	
	public Button MinuseBtn;

	
	public InputField SumInputField;

	[Header("颜色")]
	
	public RectTransform ColorList;

	[Header("增值")]
	
	public RectTransform ZengZhiList;

	
	/// <summary>
	/// One list of option prices per ZengZhi entry, kept as strings. The outer index matches the
	/// child order of ZengZhiList and the inner index matches the dropdown options.
	/// </summary>
	public List<List<string>> ZengZhiData;

	[Header("介绍")]
	
	public Toggle Tab;

	
	public Text IntroduceText;

	
	public RectTransform IntroduceImageList;

	[Header("规格与包装")]
	
	public RectTransform SizeList;

	[Header("售后保障")]
	
	public Text ShouHouText;

	
	public GameObject LightDIY;

	
	public GameObject ImageDIY;

	
	private void Awake()
	{
		if (ShopDetails.Init == null)
		{
			ShopDetails.Init = this;
		}
	}

	
	public void Show(string XMLString)
	{
		this.Tab.isOn = true;
		this.Panel.SetActive(true);
		XmlDocument xmlDocument = new XmlDocument();
		xmlDocument.LoadXml(XMLString);
		XmlNode noteNode = xmlDocument.SelectSingleNode("note");
		// A missing url node throws here and is swallowed, so the prefixes keep whatever they held
		// before.
		try
		{
			this.SRCBIGTHUMB = noteNode.SelectSingleNode("url[@title='src,bigthumb']").Attributes["url"].Value;
			this.XIAOGUODIRTHUMB = noteNode.SelectSingleNode("url[@title='xiaoguo,dirthumb']").Attributes["url"].Value;
		}
		catch
		{
		}
		XmlNode dataNode = noteNode.SelectSingleNode("xml");
		try
		{
			this.Stock = int.Parse(dataNode.Attributes["stock"].Value);
		}
		catch
		{
			this.Stock = 0;
		}
		// Unlike stock and price, these attributes have no fallback and must be present.
		this.Id = dataNode.Attributes["cid"].Value;
		this.TitleText.text = dataNode.Attributes["title"].Value;
		try
		{
			this.Price = float.Parse(dataNode.Attributes["price"].Value);
		}
		catch
		{
			this.Price = 0f;
		}
		// Shows the raw attribute text rather than the parsed Price, so "12.5" is displayed as
		// "12.5" after the smaller currency sign, even when parsing fails.
		this.PriceText.text = "<size=12>￥</size>" + dataNode.Attributes["price"].Value;
		this.WeigthText.text = dataNode.Attributes["weight"].Value;
		this.StockText.text = this.Stock.ToString();
		this.ServiceText.text = dataNode.Attributes["service"].Value;
		this.ShouHouText.text = dataNode.Attributes["shouhou"].Value;
		GlobalClass.ClearList(this.MinImageList);
		GameObject mainBtn = UnityEngine.Object.Instantiate(Resources.Load("Shop/ProductMinBtn")) as GameObject;
		mainBtn.name = "main";
		mainBtn.GetComponent<NetImage>().ScaleSize = new Vector2(50f, 50f);
		// Switches the main thumbnail on only once its image has loaded, so the selection handler
		// has a texture to copy into MainImage.
		mainBtn.GetComponent<NetImage>().OnLoadComplete += delegate
		{
			Debug.Log("ison");
			mainBtn.GetComponent<Toggle>().isOn = true;
		};
		mainBtn.transform.SetParent(this.MinImageList, false);
		Debug.Log("set");
		mainBtn.GetComponent<Toggle>().group = this.MinImageList.GetComponent<ToggleGroup>();
		mainBtn.GetComponent<UIEvent>().OnToggleValueChange += this.MinImage_ValueChange;
		// The URL is set last, after the load callback and toggle handler are attached, so neither
		// misses the load.
		mainBtn.GetComponent<NetImage>().URL = this.SRCBIGTHUMB + dataNode.Attributes["bigthumb"].Value;
		int index = 0;
		// Extra thumbnails come from the attributes xiaoguo0, xiaoguo1 and so on. The loop stops
		// at the first missing number, so with xiaoguo0, xiaoguo1 and xiaoguo3 only two buttons
		// are made.
		for (;;)
		{
			string key = "xiaoguo" + index.ToString();
			if (dataNode.Attributes[key] == null)
			{
				break;
			}
			GameObject minBtn = UnityEngine.Object.Instantiate(Resources.Load("Shop/ProductMinBtn")) as GameObject;
			minBtn.name = index.ToString();
			minBtn.GetComponent<NetImage>().ScaleSize = new Vector2(50f, 50f);
			minBtn.GetComponent<NetImage>().URL = this.XIAOGUODIRTHUMB + dataNode.Attributes[key].Value;
			minBtn.transform.SetParent(this.MinImageList, false);
			minBtn.GetComponent<UIEvent>().OnToggleValueChange += this.MinImage_ValueChange;
			minBtn.GetComponent<Toggle>().group = this.MinImageList.GetComponent<ToggleGroup>();
			index++;
		}
		base.StartCoroutine(this.LoadImageData(noteNode));
	}

	
	/// <summary>
	/// All the work runs in the first step of the coroutine; the single yield at the end only ends
	/// it.
	/// </summary>
	private IEnumerator LoadImageData(XmlNode Note)
	{
		XmlNode ColorNode = Note.SelectSingleNode("color");
		if (ColorNode != null)
		{
			XmlNodeList colorItems = ColorNode.ChildNodes;
			UnityEngine.Object colorBase = Resources.Load("Shop/ColorBase");
			GlobalClass.ClearList(this.ColorList);
			foreach (XmlNode colorItem in colorItems)
			{
				GameObject colorObj = UnityEngine.Object.Instantiate(colorBase) as GameObject;
				colorObj.name = colorItem.Attributes["id"].Value;
				colorObj.transform.Find("Text").GetComponent<Text>().text = colorItem.Attributes["title"].Value;
				colorObj.GetComponent<NetImage>().URL = this.SRCBIGTHUMB + colorItem.Attributes["src"].Value;
				// The variant matching the current product id is switched on and locked. Because
				// its handler is attached afterwards, this does not trigger a reload.
				if (colorObj.name == this.Id)
				{
					colorObj.GetComponent<Toggle>().isOn = true;
					colorObj.GetComponent<Toggle>().interactable = false;
				}
				colorObj.GetComponent<UIEvent>().OnToggleValueChange += this.Color_ValueChange;
				colorObj.transform.SetParent(this.ColorList, false);
			}
		}
		XmlNode ZengZhiNode = Note.SelectSingleNode("zengzhi");
		if (ZengZhiNode != null)
		{
			XmlNodeList zengZhiItems = ZengZhiNode.ChildNodes;
			UnityEngine.Object zengZhiBase = Resources.Load("Shop/ZengZhiBase");
			GlobalClass.ClearList(this.ZengZhiList);
			// Rebuilt only when the zengzhi node exists.
			this.ZengZhiData = new List<List<string>>();
			foreach (XmlNode zengZhiItem in zengZhiItems)
			{
				GameObject zengZhiObj = UnityEngine.Object.Instantiate(zengZhiBase) as GameObject;
				zengZhiObj.GetComponent<NetImage>().URL = this.XIAOGUODIRTHUMB + zengZhiItem.Attributes["dirthumb"].Value;
				XmlNodeList optionNodes = zengZhiItem.ChildNodes;
				Dropdown dropdown = zengZhiObj.transform.Find("Dropdown").GetComponent<Dropdown>();
				List<string> prices = new List<string>();
				foreach (XmlNode optionNode in optionNodes)
				{
					dropdown.options.Add(new Dropdown.OptionData(optionNode.Attributes["title"].Value));
					prices.Add(optionNode.Attributes["price"].Value);
				}
				this.ZengZhiData.Add(prices);
				// Each ZengZhi entry needs at least one option node, because the caption is taken
				// from option 0.
				dropdown.captionText.text = dropdown.options[0].text;
				zengZhiObj.transform.SetParent(this.ZengZhiList, false);
			}
		}
		GlobalClass.ClearList(this.IntroduceImageList);
		XmlNode IntroduceNode = Note.SelectSingleNode("jieshao");
		if (IntroduceNode != null)
		{
			string introduce = "品牌：" + UserDataHelper.Brand_Name + "\n";
			XmlNode paramNode = IntroduceNode.SelectSingleNode("ul[@type='canshu']");
			if (paramNode != null)
			{
				foreach (XmlNode paramItem in paramNode.ChildNodes)
				{
					// Parameters follow the brand line and are separated by four tabs, so A=1 and
					// B=2 give "A：1" and "B：2" on one line.
					introduce = introduce + paramItem.Attributes["title"].Value + "：" + paramItem.Attributes["value"].Value + "\t\t\t\t";
				}
			}
			this.IntroduceText.text = introduce;
			XmlNode imageNode = IntroduceNode.SelectSingleNode("ul[@type='img']");
			if (imageNode != null)
			{
				GlobalClass.ClearList(this.IntroduceImageList);
				foreach (XmlNode imageItem in imageNode.ChildNodes)
				{
					GameObject imageObj = new GameObject();
					imageObj.AddComponent<NetImage>().Aspect = true;
					imageObj.GetComponent<NetImage>().Image = imageObj.AddComponent<Image>();
					imageObj.transform.SetParent(this.IntroduceImageList, false);
					imageObj.GetComponent<NetImage>().URL = imageItem.Attributes["value"].Value;
				}
			}
		}
		GlobalClass.ClearList(this.SizeList);
		// Hidden until rebuilt, and shown again only when the XML has a size node.
		this.SizeList.gameObject.SetActive(false);
		XmlNode SizeNode = Note.SelectSingleNode("size");
		if (SizeNode != null)
		{
			XmlNodeList sizeGroups = SizeNode.ChildNodes;
			foreach (XmlNode sizeGroup in sizeGroups)
			{
				GameObject groupObj = UnityEngine.Object.Instantiate(Resources.Load("Shop/ulBase")) as GameObject;
				groupObj.transform.Find("Title").GetComponent<Text>().text = sizeGroup.Attributes["title"].Value;
				XmlNodeList sizeItems = sizeGroup.ChildNodes;
				foreach (XmlNode sizeItem in sizeItems)
				{
					GameObject itemObj = UnityEngine.Object.Instantiate(Resources.Load("Shop/liBase")) as GameObject;
					itemObj.transform.Find("li").GetComponent<Text>().text = sizeItem.Attributes["title"].Value;
					itemObj.transform.Find("Value").GetComponent<Text>().text = sizeItem.Attributes["value"].Value;
					itemObj.transform.SetParent(groupObj.transform.Find("List"), false);
				}
				groupObj.transform.SetParent(this.SizeList, false);
			}
			this.SizeList.gameObject.SetActive(true);
		}
		yield return null;
	}

	
	private void Color_ValueChange(Toggle Tog)
	{
		// The selected toggle is locked so it cannot be unselected by clicking it again; turning
		// it off elsewhere unlocks it.
		Tog.interactable = !Tog.isOn;
		if (Tog.isOn)
		{
			WWWForm form = new WWWForm();
			form.AddField("a", "proCon");
			form.AddField("brandid", UserDataHelper.Brand);
			form.AddField("userid", UserDataHelper.User_Name);
			// The toggle's name holds the colour id set in LoadImageData.
			form.AddField("id", Tog.name);
			WWW wwwdownload = new WWW(GlobalClass.NetworkApi, form);
			UguiWaitingBox.Show("加载中...", wwwdownload, delegate(WWW wwwResult)
			{
				UguiWaitingBox.Close();
				Debug.Log(wwwResult.text);
				if (string.IsNullOrEmpty(wwwResult.error))
				{
					// The reply is another product description, so the panel reloads as that
					// variant.
					this.Show(wwwResult.text);
					return;
				}
				UguiMessageBox.Show("提示", "加载失败，请重试");
			});
		}
	}

	
	/// <summary>
	/// Uses the same lock pattern as the colour toggles and copies the thumbnail's loaded texture
	/// into the main image.
	/// </summary>
	private void MinImage_ValueChange(Toggle Tog)
	{
		Tog.interactable = !Tog.isOn;
		if (Tog.isOn)
		{
			this.MainImage.sprite = ImageTool.CreatSprite(Tog.GetComponent<NetImage>().Texture);
		}
	}

	
	/// <summary>
	/// Pages the thumbnail strip right by one mask width plus the grid spacing over 0.3 s. With
	/// width 300 and spacing 10, a strip at -310 moves to 0; at 0 it does not move.
	/// </summary>
	public void Pro_Click(RectTransform Mask)
	{
		float width = Mask.rect.width;
		if (this.MinImageList.anchoredPosition.x < 0f)
		{
			ShortcutExtensions46.DOAnchorPosX(this.MinImageList, this.MinImageList.anchoredPosition.x + width + this.MinImageList.GetComponent<GridLayoutGroup>().spacing.x, 0.3f, false);
		}
	}

	
	/// <summary>
	/// Pages left while more of the strip lies beyond the mask. With size 800 and width 300, it
	/// moves from 0 to -310, then to -620; there 800-620=180 is not over 300, so it stops.
	/// </summary>
	public void Next_Click(RectTransform Mask)
	{
		float width = Mask.rect.width;
		if (this.MinImageList.sizeDelta.x + this.MinImageList.anchoredPosition.x > width)
		{
			ShortcutExtensions46.DOAnchorPosX(this.MinImageList, this.MinImageList.anchoredPosition.x - width - this.MinImageList.GetComponent<GridLayoutGroup>().spacing.x, 0.3f, false);
		}
	}

	
	public void ShowBigImage()
	{
		uguiShowProduct.Show(this.MainImage.sprite, this.TitleText.text);
	}

	
	/// <summary>
	/// Buttons are told apart by GameObject name, "Add" or "Minuse". The quantity never drops below
	/// 1, has no upper limit and is not checked against Stock. The field must hold integer text.
	/// </summary>
	public void SumChangeBtn(GameObject Btn)
	{
		int sum = int.Parse(this.SumInputField.text);
		string name = Btn.name;
		if (name != null)
		{
			if (!(name == "Add"))
			{
				if (name == "Minuse")
				{
					if (sum - 1 > 0)
					{
						sum--;
						this.SumInputField.text = sum.ToString();
						this.AddBtn.interactable = true;
					}
					// Also runs when the quantity was already 1: no decrement happens, but the
					// minus button is disabled.
					if (sum == 1)
					{
						this.MinuseBtn.interactable = false;
					}
				}
			}
			else
			{
				sum++;
				this.SumInputField.text = sum.ToString();
				this.MinuseBtn.interactable = true;
			}
		}
	}

	
	/// <summary>
	/// Clamps typed values below 1 to 1, so -3 becomes 1 with the minus button disabled, and
	/// re-enables both buttons otherwise.
	/// </summary>
	public void SumInputField_EndEdit()
	{
		int sum = int.Parse(this.SumInputField.text);
		this.AddBtn.interactable = true;
		this.MinuseBtn.interactable = true;
		if (sum < 1)
		{
			sum = 1;
			this.MinuseBtn.interactable = false;
		}
		this.SumInputField.text = sum.ToString();
	}

	
	/// <summary>
	/// Totals the selected add-ons and posts them with the product id. The quantity field is not
	/// sent.
	/// </summary>
	public void AddShopCar()
	{
		float zengZhiPrice = 0f;
		string zengZhiText = string.Empty;
		// Only toggled-on ZengZhi entries count; dropdown.value selects the price. With three
		// entries, and only the first and last on at prices 5 and 8, the price is 13 and the text
		// is "A    C".
		for (int i = 0; i < this.ZengZhiList.childCount; i++)
		{
			if (this.ZengZhiList.GetChild(i).GetComponent<Toggle>().isOn)
			{
				Dropdown dropdown = this.ZengZhiList.GetChild(i).Find("Dropdown").GetComponent<Dropdown>();
				string optionText = dropdown.captionText.text;
				float optionPrice = float.Parse(this.ZengZhiData[i][dropdown.value]);
				zengZhiPrice += optionPrice;
				if (i < this.ZengZhiList.childCount - 1)
				{
					zengZhiText = zengZhiText + optionText + "    ";
				}
				else
				{
					zengZhiText += optionText;
				}
			}
		}
		// A placeholder text is sent when no add-on is selected.
		if (zengZhiText == string.Empty)
		{
			zengZhiText = "无";
		}
		WWWForm form = new WWWForm();
		form.AddField("a", "shoppingAdd");
		form.AddField("userid", UserDataHelper.User_Name);
		form.AddField("price", zengZhiPrice.ToString());
		form.AddField("contemt", zengZhiText);
		form.AddField("pid", this.Id);
		WWW www = new WWW(GlobalClass.NetworkApi, form);
		UguiWaitingBox.Show("添加到购物车", www, delegate(WWW WWWResult)
		{
			UguiWaitingBox.Close();
			Debug.Log(WWWResult.text);
			if (string.IsNullOrEmpty(WWWResult.error))
			{
				// The reply has the form code*message: "1" means added, "-1" shows the message
				// part, and anything else shows a generic error.
				string[] result = WWWResult.text.Split(new char[]
				{
					'*'
				});
				switch (result[0])
				{
				case "1":
					UguiNoticeBox.Show("已添加到购物车");
					break;
				case "-1":
					UguiMessageBox.Show("提示", result[1], UguiMessageButtonStyle.Ok);
					break;
				default:
					UguiMessageBox.Show("提示", "系统错误", UguiMessageButtonStyle.Ok);
					break;
				}
			}
			else
			{
				UguiMessageBox.Show("提示", "添加失败，请重试");
			}
		});
	}

	
	/// <summary>
	/// Packs this product, its add-on total and text, and the quantity text into a one-item list,
	/// then asks the server for an order code tied to the user and a hashed device id.
	/// </summary>
	public void PayClick()
	{
		List<VIPShopData> shopList = new List<VIPShopData>();
		float zengZhiPrice = 0f;
		string zengZhiText = string.Empty;
		for (int i = 0; i < this.ZengZhiList.childCount; i++)
		{
			if (this.ZengZhiList.GetChild(i).GetComponent<Toggle>().isOn)
			{
				Dropdown dropdown = this.ZengZhiList.GetChild(i).Find("Dropdown").GetComponent<Dropdown>();
				string optionText = dropdown.captionText.text;
				float optionPrice = float.Parse(this.ZengZhiData[i][dropdown.value]);
				zengZhiPrice += optionPrice;
				if (i < this.ZengZhiList.childCount - 1)
				{
					zengZhiText = zengZhiText + optionText + "    ";
				}
				else
				{
					zengZhiText += optionText;
				}
			}
		}
		shopList.Add(new VIPShopData
		{
			Id = this.Id,
			Image = this.MainImage.sprite.texture,
			Price = this.Price,
			ZZPrice = zengZhiPrice,
			ZZText = zengZhiText,
			Name = this.TitleText.text,
			Sum = this.SumInputField.text
		});
		WWWForm form = new WWWForm();
		form.AddField("a", "ordergetcode");
		form.AddField("username", UserDataHelper.User_Name);
		form.AddField("uuid", GlobalClass.MD5Encrypt(GlobalClass.GetDeviceId()));
		WWW www = new WWW(GlobalClass.NetworkApi, form);
		UguiWaitingBox.Show("处理中...", www, delegate(WWW ResultWWW)
		{
			Debug.Log(ResultWWW.text);
			UguiWaitingBox.Close();
			if (string.IsNullOrEmpty(ResultWWW.error))
			{
				string[] result = ResultWWW.text.Split(new char[]
				{
					'*'
				});
				switch (result[0])
				{
				case "-1":
					UguiMessageBox.Show("提示", result[1]);
					break;
				case "1":
					// On success the captured list and the returned code open the order view.
					// Codes other than "1" and "-1" show nothing.
					ItemOrderController.Show(shopList, result[1], false);
					break;
				}
			}
			else
			{
				UguiMessageBox.Show("提示", "服务器连接失败，请重试");
			}
		});
	}

	
	public void SceneBtn_Click()
	{
		// Passes the current product id to ProductController before switching the menu view.
		ProductController.ProductId = this.Id;
		MenuController.Init.SelectPeiDeng();
	}

	
	/// <summary>
	/// Returns the panel to its empty state. The quantity is reset to 1 with the minus button
	/// disabled, matching the lower limit kept by SumChangeBtn.
	/// </summary>
	public void Close()
	{
		this.MainImage.sprite = null;
		GlobalClass.ClearList(this.MinImageList);
		GlobalClass.ClearList(this.ColorList);
		GlobalClass.ClearList(this.ZengZhiList);
		GlobalClass.ClearList(this.IntroduceImageList);
		GlobalClass.ClearList(this.SizeList);
		this.TitleText.text = string.Empty;
		this.PriceText.text = string.Empty;
		this.WeigthText.text = string.Empty;
		this.ServiceText.text = string.Empty;
		this.ShouHouText.text = string.Empty;
		this.IntroduceText.text = string.Empty;
		this.SumInputField.text = "1";
		this.AddBtn.interactable = true;
		this.MinuseBtn.interactable = false;
		this.Panel.SetActive(false);
	}

	
	/// <summary>
	/// Chooses between the two DIY objects by the product file's extension; only an exact ".bluecs"
	/// selects LightDIY. An id not in ProductDictionary leaves both unchanged.
	/// </summary>
	private void HaveLight(string id)
	{
		if (GlobalClass.ProductDictionary.ContainsKey(id))
		{
			ProductData productData = GlobalClass.ProductDictionary[id];
			FileInfo fileInfo = new FileInfo(productData.File_Path);
			if (fileInfo.Extension == ".bluecs")
			{
				this.LightDIY.SetActive(true);
				this.ImageDIY.SetActive(false);
			}
			else
			{
				this.LightDIY.SetActive(false);
				this.ImageDIY.SetActive(true);
			}
		}
	}
}
