// Stand-in for the UniWebView plug-in (plain; its scripts build into the app's assembly, as Unity builds them): no browser; it records the URL it loads and reports the load done on the next frame.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UniWebView : MonoBehaviour
{
    public delegate void ReceivedMessageDelegate(UniWebView webView, UniWebViewMessage message);
    public delegate void LoadCompleteDelegate(UniWebView webView, bool success, string errorMessage);
    public delegate bool WebViewShouldCloseDelegate(UniWebView webView);

    public event ReceivedMessageDelegate OnReceivedMessage;
    public event LoadCompleteDelegate OnLoadComplete;
    public event WebViewShouldCloseDelegate OnWebViewShouldClose;

    public UniWebViewEdgeInsets insets = new UniWebViewEdgeInsets(0, 0, 0, 0);
    /// <summary>The last URL loaded (for the Player's tree and tests).</summary>
    public string Url { get; private set; }

    public void Load(string url)
    {
        Url = url;
        EngineHost.Post(() => { if (this != null) OnLoadComplete?.Invoke(this, true, null); });
    }
    public void LoadHTMLString(string html, string baseUrl) => Load(baseUrl);
    public void Show(bool fade, UniWebViewTransitionEdge edge, float duration, Action finished) { }
    public void Hide(bool fade, UniWebViewTransitionEdge edge, float duration, Action finished) { }
    public void SetBackgroundColor(Color color) { }
    public void SetSpinnerLabelText(string text) { }

    /// <summary>Delivers a message from the page, as a link "uniwebview://path?k=v" would.</summary>
    public void ReceiveMessage(string rawUrl) => OnReceivedMessage?.Invoke(this, new UniWebViewMessage(rawUrl));
}

public class UniWebViewMessage
{
    public readonly string rawMessage, scheme, path;
    public readonly Dictionary<string, string> args = new Dictionary<string, string>();

    public UniWebViewMessage(string raw)
    {
        rawMessage = raw;
        var i = raw.IndexOf("://", StringComparison.Ordinal);
        scheme = i < 0 ? "" : raw.Substring(0, i);
        var rest = i < 0 ? raw : raw.Substring(i + 3);
        var q = rest.IndexOf('?');
        path = Uri.UnescapeDataString(q < 0 ? rest : rest.Substring(0, q));
        if (q >= 0)
            foreach (var pair in rest.Substring(q + 1).Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                var kv = pair.Split('=', 2);
                args[Uri.UnescapeDataString(kv[0])] = kv.Length > 1 ? Uri.UnescapeDataString(kv[1]) : "";
            }
    }
}

public class UniWebViewEdgeInsets
{
    public int top, left, bottom, right;
    public UniWebViewEdgeInsets(int top, int left, int bottom, int right) { this.top = top; this.left = left; this.bottom = bottom; this.right = right; }
}

public static class UniWebViewHelper
{
    public static int screenWidth => Screen.width;
    public static int screenHeight => Screen.height;
}
