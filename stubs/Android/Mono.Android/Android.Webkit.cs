// Stand-in for the Android.Webkit namespace of Mono.Android: there is no browser engine, so a WebView records
// the URLs it is asked to load (and its back list, settings and clients); CookieManager records its settings.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.Webkit
{
    public interface IWebResourceRequest : IJavaObject
    {
        Net.Uri Url { get; }
    }

    public interface IDownloadListener : IJavaObject
    {
        void OnDownloadStart(string url, string userAgent, string contentDisposition, string mimetype, long contentLength);
    }

    public class WebSettings : Java.Lang.Object
    {
        public bool JavaScriptEnabled { get; set; }

        public bool DomStorageEnabled { get; set; }

        public bool LoadWithOverviewMode { get; set; }

        public bool UseWideViewPort { get; set; }

        public bool JavaScriptCanOpenWindowsAutomatically { get; set; }

        public bool SavePassword { get; set; }

        public bool SaveFormData { get; set; }

        public bool AppCacheEnabled { get; private set; }

        public bool SupportsMultipleWindows { get; private set; }

        public string UserAgentString { get; set; } = "Mozilla/5.0 (Linux; Android 10; wv) AppleWebKit/537.36 (KHTML, like Gecko) Version/4.0 Chrome/80.0 Mobile Safari/537.36";

        public void SetAppCacheEnabled(bool flag) => AppCacheEnabled = flag;

        public void SetSupportMultipleWindows(bool support) => SupportsMultipleWindows = support;
    }

    public class WebView : ViewGroup
    {
        private const string HistoryKey = "WebView.History";
        private readonly List<string> history = new List<string>();

        public WebView(Context context) : base(context)
        {
        }

        public WebSettings Settings { get; } = new WebSettings();

        /// <summary>The URL last loaded, or null.</summary>
        public string Url => history.LastOrDefault();

        /// <summary>Every URL the app asked to load, oldest first (LoadUrl, Reload, GoBack's target).</summary>
        public IList<string> LoadedUrls { get; } = new List<string>();

        public bool IsPaused { get; private set; }

        public bool AreTimersPaused { get; private set; }

        public bool IsDestroyed { get; private set; }

        public WebViewClient WebViewClient { get; private set; }

        public WebChromeClient WebChromeClient { get; private set; }

        public IDownloadListener DownloadListener { get; private set; }

        public void SetWebViewClient(WebViewClient client) => WebViewClient = client;

        public void SetWebChromeClient(WebChromeClient client) => WebChromeClient = client;

        public void SetDownloadListener(IDownloadListener listener) => DownloadListener = listener;

        public void LoadUrl(string url)
        {
            // No page is loaded in this stub, so the WebViewClient and WebChromeClient are never
            // called back (no OnPageFinished or OnProgressChanged), unlike Android.
            history.Add(url);
            LoadedUrls.Add(url);
        }

        public void Reload()
        {
            if (Url != null)
            {
                LoadedUrls.Add(Url);
            }
        }

        public void StopLoading()
        {
        }

        public bool CanGoBack() => history.Count > 1;

        public void GoBack()
        {
            if (CanGoBack())
            {
                history.RemoveAt(history.Count - 1);
                LoadedUrls.Add(Url);
            }
        }

        public void OnPause() => IsPaused = true;

        public void OnResume() => IsPaused = false;

        public void PauseTimers() => AreTimersPaused = true;

        public void ResumeTimers() => AreTimersPaused = false;

        public void Destroy() => IsDestroyed = true;

        public void SaveState(Bundle outState) => outState.PutString(HistoryKey, string.Join("\n", history));

        public void RestoreState(Bundle inState)
        {
            var saved = inState.GetString(HistoryKey);
            if (!string.IsNullOrEmpty(saved))
            {
                history.Clear();
                history.AddRange(saved.Split('\n'));
            }
        }

        public class WebViewTransport : Java.Lang.Object
        {
            public WebView WebView { get; set; }
        }
    }

    public class WebViewClient : Java.Lang.Object
    {
        public virtual bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request) => false;

        public virtual void OnPageFinished(WebView view, string url)
        {
        }
    }

    public class WebChromeClient : Java.Lang.Object
    {
        public interface ICustomViewCallback : IJavaObject
        {
            void OnCustomViewHidden();
        }

        public virtual bool OnCreateWindow(WebView view, bool isDialog, bool isUserGesture, Message resultMsg) => false;

        public virtual void OnShowCustomView(View view, ICustomViewCallback callback)
        {
        }

        public virtual void OnHideCustomView()
        {
        }

        public virtual void OnProgressChanged(WebView view, int newProgress)
        {
        }
    }

    /// <summary>Records the cookie settings; no page is loaded, so no cookie is ever set.</summary>
    public class CookieManager : Java.Lang.Object
    {
        public static CookieManager Instance { get; } = new CookieManager();

        public bool AcceptCookie { get; private set; }

        public bool AcceptThirdPartyCookies { get; private set; }

        public void SetAcceptCookie(bool accept) => AcceptCookie = accept;

        /// <summary>
        /// The WebView argument is ignored in this stub: one setting is shared by every WebView,
        /// while Android keeps the setting for each WebView separately.
        /// </summary>
        public void SetAcceptThirdPartyCookies(WebView webview, bool accept) => AcceptThirdPartyCookies = accept;

        public string GetCookie(string url) => null;
    }

    public static class URLUtil
    {
        /// <summary>The file name a download would get: the Content-Disposition's filename, else the URL's last
        /// path segment, else "downloadfile", with ".bin" when it has no extension.</summary>
        public static string GuessFileName(string url, string contentDisposition, string mimeType)
        {
            string name = null;
            var marker = contentDisposition?.IndexOf("filename=", StringComparison.OrdinalIgnoreCase) ?? -1;
            if (marker >= 0)
            {
                name = contentDisposition.Substring(marker + 9).Split(';')[0].Trim().Trim('"');
            }

            if (string.IsNullOrEmpty(name))
            {
                var path = url.Split('?', '#')[0];
                name = path.Substring(path.LastIndexOf('/') + 1);
            }

            if (string.IsNullOrEmpty(name))
            {
                name = "downloadfile";
            }

            // mimeType is ignored in this stub; Android's guessFileName takes the extension from
            // the MIME type, for example .html for text/html, and uses .bin only when none is
            // known.
            return name.Contains('.') ? name : name + ".bin";
        }
    }
}
