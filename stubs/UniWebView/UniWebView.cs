// Stand-in for the UniWebView plugin's web view component: prints what it loads and shows; a test sends it a
// page's message with SimulateMessage, and the device's back key reaches it (TakeBackKey). Nothing is really
// loaded, so the page and process events are never raised and keep no handlers.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum UniWebViewTransitionEdge
{
    None
}

public class UniWebView : MonoBehaviour
{
    public delegate void MessageReceivedDelegate(UniWebView webView, UniWebViewMessage message);
    public delegate bool ShouldCloseDelegate(UniWebView webView);
    public delegate void PageFinishedDelegate(UniWebView webView, int statusCode, string url);
    public delegate void PageStartedDelegate(UniWebView webView, string url);
    public delegate void WebContentProcessTerminatedDelegate(UniWebView webView);
    public delegate void KeyCodeReceivedDelegate(UniWebView webView, int keyCode);

    public event MessageReceivedDelegate OnMessageReceived;
    public event ShouldCloseDelegate OnShouldClose { add { } remove { } }
    public event PageFinishedDelegate OnPageFinished { add { } remove { } }
    public event PageStartedDelegate OnPageStarted { add { } remove { } }
    public event WebContentProcessTerminatedDelegate OnWebContentProcessTerminated { add { } remove { } }
    public event KeyCodeReceivedDelegate OnKeyCodeReceived;

    public Rect Frame { get; set; }
    public float Alpha { get; set; } = 1f;
    public string Url { get; private set; }

    public void SetZoomEnabled(bool enabled) { }
    public void SetUseWideViewPort(bool use) { }
    public void SetLoadWithOverviewMode(bool overview) { }
    public void SetBackButtonEnabled(bool enabled) { }
    public void SetOpenLinksInExternalBrowser(bool flag) { }

    public void Load(string url, bool skipEncoding)
    {
        Url = url;
        Debug.Log("UniWebView load: " + url);
    }

    public void Show(bool fade, UniWebViewTransitionEdge edge, float duration)
    {
        shown.Remove(this);
        shown.Add(this);
        Debug.Log("UniWebView show");
    }

    // A shown, active view is in front of the game: the device's back key (Escape) reaches the topmost one as key
    // code 4, and the game does not see it.
    private static readonly List<UniWebView> shown = new List<UniWebView>();

    internal static bool TakeBackKey()
    {
        shown.RemoveAll(v => v == null);
        UniWebView front = shown.FindLast(v => v.isActiveAndEnabled);
        if (front != null && front.OnKeyCodeReceived != null) front.OnKeyCodeReceived(front, 4);
        return front != null;
    }

    public void EvaluateJavaScript(string jsString)
    {
        Debug.Log("UniWebView script: " + jsString);
    }

    // What the page would send, raised by a test.
    public void SimulateMessage(string rawMessage)
    {
        if (OnMessageReceived != null) OnMessageReceived(this, new UniWebViewMessage(rawMessage));
    }
}

// A message the page sends by navigating to "uniwebview://path?key=value&...".
public struct UniWebViewMessage
{
    public string RawMessage { get; private set; }
    public string Path { get; private set; }

    public UniWebViewMessage(string rawMessage)
    {
        RawMessage = rawMessage;
        int scheme = rawMessage.IndexOf("://", StringComparison.Ordinal);
        string rest = scheme < 0 ? rawMessage : rawMessage.Substring(scheme + 3);
        int query = rest.IndexOf('?');
        Path = Uri.UnescapeDataString(query < 0 ? rest : rest.Substring(0, query));
    }
}
