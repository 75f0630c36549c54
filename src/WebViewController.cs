using UnityEngine;
using UnityEngine.UI;
using System;


public class WebViewController : MonoBehaviour
{

    /// <summary>
    /// 网页加载
    /// </summary>
    /// <param name="Url"></param>
    /// <param name="Insets"></param>
    /// <param name="ReceivedMessage"></param>
    /// <param name="LoadComplete"></param>
    /// <param name="WebViewShouldClose"></param>
    /// <returns></returns>
    public static GameObject LoadNetUrl(string Url, UniWebViewEdgeInsets Insets, UniWebView.ReceivedMessageDelegate ReceivedMessage, UniWebView.LoadCompleteDelegate LoadComplete, UniWebView.WebViewShouldCloseDelegate WebViewShouldClose)
    {
        GameObject WebViewCanvas = Instantiate(Resources.Load("UniWebViewObject")) as GameObject;
        // Any exception during setup is caught, and the partly configured object is still
        // returned.
        try
        {
            WebViewCanvas.GetComponent<UniWebView>().insets = Insets == null ? new UniWebViewEdgeInsets(0, 0, 0, 0) : Insets;
            if (ReceivedMessage != null)
            {
                WebViewCanvas.GetComponent<UniWebView>().OnReceivedMessage += ReceivedMessage;
            }
            if (LoadComplete != null)
            {
                WebViewCanvas.GetComponent<UniWebView>().OnLoadComplete += LoadComplete;
            }
            if (WebViewShouldClose != null)
            {
                WebViewCanvas.GetComponent<UniWebView>().OnWebViewShouldClose += WebViewShouldClose;
            }
            WebViewCanvas.GetComponent<UniWebView>().SetBackgroundColor(Color.clear);
            WebViewCanvas.transform.position = new Vector3(0, 0, 0);
            if(Url.Contains("http"))
            {
                WebViewCanvas.GetComponent<UniWebView>().Load(Url.Replace(" ", "%20"));
            }
            else
            {
                WebViewCanvas.GetComponent<UniWebView>().Load("file://" + Url.Replace(" ", "%20"));//Windows系统，没有file:///的话文件名有空格会报错，Mac直接不显示了
            }
        }
        catch
        {
        }
        return WebViewCanvas;

    }
    /// <summary>
    /// 网络地址转载
    /// </summary>
    /// <param name="webview"></param>
    /// <param name="Url"></param>
    public static void LoadNetUrl(GameObject webview,string Url)
    {
        // Navigates an existing view with the same http-or-file rule and space escaping, leaving
        // its callbacks and insets as they were.
        if(Url.Contains("http"))
        {
            webview.GetComponent<UniWebView>().Load(Url.Replace(" ","%20"));
        }
        else
        {
            webview.GetComponent<UniWebView>().Load("file://" + Url.Replace(" ", "%20"));//Windows系统，没有file:///的话文件名有空格会报错，Mac直接不显示了
        }
    }

    /// <summary>
    /// 网页加载(带加载提示文字)
    /// </summary>
    /// <param name="Url"></param>
    /// <param name="Insets"></param>
    /// <param name="SpinnerLabelText"></param>
    /// <param name="ReceivedMessage"></param>
    /// <param name="LoadComplete"></param>
    /// <param name="WebViewShouldClose"></param>
    /// <returns></returns>
    public static GameObject LoadNetUrl(string Url, UniWebViewEdgeInsets Insets, string SpinnerLabelText, UniWebView.ReceivedMessageDelegate ReceivedMessage, UniWebView.LoadCompleteDelegate LoadComplete, UniWebView.WebViewShouldCloseDelegate WebViewShouldClose)
    {
        GameObject WebViewCanvas = Instantiate(Resources.Load("UniWebViewObject")) as GameObject;
        try
        {

            WebViewCanvas.GetComponent<UniWebView>().insets = Insets == null ? new UniWebViewEdgeInsets(0, 0, 0, 0) : Insets;
            if (ReceivedMessage != null)
            {
                WebViewCanvas.GetComponent<UniWebView>().OnReceivedMessage += ReceivedMessage;
            }
            if (LoadComplete != null)
            {
                WebViewCanvas.GetComponent<UniWebView>().OnLoadComplete += LoadComplete;
            }
            if (WebViewShouldClose != null)
            {
                WebViewCanvas.GetComponent<UniWebView>().OnWebViewShouldClose += WebViewShouldClose;
            }
            // The spinner text is set before Load so that it applies to this load.
            WebViewCanvas.GetComponent<UniWebView>().SetSpinnerLabelText(SpinnerLabelText);
            WebViewCanvas.GetComponent<UniWebView>().SetBackgroundColor(Color.clear);
            WebViewCanvas.transform.position = new Vector3(0, 0, 0);
            if (Url.Contains("http"))
            {
                WebViewCanvas.GetComponent<UniWebView>().Load(Url.Replace(" ", "%20"));
            }
            else
            {
                WebViewCanvas.GetComponent<UniWebView>().Load("file://" + Url.Replace(" ", "%20"));//Windows系统，没有file:///的话文件名有空格会报错，Mac直接不显示了
            }
        }
        catch
        {
        }
        
        return WebViewCanvas;
    }

    /// <summary>
    /// 关闭网页
    /// </summary>
    /// <param name="WebviewObject"></param>
    public static void Close(GameObject WebviewObject)
    {

        // A null argument is ignored; otherwise the UniWebView component is destroyed first, then
        // its GameObject.
        if (WebviewObject != null)
        {
            Destroy(WebviewObject.GetComponent<UniWebView>());
            Destroy(WebviewObject);
        }
    }

}
