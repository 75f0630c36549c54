/*
 * Manages one persistent floating button that opens a web page. CreatFloatingBall builds the
 * canvas only when home.html exists in the brand folder, keeps it across scene loads and stores it
 * in Init; later calls just reactivate it. Clicking the ball slides a background in and then opens
 * the page, and a "Close" message from the page reverses this.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.IO;

public class FloatingController : MonoBehaviour
{
	public static FloatingController Init;
	public DragButton FloatingBall;
	public RectTransform WebViewBackGroud;
    [System.NonSerialized]
	private GameObject WebViewObject;
    public Camera UICamera;

    public static void CreatFloatingBall()
    {
		if (Init == null) {
			string FloatingPath=GlobalClass.GetBrand_FilePath()+"/home.html";
			if(File.Exists(FloatingPath))
			{
				GameObject FloatingBallCanvas =Instantiate (Resources.Load ("FloatingBallCanvas"))as GameObject;
				FloatingBallCanvas.name="FloatingBallCanvas";
				Init=FloatingBallCanvas.GetComponent<FloatingController>();
				string logoPath = GlobalClass.GetBrand_FilePath () + "/Logo.png";
				if (File.Exists (logoPath)) {
					// Replaces the ball's sprite with the brand logo, scaled to 75 by 75.
					Init.FloatingBall.GetComponent<Image> ().sprite = ImageTool.LoadSpritSelfZoomByPath(logoPath,75,75,true,true,false);
				}
				DontDestroyOnLoad (Init.gameObject);
			}
		} else {
			Show ();
		}
    }
	void Awake()
	{
		// For an active prefab, Awake runs inside Instantiate, so the click handler is attached
		// before CreatFloatingBall returns.
		FloatingBall.ButtonClick += new DragButton.ClickEventHandler (Boll_Click);
	}
	public static void Hide ()
	{
		if (Init != null) {
			Init.gameObject.SetActive (false);
		}
	}
	public static void Show ()
	{
		if (Init != null) {
			Init.gameObject.SetActive (true);
		}
	}
	public void Boll_Click ()
	{
		string _path = GlobalClass.GetBrand_FilePath()+"/home.html";
		WebViewBackGroud.gameObject.SetActive (true);
		// The web view is created only after the slide-in finishes, with zero insets on every
		// side.
		WebViewBackGroud.DOLocalMoveY(0f,0.3f,true).OnComplete (()=>{
			WebViewObject = WebViewController.LoadNetUrl (_path, new UniWebViewEdgeInsets (0, 0, 0, 0), OnReceivedMessage, null, OnWebViewShouldClose);
		});
	}

	/// <summary>
	/// 接受前端事件
	/// </summary>
	/// <param name="webView"></param>
	/// <param name="message"></param>
    private void OnReceivedMessage(UniWebView webView, UniWebViewMessage message)
    {
        if (string.Equals(message.path, "Close"))
        {
            Close();
			// Slides the background down by the scaled scene height and deactivates it once it is
			// off screen, so the next click can reuse it.
			WebViewBackGroud.DOLocalMoveY (GlobalClass.GetScaleSceneHeight (), 0.3f, true).OnComplete (()=>{
				WebViewBackGroud.gameObject.SetActive (false);
			});
        }
    }
	/// <summary>
	/// 退出
	/// </summary>
	/// <param name="webView"></param>
	/// <returns></returns>
    private bool OnWebViewShouldClose(UniWebView webView)
    {
        // Answers false to every close query passed on to the web view.
        return false;
    }
	public void Close()
	{
		if (WebViewObject != null) {
			WebViewController.Close (WebViewObject);
		}
	}
}
