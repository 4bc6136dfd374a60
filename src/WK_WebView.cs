/*
 * Shows web pages full-screen in UniWebView views, which are cached per URL and faded in and out
 * over a blocking background image. ShowWebview stores the options object, reuses or creates the
 * view for the URL, and makes it the current one; HideWebview fades that current view out. Page
 * events from every view go to the same handlers, which forward them to the callbacks given to the
 * latest ShowWebview. On devices below Android API level 21, pages open in the external browser
 * instead.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;
using System;

public class WK_WebView : WonderSingletonLazy<WK_WebView> 
{
    UniWebView uniWebView;
    Image blockBackground;
    /// <summary>
    /// Owns every created view, keyed by the URL it was first loaded with. uniWebView points at the
    /// view that is shown, or that was shown last.
    /// </summary>
    Dictionary<string, UniWebView> webViewByUrl = new Dictionary<string, UniWebView>();

    WK_WebViewSetupVO setupVO = new WK_WebViewSetupVO();

    protected override void AwakeSingleton()
    {
        blockBackground = GetComponent<Image>();
    }

    /// <summary>
    /// Zoom, viewport and overview settings are read from setupVO only here, so a cached view keeps
    /// the options that were current when it was created. The view starts at alpha 0 with built-in
    /// back handling off, which leaves the back key to OnKeyCodeRecieved.
    /// </summary>
    void InstantiateNewUniWebView()
    {
        uniWebView = new GameObject("UniWebView").AddComponent<UniWebView>();
        uniWebView.transform.parent = transform;
        uniWebView.SetZoomEnabled(setupVO.setZoomEnabled);
        uniWebView.SetUseWideViewPort(setupVO.setUseWideViewPort);
        uniWebView.SetLoadWithOverviewMode(setupVO.setLoadWithOverviewMode);
        uniWebView.Frame = new Rect(0, 0, Screen.width, Screen.height);
        uniWebView.OnMessageReceived += OnReceivedMessage;
        uniWebView.OnShouldClose += OnWebViewShouldClose;
        uniWebView.OnPageFinished += OnLoadComplete;
        uniWebView.OnPageStarted += OnLoadStarted;
        uniWebView.OnWebContentProcessTerminated += DestroyWebview;
        uniWebView.Alpha = 0;
        uniWebView.SetBackButtonEnabled(false);
        uniWebView.OnKeyCodeReceived += OnKeyCodeRecieved;
    }

    /// <summary>
    /// Called when the web content process dies. Removing the cached entry makes the next
    /// ShowWebview for that URL build a fresh view.
    /// </summary>
    void DestroyWebview(UniWebView _webview)
    {
        string key = string.Empty;
        foreach (var webView in webViewByUrl)
        {
            if(webView.Value == _webview)
            {
                key = webView.Key;
                break;
            }
        }

        Debug.LogError("Process terminated by the ios system, because of memory issues.");
        webViewByUrl.Remove(key);
        OnWebViewShouldClose(_webview);
        Destroy(_webview.gameObject);
    }

    void OnKeyCodeRecieved(UniWebView _webView, int _keyCode)
    {
        // 4 is Android's back key code.
        if(_keyCode == 4)
        {
            HideWebview();
        }
    }

    void OnLoadStarted(UniWebView _webView, string _url)
    {
        Debug.Log("Web View Loading Started: " + _url);
        if(setupVO.OnLoadStartedCallback != null)
        {
            setupVO.OnLoadStartedCallback(_webView, _url);
        }  
    }

    void OnReceivedMessage(UniWebView _webView, UniWebViewMessage _message)
    {
        Debug.Log("Web View Message Received : " + _message.RawMessage);

        // Paths handled here: "close" hides the view, "datacollection_off" opens the privacy page,
        // and "storelink" opens the browser. Any other path reaches OnReceivedMessageCallback only
        // if one is set.
        if (string.Equals(_message.Path, "close"))
        {
            HideWebview();
        }
        else if (string.Equals(_message.Path, "datacollection_off"))
        {
            WK_DataPrivacyManager.Instance.ShowDataPrivacyPage(false);
        }
        else if (_message.Path.StartsWith("storelink"))
        {
            string nameValuePairs = _message.RawMessage.Substring("uniwebview://storelink/?target=".Length);
            Debug.Log("web view storelink = " + nameValuePairs);
            Application.OpenURL("https://" + nameValuePairs);
        }
        else if (setupVO.OnReceivedMessageCallback != null)
        {
            setupVO.OnReceivedMessageCallback(_webView, _message);
            Debug.Log("web view other event = " + _message.RawMessage);
        }
    }

    /// <summary>
    /// Returning false stops UniWebView from closing the view itself, so the view stays cached and
    /// is only faded out.
    /// </summary>
    bool OnWebViewShouldClose(UniWebView _webView)
    {
        Debug.Log("Closing Web View");
        HideWebview();
        return false;
    }

    void OnLoadComplete(UniWebView _webView, int _statusCode, string _errorMessage)
    {
        // Integer division maps 200–299 to 2, e.g. 204/100 = 2 but 404/100 = 4.
        bool loadingSucceeded = _statusCode / 100 == 2;
        if (loadingSucceeded)
        {
            Debug.Log("Web View Loading Complete: " + _webView.Url);
        }
        else
        {
            Debug.LogError("Something wrong in webview loading: " + _errorMessage);
        }

        if (setupVO.OnLoadCompleteCallback != null)
        {
            setupVO.OnLoadCompleteCallback(_webView, _statusCode, _errorMessage);
        }
    }

    public void PreloadWebview(string _url)
    {
        if (!IsUniWebviewSupportedOnCurrentDevice())
        {
            Debug.LogWarning("Uniwebview is not supported on the current device. Preloading is disabled.");
            return;
        }

        // This check is needed because Dictionary.Add throws on a duplicate key.
        if (webViewByUrl.ContainsKey(_url))
        {
            Debug.LogWarning("webview already preloaded: " + _url);
            return;
        }

        // The preloaded view stays hidden, so the current view is kept.
        UniWebView current = uniWebView;
        InstantiateNewUniWebView();
        uniWebView.Load(_url, false);

        webViewByUrl.Add(_url, uniWebView);
        uniWebView = current;
        Debug.Log("preloading webview : " + _url);
    }

    /// <summary>
    /// Replaces setupVO on every call, so callbacks from an earlier call stop firing. Passing null
    /// restores the defaults.
    /// </summary>
    public void ShowWebview(string _url, WK_WebViewSetupVO _setupVO = null)
    {
        if (_setupVO != null)
        {
            setupVO = _setupVO;
        }
        else
        {
            setupVO = new WK_WebViewSetupVO();
        }

        if (!IsUniWebviewSupportedOnCurrentDevice())
        {
            Debug.LogWarning("Uniwebview is not supported on the current device. Open URL in external browser instead.");

            if (setupVO.addParamWhenWebviewNotSupported)
            {
                // Adds the flag with "?" or "&" as needed, e.g. "page?a=1" becomes
                // "page?a=1&webview-unsupported=true".
                _url = _url + (_url.Contains("?") ? "&" : "?") + "webview-unsupported=true";
            }

            Application.OpenURL(_url);
            return;
        }

        if (!webViewByUrl.ContainsKey(_url))
        {
            InstantiateNewUniWebView();
            uniWebView.Load(_url, false);

            webViewByUrl.Add(_url, uniWebView);
            Debug.Log("first time url opened: " + _url);
        }
        else
        {
            uniWebView = webViewByUrl[_url];
            // A cached view may have navigated away. With forceReloadWhenURLMismatches set, it
            // reloads the requested URL; otherwise it just scrolls to the top.
            if (setupVO.forceReloadWhenURLMismatches
                && !string.Equals(uniWebView.Url, _url))
            {
                uniWebView.Load(_url, false);
            }
            else
            {
                uniWebView.EvaluateJavaScript("window.scrollTo(0,0);");
                OnLoadComplete(uniWebView, 200, string.Empty); //script callback because animation may take a while to playback & OnLoadComplete not triggered
            }
        }

        uniWebView.SetOpenLinksInExternalBrowser(setupVO.openLinksInExternalBrowser);

        uniWebView.gameObject.SetActive(true);
        uniWebView.Show(true, UniWebViewTransitionEdge.None, 0.4f);

        blockBackground.enabled = true;
        // The tween's id is the view itself, which lets HideWebview ignore hide requests during
        // this 0.4 s fade-in.
        DOTween.To(() => uniWebView.Alpha, x => uniWebView.Alpha = x, 1, 0.4f).OnComplete(() => {}).SetId(uniWebView);
    }

	public void HideWebview()
	{
        // While any tween with this view as its id is running, including a fade-out already in
        // progress, another hide request does nothing.
        if (DOTween.IsTweening(uniWebView))
            return;

        DOTween.To(() => uniWebView.Alpha, x => uniWebView.Alpha = x, 0, 0.4f).OnComplete(() =>
        {
            if (uniWebView != null)
            {
                uniWebView.gameObject.SetActive(false);
            }
        }).SetId(uniWebView);

        // The hide callback and the background disable happen at once, before the fade-out
        // completes.
        if (setupVO.OnWebviewHideCallback != null)
        {
            setupVO.OnWebviewHideCallback(uniWebView);
        }

        blockBackground.enabled = false;
	}

    private bool IsUniWebviewSupportedOnCurrentDevice()
    {
        return WK_Helper.Instance.GetAndroidAPILevel() >= 21;
    }

    /// <summary>
    /// Options for one ShowWebview call. The first three take effect only when a view is created.
    /// </summary>
    public class WK_WebViewSetupVO
    {
        public bool setZoomEnabled = true;
        public bool setUseWideViewPort = true;
        public bool setLoadWithOverviewMode = false;
        public bool openLinksInExternalBrowser = true;
        public bool showIOSToolbar = false;
        public bool addParamWhenWebviewNotSupported = true;
        public bool forceReloadWhenURLMismatches = false;

        public Action<UniWebView, UniWebViewMessage> OnReceivedMessageCallback;
        public Action<UniWebView, int, string> OnLoadCompleteCallback;
        public Action<UniWebView, string> OnLoadStartedCallback;
        public Action<UniWebView> OnWebviewHideCallback;
    }
}
