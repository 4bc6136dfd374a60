// Stand-in for the UniWebView plugin's web view component: prints what it loads and shows; the host or a test
// raises its events through the Simulate methods.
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
    public event ShouldCloseDelegate OnShouldClose;
    public event PageFinishedDelegate OnPageFinished;
    public event PageStartedDelegate OnPageStarted;
    public event WebContentProcessTerminatedDelegate OnWebContentProcessTerminated;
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
        if (front != null) front.SimulateKeyCode(4);
        return front != null;
    }

    public void EvaluateJavaScript(string jsString)
    {
        Debug.Log("UniWebView script: " + jsString);
    }

    // What the page or the device would cause, raised by the host or a test.
    public void SimulateMessage(string rawMessage)
    {
        if (OnMessageReceived != null) OnMessageReceived(this, new UniWebViewMessage(rawMessage));
    }

    public void SimulatePageStarted(string url)
    {
        if (OnPageStarted != null) OnPageStarted(this, url);
    }

    public void SimulatePageFinished(int statusCode, string url)
    {
        if (OnPageFinished != null) OnPageFinished(this, statusCode, url);
    }

    public bool SimulateShouldClose()
    {
        return OnShouldClose == null || OnShouldClose(this);
    }

    public void SimulateKeyCode(int keyCode)
    {
        if (OnKeyCodeReceived != null) OnKeyCodeReceived(this, keyCode);
    }

    public void SimulateProcessTerminated()
    {
        if (OnWebContentProcessTerminated != null) OnWebContentProcessTerminated(this);
    }
}

// A message the page sends by navigating to "uniwebview://path?key=value&...".
public struct UniWebViewMessage
{
    public string RawMessage { get; private set; }
    public string Path { get; private set; }
    public Dictionary<string, string> Args { get; private set; }

    public UniWebViewMessage(string rawMessage)
    {
        RawMessage = rawMessage;
        Args = new Dictionary<string, string>();
        int scheme = rawMessage.IndexOf("://", StringComparison.Ordinal);
        string rest = scheme < 0 ? rawMessage : rawMessage.Substring(scheme + 3);
        int query = rest.IndexOf('?');
        Path = Uri.UnescapeDataString(query < 0 ? rest : rest.Substring(0, query));
        if (query < 0) return;
        foreach (string pair in rest.Substring(query + 1).Split('&'))
        {
            if (pair.Length == 0) continue;
            int eq = pair.IndexOf('=');
            string key = Uri.UnescapeDataString(eq < 0 ? pair : pair.Substring(0, eq));
            Args[key] = eq < 0 ? "" : Uri.UnescapeDataString(pair.Substring(eq + 1));
        }
    }
}
