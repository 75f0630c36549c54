/*
 * Shows help in a slide-in window, either as an HTML page in a web view or as a UI prefab placed
 * in the window's content area. Both HTML variants load only when the file exists, and they open
 * the web view after the window finishes sliding in. Close shuts the web view, slides the window
 * off and destroys it.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.IO;

public class HelpController : MonoBehaviour
{
	public RectTransform Window;
    public RectTransform Content;
	private GameObject WebViewObject;
	/// <summary>
	/// 加载默认帮助页面Html
	/// </summary>
	public static void HelpShow ()
	{
		string _path = GlobalClass.GetBrand_FilePath()+"/help.html";
		if (File.Exists (_path)) {
			GameObject HelpWindows = Instantiate (Resources.Load ("HelpCanvas")) as GameObject;
			HelpWindows.name = "HelpCanvas";
			HelpWindows.GetComponent<HelpController> ().Window.DOLocalMoveY (0, 0.2f, true).OnComplete (() => {
				// Sizes the web view as a horizontally centred region about as wide as the scaled
				// screen height, below a top bar of 45 units in a 1024 high layout. Example: scale
				// height 1024 and screen 1024 by 768 give _height 768, side insets floor(256/2) =
				// 128 each and top floor(45*768/1024) = 33. Left and right are equal, so their
				// order in the inset constructor doesn't matter.
				float cal = 1024 / UICanvesScaler.GetScaleHeight ();
				int _height = Mathf.FloorToInt (UniWebViewHelper.screenHeight * cal);
				int _right = Mathf.FloorToInt ((UniWebViewHelper.screenWidth - _height) / 2f);
				if(_right<0)
				{
					_right=0;
				}
				int _left = _right;
				int _top = Mathf.FloorToInt (45f * _height / 1024f);
				UniWebViewEdgeInsets _uniWebviewEdgeInset = new UniWebViewEdgeInsets (_top, _right, 0, _left);
				HelpWindows.GetComponent<HelpController> ().WebViewObject = WebViewController.LoadNetUrl (_path, _uniWebviewEdgeInset, null, null, null);
			});
		}
	}
	/// <summary>
	/// 加载服务器帮助HTML
	/// </summary>
	/// <param name="HelpTheme">Help theme.</param>
	public static void HelpShow (string HelpTheme)
	{
		// Same layout as the overload above; only the file location differs.
		string _path = GlobalClass.GetHelp_Path () + "/" + HelpTheme + ".html";
		if (File.Exists (_path)) {
			GameObject HelpWindows = Instantiate (Resources.Load ("HelpCanvas")) as GameObject;
			HelpWindows.name = "HelpCanvas";
			HelpWindows.GetComponent<HelpController> ().Window.DOLocalMoveY (0, 0.2f, true).OnComplete (() => {
				float cal = 1024 / UICanvesScaler.GetScaleHeight ();
				int _height = Mathf.FloorToInt (UniWebViewHelper.screenHeight * cal);
				int _right = Mathf.FloorToInt ((UniWebViewHelper.screenWidth -_height) / 2f);
				if(_right<0)
				{
					_right=0;
				}
				int _left = _right;
				int _top = Mathf.FloorToInt (45f * _height / 1024f);
				UniWebViewEdgeInsets _uniWebviewEdgeInset = new UniWebViewEdgeInsets (_top, _right, 0, _left);
				HelpWindows.GetComponent<HelpController> ().WebViewObject = WebViewController.LoadNetUrl (_path, _uniWebviewEdgeInset, null, null, null);
			});
		}
	}
	/// <summary>
	/// 加载AssetBundle帮助页面
	/// </summary>
	/// <param name="helpTheme">Help theme.</param>
	public static void HelpShowLocal (string helpTheme)
	{
		GameObject HelpWindows = Instantiate (Resources.Load ("HelpCanvas")) as GameObject;
		HelpWindows.name = "HelpCanvas";
		GameObject _go = Instantiate (Resources.Load (helpTheme)) as GameObject;
		// Scrolling is switched off during the slide-in and restored when it completes.
		if (_go.GetComponent<ScrollRect> () != null) {
			_go.GetComponent<ScrollRect> ().enabled = false;
		}
        _go.transform.SetParent(HelpWindows.GetComponent<HelpController>().Content,false);
		// Zero offsets make the prefab's rect match its anchors inside Content.
		_go.GetComponent<RectTransform> ().offsetMax=new Vector2(0,0);
		_go.GetComponent<RectTransform> ().offsetMin=new Vector2(0,0);
		HelpWindows.GetComponent<HelpController> ().Window.DOLocalMoveY (0, 0.2f, true).OnComplete (() => {
			if (_go.GetComponent<ScrollRect> () != null) {
				_go.GetComponent<ScrollRect> ().enabled = true;
			}
		});
	}

	public void Close ()
	{
		WebViewController.Close (WebViewObject);
		Window.DOLocalMoveY (UICanvesScaler.GetScaleHeight (), 0.2f, true).OnComplete (() => {
			Destroy (gameObject);
		});
	}
}
