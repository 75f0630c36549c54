/*
 * Builds a QR code for the open scene and shows, saves or prints it. Start combines a fixed
 * address, the scene name, and the user name DES-encrypted with the first 8 characters of the
 * scene name's MD5, then renders the result into QRImage. Show and CloseQRCode slide QRPanel in
 * and out with DOTween, deactivating QRWindows only after the closing tween ends. SaveQRCode and
 * PrintQR both render a share image from qrtext plus the scene's style and type.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class QRController : MonoBehaviour
{
	const string URL = "http://app.scenes.example/api/index.php?m=scene&a=getSc&sceneid=";
	[Header("二维码UI")]
	public RectTransform QRWindows;
	public RectTransform QRPanel;
	public RawImage QRImage;
	string qrtext;
	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start()
	{
		string KeyStr = GlobalClass.MD5Encrypt (GlobalClass.OpenSceneName).Substring (0, 8);
		qrtext = URL + GlobalClass.OpenSceneName +"&uid="+GlobalClass.DESEnCodePHP(UserDataHelper.User_Name,KeyStr);
		QRImage.texture = QRTool.CreatQRTextureForString (qrtext,1);
	}
	/// <summary>
	/// Show this instance.
	/// </summary>
	public void Show(){
		QRWindows.gameObject.SetActive (true);
		QRPanel.DOAnchorPosX(0,0.3f);
	}
	/// <summary>
	/// 关闭二维码视图
	/// </summary>
	public void CloseQRCode(){
		QRPanel.DOAnchorPosX (-1000, 0.3f).OnComplete(()=>{
			QRWindows.gameObject.SetActive(false);
		});
	}
	/// <summary>
	/// 保存二维码
	/// </summary>
	public void SaveQRCode(){
		// Nothing happens when no scene is open.
		if(GlobalClass.OpenSceneName!=null){
			Debug.Log (GlobalClass.OpenSceneName);
			string ScenenNumber = GlobalClass.OpenSceneName;
			// GetSceneStyleAndType must return at least two entries: style first, then product
			// type.
			string[] list = DataHelper.GetSceneStyleAndType (ScenenNumber);
			string sceneStyle = list [0];
			string productType= list [1];
			CreatPrint.CreatSceneShare (qrtext,ScenenNumber,sceneStyle,productType, delegate(Texture2D texture) {
				//把二维码保存成jpg
				byte[] bytes = texture.EncodeToJPG (100);
				// The JPEG at quality 100 is saved under the scene name, and the result selects
				// the notice or the error box.
				if (ImageViewer.SaveImage (bytes, ScenenNumber)) {
					//弹出保存成功的提示
					UguiNoticeBox.Show ("二维码保存成功");
				} else {
					//弹出保存失败的提示
					UguiMessageBox.Show ("提示" ,"二维码保存失败");
				}
			});
		}
	}
	
	public void PrintQR(){
		if(GlobalClass.OpenSceneName!=null){
			string ScenenNumber = GlobalClass.OpenSceneName;
			string[] list = DataHelper.GetSceneStyleAndType (ScenenNumber);
			string sceneStyle = list [0];
			string productType= list [1];
			CreatPrint.CreatSceneShare (qrtext,ScenenNumber,sceneStyle,productType, delegate(Texture2D texture) {
				// The share image is scaled to 384 by 384 before going to the Bluetooth print
				// view.
				BlueToothPrintController.Show (ImageTool.ZoomTextureByTexture(texture,384,384,false,false));
			});
		}
	}
    
}
