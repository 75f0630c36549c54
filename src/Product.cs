/*
 * Drives a product catalogue screen: picking a leaf in the tree menu or searching filters
 * GlobalClass.ProductDictionary into a list for the ProductPage, and a click on a list item opens
 * a detail view for that product id. The detail view fills text fields, builds a QR texture from a
 * share URL and creates thumbnail toggles whose names tell ChangeImage which picture to load.
 * SelectData, ProductShareUrl and the static ProductId hold the product shown in the detail view.
 * Share, QR saving, printing, cart and payment all read them, and Back resets them. The class also
 * handles the collection filter, the sliding filter panel and a quantity field kept at 1 or more.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Product : MonoBehaviour {
	[SerializeField]
	public	GameObject	ProductPanelObjcet;
	[SerializeField]
	public	ProductPage	PPage;
	[SerializeField]
	public	GameObject	ProductContent;
	[SerializeField]
	public	Image		ProductImage;
	[SerializeField]
	public	RectTransform	MinImageList;
	[SerializeField]
	public	GameObject	ProductInformation;
	[SerializeField]
	public	RectTransform	ContentBtnList;
	[SerializeField]
	public	RectTransform	FilterPanel;
	[SerializeField]
	public	GameObject		FilterBlocker;
	/// <summary>
	/// Set while a filter panel slide is running so that Show and Hide ignore clicks until the
	/// tween's OnComplete clears it.
	/// </summary>
	private	bool			AnimPlay;
	[SerializeField]
	public	MyTreeView		TreeViewMenu;
	/// <summary>
	/// Written by CreatProductContent and copied to ProductController by SceneBtn_Click.
	/// </summary>
	public	static	string ProductId;
	[SerializeField]
	public	InputField	SelectInputField;
	[SerializeField]
	public	GameObject	QRButton;
	/// <summary>
	/// Last list produced by a menu pick or a successful search, restored when the collection
	/// toggle is switched off.
	/// </summary>
	private	ArrayList	AllItems;
	private	ArrayList	CollectionItems;
	[SerializeField]
	public 	GameObject	PrintListBtn;
	public	bool		ShowCollection = false;
	/// <summary>
	/// Only the first instance to wake is stored, so later instances never replace it.
	/// </summary>
	public	static Product Init;
	/// <summary>
	/// Product shown in the detail view; Back resets it to ProductData.Empty.
	/// </summary>
	private	ProductData SelectData = ProductData.Empty;
	public string	ProductShareUrl	= string.Empty;
	[SerializeField]
	public	GameObject AddBtn;
	[SerializeField]
	public	Button	AddSumBtn;
	[SerializeField]
	public Button	MinuseSumBtn;
	[SerializeField]
	public InputField	SumInputField;
	
	void Awake(){
		if (Init == null) {
			Init = this;
		}
	}
	// Use this for initialization
	void Start () {
		Resources.UnloadUnusedAssets();
		PPage.Item_Click += Product_Click;
		ProductContent.SetActive(false);

		GlobalClass.SetProductMenuAndContent ();
		TreeViewMenu.Initialize (GlobalClass.ProductMenuNodes, "6");

		if(UserDataHelper.Role == "5"){
			ProductInformation.transform.Find("QrCodeImage").gameObject.SetActive(false);
			QRButton.SetActive(false);
			PrintListBtn.SetActive(false);
		}else{
			AddBtn.SetActive(false);
		}
	}
	
	public void MenuStart(MyTreeView Tree){
		StartCoroutine (GetProduct (Tree.FristSelectItemId));
	}
	public void MenuClick(MyTreeView Tree){
		// Nodes that have children start no loading here, so only leaf series fill the list.
		if (!Tree.SelectItem.HaveChild) {
			StartCoroutine(GetProduct(Tree.SelectItem.Data.Id));
		}
	}
	public void Help_Click(){
		HelpController.HelpShow("ProductHelp");
	}

	/// <summary>
	/// Both caches are set to null before SetProductMenuAndContent is called again, then the tree
	/// is rebuilt from the new ProductMenuNodes.
	/// </summary>
	public void UpdateData(){
		GlobalClass.ProductDictionary	= null;
		GlobalClass.ProductMenuNodes	= null;
		GlobalClass.SetProductMenuAndContent ();
		TreeViewMenu.Initialize (GlobalClass.ProductMenuNodes, "6");
	}

	private	void	ClearList(RectTransform List){
		for (int a = 0; a < List.childCount; a++) {
			Destroy(List.GetChild(a).gameObject);
		}
		
		List.DetachChildren ();
		Resources.UnloadUnusedAssets();
	}
	
	/// <summary>
	/// Scans the whole dictionary for an exact ParentId match. AllItems is replaced even when
	/// nothing matches, and the empty-series message shows one frame after the page gets its list.
	/// </summary>
	private IEnumerator GetProduct(string parentid){
		ArrayList products = new ArrayList ();
		foreach (string key in GlobalClass.ProductDictionary.Keys) {
			ProductData data = GlobalClass.ProductDictionary[key];
			if(data.ParentId == parentid){
				products.Add(data);
			}
		}
		AllItems	= products;
		PPage.SetItems (products);
		yield return null;
		if (products.Count == 0) 
			UguiMessageBox.Show("提示","该系列暂无产品",UguiMessageButtonStyle.Ok);
	
	}
	//产品点击
	private	void	Product_Click(Button Btn){
		// The clicked button's name is used as the product id key for the detail view.
		ProductPanelObjcet.gameObject.SetActive (false);
		ProductContent.SetActive (true);
		StartCoroutine (CreatProductContent(Btn.name));
	}
	public	void	SelectProduct(InputField SelectText){
		// An empty search box starts nothing.
		if(SelectText.text != string.Empty){
			StartCoroutine(GetSelectProduct(SelectText.text));
		}
	}

	private IEnumerator GetSelectProduct(string SelectText){
		yield return null;
		ArrayList products = new ArrayList ();
		foreach (string key in GlobalClass.ProductDictionary.Keys) {
			ProductData data = GlobalClass.ProductDictionary[key];
			// Both sides are upper-cased, so the match is a case-insensitive substring test: "ab"
			// matches "XAB-1". When nothing matches, the page and AllItems keep their previous
			// list.
			if(data.Name.ToUpper().Contains(SelectText.ToUpper())){
				products.Add(data);
			}
		}
		if (products.Count == 0)
			UguiMessageBox.Show("提示","没有搜索到符合条件的产品！",UguiMessageButtonStyle.Ok);
		else {
			AllItems	= products;
			PPage.SetItems (products);
		}

		Resources.UnloadUnusedAssets();
	}



	//创建产品内容
	private	IEnumerator CreatProductContent(string id){
		// ProductId is set before the dictionary check, so it holds the id even when the id is
		// unknown and the detail view stays blank.
		ProductId	= id;
		RectTransform Content = ProductContent.GetComponent<RectTransform>();
		yield return null;
		if (GlobalClass.ProductDictionary.ContainsKey (id)) {
			ProductData data = GlobalClass.ProductDictionary[id];
			SelectData = data;
			// The big image stays hidden until a thumbnail toggle runs ChangeImage.
			ProductImage.gameObject.SetActive(false);
			ProductInformation.transform.Find("XilieName").GetComponent<Text>().text = data.ParentName;
			ProductInformation.transform.Find("ProducnName").GetComponent<Text>().text = data.Name;
			ProductInformation.transform.Find("ProductSize").GetComponent<Text>().text = data.Size;
			ProductInformation.transform.Find("Weight").GetComponent<Text>().text = data.Weight;
			ProductInformation.transform.Find("PricePanel/ProductPrice").GetComponent<Text>().text = "￥"+data.Price;
			// The same URL feeds the QR image here and later ShareProduct, SaveQRImage, PrintQR
			// and QRShow's id lookup.
			ProductShareUrl	= GlobalClass.NetworkUrl +  "/front/?a=product&id=" + id+"&brandid="+UserDataHelper.Brand;
			ProductInformation.transform.Find("QrCodeImage").GetComponent<RawImage>().texture = QRTool.CreatQRTextureForString( ProductShareUrl);
			// Thumbnail names form the key ChangeImage parses: "product" for the main image, then
			// "peijian" plus the index and "xiaoguo" plus the index. For example, the third effect
			// image is named "xiaoguo2".
			GameObject mainImageButton = Instantiate(Resources.Load("Prefabs/ProductMinBtn")) as GameObject;
			mainImageButton.name ="product";
			mainImageButton.transform.SetParent(MinImageList);
			mainImageButton.transform.localScale = new Vector3(1,1,1);
			mainImageButton.transform.localPosition = Vector3.zero;
			mainImageButton.GetComponent<ProductMinImage>().ImagePath =data.Image;
			mainImageButton.GetComponent<Toggle>().group = MinImageList.GetComponent<ToggleGroup>();
			mainImageButton.GetComponent<ToggleValueChange>().ValueChange += ChangeImage;
			for(int a =0;a<data.PeiJianList.Count;a++){
				GameObject btn = Instantiate(Resources.Load("Prefabs/ProductContentBtn")) as GameObject;
				btn.name ="peijian"+a.ToString();
				btn.transform.SetParent(MinImageList);
				btn.transform.localScale = new Vector3(1,1,1);
				btn.transform.localPosition = Vector3.zero;
				PeiJian peijian = (PeiJian)SelectData.PeiJianList[a];
				btn.GetComponent<ProductMinImage>().ImagePath =peijian.Image;
				btn.GetComponent<Toggle>().group = MinImageList.GetComponent<ToggleGroup>();
				btn.GetComponent<ToggleValueChange>().ValueChange += ChangeImage;
				
			}
			for(int a =0;a<data.XiaoGuoList.Count;a++){
				GameObject btn = Instantiate(Resources.Load("Prefabs/ProductContentBtn")) as GameObject;
				btn.name ="xiaoguo"+a.ToString();
				btn.transform.SetParent(MinImageList);
				btn.transform.localScale = new Vector3(1,1,1);
				btn.transform.localPosition = Vector3.zero;
				btn.GetComponent<ProductMinImage>().ImagePath =data.XiaoGuoList[a].ToString();
				btn.GetComponent<Toggle>().group = MinImageList.GetComponent<ToggleGroup>();
				btn.GetComponent<ToggleValueChange>().ValueChange += ChangeImage;
			}
			// Switching the main thumbnail on within the toggle group lets its ChangeImage handler
			// show SelectData.BigImage first.
			mainImageButton.GetComponent<Toggle>().isOn = true;
		}
	}
	public	void	SceneBtn_Click(){
		ProductController.ProductId = ProductId;
		MenuController.Init.SelectPeiDeng();
	}
	/// <summary>
	/// Builds a caption from the name and size texts currently shown, leaving out any part that is
	/// empty, and opens the sprite with it.
	/// </summary>
	public	void	XiaoGuoShow_Click(Image effectImage){
		string ProducnName = ProductInformation.transform.Find("ProducnName").GetComponent<Text>().text;
		string ProductSize = ProductInformation.transform.Find("ProductSize").GetComponent<Text>().text;
		string ShowText = string.Empty;
		if (!string.IsNullOrEmpty (ProducnName)) {
			ShowText = "产品编号："+ProducnName +"        ";
		}
		if (!string.IsNullOrEmpty (ProductSize)) {
			ShowText+= "产品尺寸："+ProductSize;
		}
		uguiShowProduct.Show (effectImage.sprite, ShowText);
	}
	
	/// <summary>
	/// The selected toggle is made non-interactive so clicking it again cannot switch it off. It
	/// becomes interactive again when the group turns it off. The index comes from the name:
	/// "peijian3" minus "peijian" gives "3", which selects PeiJianList[3].
	/// </summary>
	public	void	ChangeImage(Toggle Tog){
		if (Tog.isOn) {
			Tog.interactable = false;
			switch(Tog.name){
			case "product":
				ProductInformation.transform.Find("ProducnName").GetComponent<Text>().text = SelectData.Name;
				ProductInformation.transform.Find("ProductSize").GetComponent<Text>().text = SelectData.Size;
				ProductImage.sprite = ImageTool.LoadSpritByPath(SelectData.BigImage);
				ProductImage.gameObject.SetActive(true);
				break;
			default :
				if(Tog.name.Contains("xiaoguo")){
					string result =  Tog.name.Replace("xiaoguo",string.Empty);
					ProductInformation.transform.Find("ProducnName").GetComponent<Text>().text = SelectData.Name;
					ProductInformation.transform.Find("ProductSize").GetComponent<Text>().text = SelectData.Size;
					ProductImage.sprite = ImageTool.LoadSpritByPath(SelectData.XiaoGuoList[int.Parse(result)].ToString());
					ProductImage.gameObject.SetActive(true);
				}
				else if(Tog.name.Contains("peijian")){
					string result =  Tog.name.Replace("peijian",string.Empty);
					PeiJian peijian = (PeiJian)SelectData.PeiJianList[int.Parse(result)];
					ProductInformation.transform.Find("ProducnName").GetComponent<Text>().text = SelectData.Name;
					ProductInformation.transform.Find("ProductSize").GetComponent<Text>().text = SelectData.Size;
					ProductImage.sprite = ImageTool.LoadSpritByPath(peijian.Image);
					ProductImage.gameObject.SetActive(true);
				}
				break;
			}
			Resources.UnloadUnusedAssets();

		}
		else{Tog.interactable = true;}
	}
	//返回按钮
	public	void	Back(){
		// Does nothing unless the detail view is open. Clearing SelectData and ProductShareUrl
		// means later share, QR, print and cart calls see no product.
		if (ProductContent.gameObject.activeSelf) {
			ProductShareUrl		= string.Empty;
			ProductImage.sprite	= null;
			SelectData 	= ProductData.Empty;
			ProductInformation.transform.Find("XilieName").GetComponent<Text>().text = string.Empty;
			ProductInformation.transform.Find("ProducnName").GetComponent<Text>().text = string.Empty;
			ProductInformation.transform.Find("ProductSize").GetComponent<Text>().text = string.Empty;
			ProductInformation.transform.Find("Weight").GetComponent<Text>().text = string.Empty;
			ProductInformation.transform.Find("QrCodeImage").GetComponent<RawImage>().texture = null;
			// Removes the thumbnails CreatProductContent added, so opening another product does
			// not add to the old set.
			GlobalClass.ClearList(MinImageList);
			ProductPanelObjcet.gameObject.SetActive (true);
			ProductContent.SetActive (false);
			Resources.UnloadUnusedAssets();
		}
	}


	public	void	ShowFilterPanel(){
		if(AnimPlay){return;}
		AnimPlay = true;
		FilterPanel.gameObject.SetActive(true);
		FilterBlocker.SetActive(true);
		// Slides to x = -width + 50. For a 400-wide panel that is -350. Hiding slides back to 50
		// and deactivates the panel and blocker only after the slide ends.
		FilterPanel.DOAnchorPosX(-FilterPanel.sizeDelta.x + 50, 0.3f).OnComplete(()=>{
			AnimPlay=false;});
	}
	public	void	HideFilterPanel(){
		if(AnimPlay){return;}
		AnimPlay = true;
		FilterPanel.DOAnchorPosX(50, 0.3f).OnComplete(()=>{
			AnimPlay=false;
			FilterBlocker.SetActive(false);
			FilterPanel.gameObject.SetActive(false);});
	}

	/// <summary>
	/// On turns into a filter over the whole dictionary, not just the current list, keeping ids
	/// found in PPage.CollectionTable. Off hands AllItems back to the page.
	/// </summary>
	public	void	Collection_ValueChange(Toggle Tog){
		ShowCollection = Tog.isOn;
		if (ShowCollection) {
			CollectionItems = new ArrayList();
			foreach (string key in GlobalClass.ProductDictionary.Keys) {
				ProductData data = GlobalClass.ProductDictionary[key];
				if(PPage.CollectionTable.Contains(data.Id)){
					CollectionItems.Add(data);
				}
			}
			PPage.SetItems(CollectionItems);
		} else {	
			PPage.SetItems(AllItems);
		}
	}
	
	public	void	ShareProduct(){
		// Needs a selected product with an image path.
		if(!string.IsNullOrEmpty (SelectData.Image)){
			string ImageString = SelectData.Image;
			ShareController.CreatShare(ProductShareUrl,ImageString);
		}
	}

	public	void	SaveQRImage(){
		// The QR texture is combined with brand and product name, then saved as JPG at quality 100
		// under the product name, with a notice on success and a message box on failure.
		if (!string.IsNullOrEmpty (SelectData.Id)) {
			string ProductName = SelectData.Name;
			CreateImageView.Creat(QRTool.CreatQRTextureForString(ProductShareUrl),UserDataHelper.Brand_Name + "--" + ProductName,(Texture2D texture)=>{
				byte[] bytes = texture.EncodeToJPG(100);
				if(ImageViewer.SaveImage(bytes,ProductName)){
					UguiNoticeBox.Show("二维码保存成功");
				}else{
					UguiMessageBox.Show("提示","二维码保存失败");
				}
			});
		}
	}

	public void QRShow(){
		// Scanned text is used only when it contains NetworkUrl and its id parameter is a known
		// product. The product's name is then put in the search box and searched, so every product
		// whose name contains it is listed.
		QRViewer.Show(ResultText=>{
			if(ResultText.Contains(GlobalClass.NetworkUrl)){
				string paraStr 	= GlobalClass.GetUrlParameter(ResultText,"id");
				if(paraStr != string.Empty && GlobalClass.ProductDictionary.ContainsKey(paraStr)){
					ProductData data = GlobalClass.ProductDictionary[paraStr];
					SelectInputField.text = data.Name;
					StartCoroutine(GetSelectProduct(data.Name));
				}
			}
		});
	}
	public	void	ShowEditProduct(){
		EditProduct.Show(()=>{
			// After editing, the list reloads only when the selected tree item's name equals
			// UserProductPid.
			if(TreeViewMenu.SelectItem.name == GlobalClass.UserProductPid){
				StartCoroutine(GetProduct(GlobalClass.UserProductPid));
			}
		});
	}

	public	void	ASR(InputField CallBackField){
		ASRController.Show(CallBackField);
	}

	public	void	PrintQR(){
		PrintProductController.Show(ProductShareUrl,SelectData.Name,UserDataHelper.Brand_Name,SelectData.Size);
	}

	public	void	PrintListShow(){
		PrintListController.Show();
	}

	/// <summary>
	/// Keeps the quantity at 1 or more. For example, with "2" shown, Minuse gives 1 and disables
	/// the minus button, and Add always enables it again.
	/// </summary>
	public	void	SumChangeBtn(GameObject Btn){
		int num = int.Parse (SumInputField.text);
		switch(Btn.name){
		case "Add":
			num++;
			SumInputField.text = num.ToString();
			MinuseSumBtn.interactable = true;
			break;
		case "Minuse":
			if(num - 1>0){
				num--;
				SumInputField.text = num.ToString();
				AddSumBtn.interactable = true;
			}
			if(num == 1){
				MinuseSumBtn.interactable = false;
			}
			break;
		}
	}

	public	void	SumInputField_EndEdit(){
		int num;
		// A failed TryParse leaves num at 0, so "abc" and "-5" both become 1 with the minus button
		// disabled.
		int.TryParse (SumInputField.text, out num);
		AddSumBtn.interactable = true;
		MinuseSumBtn.interactable = true;
		if (num < 1) {
			num = 1;
			MinuseSumBtn.interactable = false;
		}
		SumInputField.text = num.ToString ();
	}

	public	void	ShowShopCar(){
		ShopCarController.Show ();
	}

	public	void	AddShopCar(){
		// Adds only when the selected id is still in the dictionary, which rules out the reset
		// state after Back.
		if (GlobalClass.ProductDictionary.ContainsKey (SelectData.Id)) {
			ShopCarController.AddElement (SelectData.Id);
		}
	}
	//产品支付
	public	void	PayClick(){
		// Posts the action, user name and MD5 of the device id. The reply is split on '*': "-1"
		// shows parts[1] as a message, "1" opens the order view with the selected id and parts[1],
		// and any other leading value does nothing.
		List<string> Ids = new List<string>();
		Ids.Add (SelectData.Id);
		WWWForm form = new WWWForm ();
		form.AddField ("a","ordergetcode");
		form.AddField ("username",UserDataHelper.User_Name);
		form.AddField ("uuid",GlobalClass.MD5Encrypt (GlobalClass.GetDeviceId ()));
		WWW www = new WWW (GlobalClass.NetworkApi, form);
		UguiWaitingBox.Show ("处理中...", www, (ResultWWW) => {
			Debug.Log(ResultWWW.text);
			UguiWaitingBox.Close ();
			if (string.IsNullOrEmpty (ResultWWW.error)) {
				string[] parts = ResultWWW.text.Split ('*');
				switch (parts [0]) {
				case "-1":
					UguiMessageBox.Show("提示",parts [1]);
					break;
				case "1":
						ItemOrderController.Show(Ids,parts [1]);
					break;
				}
			} else {
				UguiMessageBox.Show ("提示", "服务器连接失败，请重试");
			}
		});
	}

}
