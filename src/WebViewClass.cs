/*
 * Manages one UniWebView at a time, spawned from the WebViewProfer prefab with the configured
 * Insets and kept in WebViewObject. LoadUrl fetches a page through WWW in a coroutine and hands
 * its text to LoadHTMLString. The LoadNetUrl overloads pass the URL straight to Load and also
 * refuse page-initiated closing. Each load first destroys any existing view via Close, then
 * subscribes to the new view's message and load-complete events and forwards them to this class's
 * own ReceivedMessage and LoadComplete events. Hide and Show toggle visibility and record it in
 * IsHide.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking;
using UnityEngine.UI;




public class WebViewClass : MonoBehaviour
{
    public  GameObject WebViewProfer;
    /// <summary>
    /// NonSerialized keeps the runtime instance out of Unity serialization, so it starts null in
    /// each session.
    /// </summary>
    [NonSerialized]
    public GameObject WebViewObject;
    public UniWebViewEdgeInsets Insets;

    /// <summary>
    /// The first instance to wake becomes the static UserWebView; later ones do not replace it.
    /// </summary>
    public static WebViewClass UserWebView;
    public bool IsHide = false;
    
    void Awake()
    {
        if (UserWebView == null)
        {
            UserWebView = this;
        }
    }


    public delegate void LoadCompleteEventHandler(bool success, string errorMessage);//页面加载完成的事件委托
    public event LoadCompleteEventHandler LoadComplete;//页面加载完成的事件
    

    public delegate void ReceivedMessageEventHandler(UniWebViewMessage message);//接收到UnityWebview信息的事件委托
    public event ReceivedMessageEventHandler ReceivedMessage;//接收到UnityWebview信息的事件

    /// <summary>
    ///    显示本地Webview页面
    /// </summary>
    /// <param name="htmlPath">界面地址</param>
	public void LoadUrl(string htmlPath)
    {
        // Both branches build the view the same way; the else branch first destroys the previous
        // view, so only one view exists at a time.
        if (WebViewObject == null)
        {
            GameObject WebViewCanvas = Instantiate<GameObject>(WebViewProfer);
            WebViewCanvas.GetComponent<UniWebView>().insets = Insets;
            // Handlers are attached right after instantiation, before the page load below starts,
            // so that load reports through them.
            WebViewCanvas.GetComponent<UniWebView>().OnReceivedMessage += OnReceivedMessage;
            WebViewCanvas.GetComponent<UniWebView>().OnLoadComplete += OnLoadComplete;
            WebViewCanvas.transform.position = new Vector3(0, 0, 0);
            WebViewObject = WebViewCanvas;
            // The page text arrives asynchronously; the view shows nothing until the coroutine
            // passes the text to LoadHTMLString.
            StartCoroutine(GetHtmlString(htmlPath));
        }
        else
        {

            Close();

            GameObject WebViewCanvas = Instantiate<GameObject>(WebViewProfer);
            WebViewCanvas.GetComponent<UniWebView>().insets = Insets;
            WebViewCanvas.GetComponent<UniWebView>().OnReceivedMessage += OnReceivedMessage;
            WebViewCanvas.GetComponent<UniWebView>().OnLoadComplete += OnLoadComplete;
            WebViewCanvas.transform.position = new Vector3(0, 0, 0);
            WebViewObject = WebViewCanvas;
            StartCoroutine(GetHtmlString(htmlPath));
        }

    }

    /// <summary>
    ///    显示网络页面
    /// </summary>
    /// <param name="Url">页面地址</param>
    public void LoadNetUrl(string Url)
    {
        if (WebViewObject == null)
        {
            GameObject WebViewCanvas = Instantiate<GameObject>(WebViewProfer);
            WebViewCanvas.GetComponent<UniWebView>().insets = Insets;
            WebViewCanvas.GetComponent<UniWebView>().OnReceivedMessage += OnReceivedMessage;
            WebViewCanvas.GetComponent<UniWebView>().OnLoadComplete += OnLoadComplete;
            // Network views also register OnWebViewShouldClose, which returns false.
            WebViewCanvas.GetComponent<UniWebView>().OnWebViewShouldClose += OnWebViewShouldClose;
            WebViewCanvas.transform.position = new Vector3(0, 0, 0);
            WebViewObject = WebViewCanvas;
            WebViewCanvas.GetComponent<UniWebView>().Load(Url);
        }
        else
        {
            Close();

            GameObject WebViewCanvas = Instantiate<GameObject>(WebViewProfer);
            WebViewCanvas.GetComponent<UniWebView>().insets = Insets;
            WebViewCanvas.GetComponent<UniWebView>().OnReceivedMessage += OnReceivedMessage;
            WebViewCanvas.GetComponent<UniWebView>().OnLoadComplete += OnLoadComplete;
            WebViewCanvas.GetComponent<UniWebView>().OnWebViewShouldClose += OnWebViewShouldClose;
            WebViewCanvas.transform.position = new Vector3(0, 0, 0);
            WebViewObject = WebViewCanvas;
            WebViewCanvas.GetComponent<UniWebView>().Load(Url);

        }
    }
    /// <summary>
    ///    显示网络页面
    /// </summary>
    /// <param name="Url">页面地址</param>
    /// <param name="SpinnerLabelText">加载提示文字</param>
    public void LoadNetUrl(string Url, string SpinnerLabelText)
    {
        if (WebViewObject == null)
        {
            GameObject WebViewCanvas = Instantiate<GameObject>(WebViewProfer);
            // The spinner text is set before Load so that it shows during this load.
            WebViewCanvas.GetComponent<UniWebView>().SetSpinnerLabelText(SpinnerLabelText);
            WebViewCanvas.GetComponent<UniWebView>().insets = Insets;
            WebViewCanvas.GetComponent<UniWebView>().OnReceivedMessage += OnReceivedMessage;
            WebViewCanvas.GetComponent<UniWebView>().OnLoadComplete += OnLoadComplete;
            WebViewCanvas.GetComponent<UniWebView>().OnWebViewShouldClose += OnWebViewShouldClose;
            WebViewCanvas.transform.position = new Vector3(0, 0, 0);
            WebViewObject = WebViewCanvas;
            WebViewCanvas.GetComponent<UniWebView>().Load(Url);
        }
        else
        {
            Close();

            GameObject WebViewCanvas = Instantiate<GameObject>(WebViewProfer);
            WebViewCanvas.GetComponent<UniWebView>().SetSpinnerLabelText(SpinnerLabelText);
            WebViewCanvas.GetComponent<UniWebView>().insets = Insets;
            WebViewCanvas.GetComponent<UniWebView>().OnReceivedMessage += OnReceivedMessage;
            WebViewCanvas.GetComponent<UniWebView>().OnLoadComplete += OnLoadComplete;
            WebViewCanvas.GetComponent<UniWebView>().OnWebViewShouldClose += OnWebViewShouldClose;
            WebViewCanvas.transform.position = new Vector3(0, 0, 0);
            WebViewObject = WebViewCanvas;
            WebViewCanvas.GetComponent<UniWebView>().Load(Url);

        }
    }


    //接收网页发送过来的信息
    private void OnReceivedMessage(UniWebView webView, UniWebViewMessage message)
    {
        // Only the message is forwarded and the webView argument is dropped; with no subscribers,
        // the message is ignored.
        if (ReceivedMessage != null)
        {
            ReceivedMessage(message);
        }
    }
    /// <summary>
    /// 加载完成
    /// </summary>
    /// <param name="webView"></param>
    /// <param name="success"></param>
    /// <param name="errorMessage"></param>
    private void OnLoadComplete(UniWebView webView, bool success, string errorMessage)
    {
        // Forwards the success flag and error text; with no subscribers, completion is ignored.
        if (LoadComplete != null)
        {
            LoadComplete(success, errorMessage);
        }
    }
    
    /// <summary>
    /// 是否允许关闭页面
    /// </summary>
    /// <param name="webView"></param>
    /// <returns></returns>
    private  bool OnWebViewShouldClose(UniWebView webView)
    {
        // Returning false refuses the page's own request to close, leaving removal to Close.
        return false;
    }

    //关闭Webview

    public void Close()
    {

        if (WebViewObject != null)
        {
            // The component is destroyed before its GameObject, and WebViewObject is cleared at
            // once so the next load creates a fresh view.
            Destroy(WebViewObject.GetComponent<UniWebView>());
            Destroy(WebViewObject);
            WebViewObject = null;
        }


    }
    //隐藏Webview

    public void Hide()
    {
        // Does nothing when no view exists, so IsHide is then left unchanged.
        if (WebViewObject != null)
        {
            WebViewObject.GetComponent<UniWebView>().Hide(false, UniWebViewTransitionEdge.None, 0.4f, null);
            IsHide = true;
        }
    }

    //显示Webview

    public void Show()
    {
        if (WebViewObject != null)
        {
            WebViewObject.GetComponent<UniWebView>().Show(false, UniWebViewTransitionEdge.None, 0.4f, null);
            IsHide = false;
        }
    }

    /// <summary>
	/// 协程加载网页
	/// </summary>
	/// <param name="path">网页地址</param>
	/// <returns></returns>
	IEnumerator GetHtmlString(string path)
    {
        // The using block disposes the WWW after its text has been handed over.
        using (WWW load = new WWW(path))
        {
            yield return load;
            if (load.isDone)
            {

                // Loads into whichever view WebViewObject holds when the download finishes, with
                // an empty base URL.
                WebViewObject.GetComponent<UniWebView>().LoadHTMLString(load.text, string.Empty);
            }
        }
    }

}
