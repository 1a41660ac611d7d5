/*
 * Hosts an in-app browser screen: a toolbar that shows either the page's scheme and host or a
 * referrer and title line, a progress bar, pull-to-refresh, an overflow menu and a WebView set up
 * for cookies, JavaScript and popup windows. InitializeOnce depends on the views that
 * InitializeView looks up and stores in the activity's properties. Three helper classes hold a
 * back-reference to the activity and work on those views: the view client decides which URLs stay
 * in the WebView and sends the rest to native apps, the Play Store or a Custom Tab. The chrome
 * client creates the popup WebView, handles fullscreen views and drives the progress bar. The
 * download listener queues files with the system DownloadManager. PopWebView is state shared by
 * all of them: the chrome client creates it, and back press, a first-party navigation, a
 * login-success page or OnDestroy remove it.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Android.Widget;

using AndroidX.Browser.CustomTabs;
using AndroidX.SwipeRefreshLayout.Widget;

using Google.Android.Material.AppBar;

using Java.Lang;

using Shared.Android.Infrastructure.Navigation;
using Shared.Android.Infrastructure.Utilities;
using Shared.Core.Infrastructure;
using Shared.Core.Infrastructure.DataStore;
using Shared.Core.Infrastructure.Extensions;
using Shared.Core.Infrastructure.Localization;
using Shared.Core.Infrastructure.Navigation;
using Shared.Core.Infrastructure.Screen;
using Shared.Core.Infrastructure.Settings;
using Shared.Core.Infrastructure.URLs;
using Shared.Core.ViewModels;

using Uri = Android.Net.Uri;

namespace Shared.Android.Views
{
    /// <summary>
    /// Orientation and ScreenSize changes are handled in place rather than by recreating the
    /// activity, so the WebView and its page survive rotation; SingleTop reuses an instance already
    /// on top, and ChromeActivity is the Up target.
    /// </summary>
    [Activity(Label = "WebContentActivity", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize, LaunchMode = LaunchMode.SingleTop, ParentActivity = typeof(ChromeActivity))]
    public class WebContentActivity : BaseActivity<WebContentViewModel>
    {
        /// <summary>
        /// FrameLayout that both the popup WebView and any fullscreen custom view are added to as
        /// full-size overlays.
        /// </summary>
        internal FrameLayout ChromeLayout { get; set; }

        /// <summary>
        /// Hidden while a fullscreen custom view is showing and made visible again when it is
        /// hidden.
        /// </summary>
        internal LinearLayout ContentLayout { get; set; }

        internal AppBarLayout AppBar { get; set; }

        internal TextView UrlTextView { get; set; }

        internal ImageView ConnectionSecurityImageView { get; set; }

        internal ProgressBar ProgressBar { get; set; }

        internal SwipeRefreshLayout SwipeRefreshLayout { get; set; }

        internal WebView WebView { get; set; }

        /// <summary>
        /// Popup window created by InAppWebChromeClient.OnCreateWindow; null when no popup is open,
        /// which is how back press and the view client decide whether there is one to close.
        /// </summary>
        internal WebView PopWebView { get; set; }

        internal ImageButton MoreActionsButton { get; set; }

        /// <summary>
        /// Set only while still null, so it keeps the first URL this activity loaded.
        /// </summary>
        internal string InitialUrl { get; set; }

        protected override bool WindowNoTitle
        {
            get
            {
                return true;
            }
        }

        protected override void InitializeView(Bundle savedInstanceState)
        {
            // Phones are locked to portrait; tablets keep whatever orientation the system gives.
            if (!Locator.Instance.Resolve<IScreen>().IsTablet)
            {
                this.RequestedOrientation = ScreenOrientation.Portrait;
            }

            SetContentView(Resource.Layout.Activity_WebContent);

            this.ChromeLayout = FindViewById<FrameLayout>(Resource.Id.Chrome_Layout);
            this.ContentLayout = FindViewById<LinearLayout>(Resource.Id.Content_Layout);
            this.AppBar = FindViewById<AppBarLayout>(Resource.Id.App_Bar);
            // The using block disposes only the managed wrapper of the toolbar after it becomes
            // the action bar; the toolbar itself stays in the layout.
            using (var toolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.Toolbar))
            {
                this.SetSupportActionBar(toolbar);
                this.SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            }

            this.UrlTextView = FindViewById<TextView>(Resource.Id.Url);
            this.ConnectionSecurityImageView = FindViewById<ImageView>(Resource.Id.Connection_Security);
            this.ProgressBar = FindViewById<ProgressBar>(Resource.Id.Progress_Bar);
            // WebChromeClient reports progress from 0 to 100, which OnProgressChanged writes
            // straight into this bar.
            this.ProgressBar.Max = 100;
            this.SwipeRefreshLayout = FindViewById<SwipeRefreshLayout>(Resource.Id.Swipe_Refresh_Layout);
            // Removing before adding keeps a single subscription if InitializeView runs again on
            // the same view.
            this.SwipeRefreshLayout.Refresh -= this.OnSwipeRefreshLayout;
            this.SwipeRefreshLayout.Refresh += this.OnSwipeRefreshLayout;
            this.WebView = FindViewById<WebView>(Resource.Id.Web_View);
            // Restores the back/forward history that OnSaveInstanceState stored when the activity
            // is recreated.
            if (savedInstanceState != null)
            {
                this.WebView.RestoreState(savedInstanceState);
            }

            this.MoreActionsButton = FindViewById<ImageButton>(Resource.Id.More_Actions);
            this.MoreActionsButton.Click -= this.OnMoreActionsButtonClicked;
            this.MoreActionsButton.Click += this.OnMoreActionsButtonClicked;
        }

        protected override void OnPause()
        {
            base.OnPause();
            // PauseTimers applies to every WebView in the process, not just this one, so OnResume
            // must resume them.
            this.WebView.OnPause();
            this.WebView.PauseTimers();
        }

        protected override void OnResume()
        {
            base.OnResume();
            this.WebView.OnResume();
            this.WebView.ResumeTimers();
        }

        protected override void OnDestroy()
        {
            // Teardown order: destroy any popup first, then load about:blank and stop loading to
            // halt the current page, detach the clients and listener so they no longer call back
            // into this activity, destroy the WebView, and null it so Dispose skips it.
            base.OnDestroy();

            if (this.PopWebView != null)
            {
                this.PopWebView.Destroy();
                this.PopWebView = null;
            }

            this.WebView.LoadUrl("about:blank");
            this.WebView.StopLoading();
            this.WebView.SetWebChromeClient(null);
            this.WebView.SetWebViewClient(null);
            this.WebView.SetDownloadListener(null);
            this.WebView.Destroy();
            this.WebView = null;
        }

        protected override void InitializeOnce(Bundle savedInstanceState)
        {
            base.InitializeOnce(savedInstanceState);

            if (this.ViewModel.ShowUrl)
            {
                this.ConnectionSecurityImageView.Visibility = ViewStates.Visible;
                try
                {
                    var uri = Uri.Parse(this.ViewModel.OriginalUrl);
                    this.UrlTextView.Text = uri.Scheme + "://" + uri.Host;
                }
                catch
                {
                    this.UrlTextView.Text = this.ViewModel.OriginalUrl;
                }
            }
            else
            {
                this.ConnectionSecurityImageView.Visibility = ViewStates.Gone;
                // Without ShowUrl the security icon is removed from layout and the text is built
                // by the Concat extension on the " / " separator from Referrer and Title.
                this.UrlTextView.Text = " / ".Concat(this.ViewModel.Referrer, this.ViewModel.Title);
            }

            // Substring test on the view model URL: any URL containing "arcgis.com", including in
            // a query string, turns pull-to-refresh off.
            this.SwipeRefreshLayout.Enabled = !this.ViewModel.Url.Contains("arcgis.com");

            // Cookies are accepted for all WebViews; third-party cookie acceptance is set per
            // WebView and only from API 21, where that method exists.
            CookieManager.Instance.SetAcceptCookie(true);
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                CookieManager.Instance.SetAcceptThirdPartyCookies(this.WebView, true);
            }

            this.WebView.Settings.JavaScriptEnabled = true;
            this.WebView.Settings.DomStorageEnabled = true;
            this.WebView.Settings.LoadWithOverviewMode = true;
            this.WebView.Settings.UseWideViewPort = true;
            this.WebView.Settings.SetAppCacheEnabled(true);
            // Both settings are needed for pages to open new windows, which is what makes the
            // WebView call InAppWebChromeClient.OnCreateWindow.
            this.WebView.Settings.JavaScriptCanOpenWindowsAutomatically = true;
            this.WebView.Settings.SetSupportMultipleWindows(true);
            // Strips the WebView marker from the user agent, e.g. "(Linux; Android 10; wv)"
            // becomes "(Linux; Android 10)"; the popup WebView applies the same change.
            this.WebView.Settings.UserAgentString = this.WebView.Settings.UserAgentString.Replace("; wv", string.Empty);

            // Each helper receives this activity so it can reach PopWebView, ChromeLayout and the
            // other views; the view client also gets the view model's custom headers.
            this.WebView.SetWebViewClient(new InAppWebViewClient { Activity = this, CustomHeaders = this.ViewModel.CustomHeaders });
            this.WebView.SetWebChromeClient(new InAppWebChromeClient { Activity = this });
            this.WebView.SetDownloadListener(new InAppDownloadListener { Activity = this });

            if (this.InitialUrl == null)
            {
                this.InitialUrl = this.ViewModel.Url;
            }

            // Loads the view model URL each time, while InitialUrl above is only set the first
            // time.
            this.WebView.LoadUrl(this.ViewModel.Url);
        }

        protected override void Dispose(bool disposing)
        {
            // Handlers are unsubscribed before disposing their views so the views no longer point
            // at this activity; the null checks cover views already cleared by OnDestroy or never
            // found.
            if (disposing)
            {
                this.WebView?.Dispose();
                this.PopWebView?.Dispose();
                this.AppBar?.Dispose();
                this.ConnectionSecurityImageView?.Dispose();

                if (this.SwipeRefreshLayout != null)
                {
                    this.SwipeRefreshLayout.Refresh -= this.OnSwipeRefreshLayout;
                    this.SwipeRefreshLayout.Dispose();
                }

                if (this.MoreActionsButton != null)
                {
                    this.MoreActionsButton.Click -= this.OnMoreActionsButtonClicked;
                    this.MoreActionsButton.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Resolved from the service locator and given the data store before the base activity uses
        /// it.
        /// </summary>
        protected override WebContentViewModel CreateViewModel()
        {
            var viewModel = Locator.Instance.Resolve<WebContentViewModel>();
            viewModel.Init(Locator.Instance.Resolve<IDataStore>());
            return viewModel;
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            // Saves the WebView's back/forward list into the same bundle that InitializeView and
            // OnRestoreInstanceState read back.
            this.WebView.SaveState(outState);
        }

        protected override void OnRestoreInstanceState(Bundle savedInstanceState)
        {
            base.OnRestoreInstanceState(savedInstanceState);
            this.WebView.RestoreState(savedInstanceState);
        }

        private void OnSwipeRefreshLayout(object sender, EventArgs e)
        {
            try
            {
                // The refresh spinner is cleared at once in finally, even if Reload throws; load
                // progress then shows in ProgressBar instead.
                this.WebView.Reload();
            }
            finally
            {
                this.SwipeRefreshLayout.Refreshing = false;
            }
        }

        private void OnMoreActionsButtonClicked(object sender, EventArgs e)
        {
            // A new themed popup is built on every click. Share shows only with a non-blank
            // ShareUrl, Open in browser only with a non-blank OriginalUrl, and Edit is always
            // hidden.
            var popupWrapper = new ContextThemeWrapper(this, Resource.Style.AppTheme_PopupMenu);
            var popup = new PopupMenu(popupWrapper, this.MoreActionsButton);
            popup.Inflate(Resource.Menu.Menu_WebContent_Settings);
            popup.Menu.FindItem(Resource.Id.Share).SetVisible(!string.IsNullOrWhiteSpace(this.ViewModel.ShareUrl));
            popup.Menu.FindItem(Resource.Id.OpenInBrowser).SetVisible(!string.IsNullOrWhiteSpace(this.ViewModel.OriginalUrl));
            popup.Menu.FindItem(Resource.Id.Edit).SetVisible(false);
            popup.MenuItemClick += this.OnPopupMenuItemClicked;
            popup.Show();
        }

        public override void OnBackPressed()
        {
            // Back closes an open popup first, then walks the WebView history, and only then lets
            // the activity finish.
            if (this.PopWebView != null)
            {
                this.PopWebView.Visibility = ViewStates.Gone;
                this.ChromeLayout.RemoveView(this.PopWebView);
                this.PopWebView.Destroy();
                this.PopWebView = null;
            }
            else if (this.WebView.CanGoBack())
            {
                this.WebView.GoBack();
            }
            else
            {
                base.OnBackPressed();
            }
        }

        private void OnPopupMenuItemClicked(object sender, PopupMenu.MenuItemClickEventArgs e)
        {
            // Menu items map to actions by id; Share sends ShareUrl with empty title and subject
            // strings.
            if (e.Item.ItemId == Resource.Id.Reload)
            {
                this.WebView.Reload();
            }
            else if (e.Item.ItemId == Resource.Id.Share)
            {
                this.StartActivity(ShareHelper.GetShareIntent(string.Empty, string.Empty, this.ViewModel.ShareUrl));
            }
            else if (e.Item.ItemId == Resource.Id.OpenInBrowser)
            {
                // System.Uri throws UriFormatException for a relative or malformed string.
                var uri = new System.Uri(this.ViewModel.OriginalUrl);

                var navigator = Locator.Instance.Resolve<INavigator>();
                navigator.NavigateToExternalBrowser(uri, this.WebView.Context);
            }
            else if (e.Item.ItemId == Resource.Id.Edit)
            {
                var uri = new System.Uri(this.ViewModel.EditUrl);

                var navigator = Locator.Instance.Resolve<INavigator>();
                navigator.NavigateToExternalBrowser(uri, this.WebView.Context);
            }
            else if (e.Item.ItemId == Resource.Id.AddContent)
            {
                // Add content opens a contributing URL built from the page title in the external
                // browser.
                var urls = Locator.Instance.Resolve<IUrls>();
                var uri = new System.Uri(urls.GetContributingUrl(title: this.ViewModel.Title));

                var navigator = Locator.Instance.Resolve<INavigator>();
                navigator.NavigateToExternalBrowser(uri, this.WebView.Context);
            }
        }
    }

    /// <summary>
    /// Returning false from ShouldOverrideUrlLoading lets the WebView load the URL itself;
    /// returning true means the client has handled or dropped it. The popup WebView uses this class
    /// too, so its navigations follow the same rules.
    /// </summary>
    public class InAppWebViewClient : WebViewClient
    {
        public WebContentActivity Activity { get; set; }

        public Dictionary<string, string> CustomHeaders { get; set; }

        public override bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request)
        {
            if (request.Url == null)
            {
                // A request without a URL is dropped.
                return true;
            }

            // Any scheme starting with "http" stays in the WebView; a first-party URL also closes
            // and destroys an open popup before loading.
            if (request.Url.Scheme.StartsWith("http"))
            {
                if (request.Url.ToString().IsFirstPartyUrl())
                {
                    if (this.Activity.PopWebView != null)
                    {
                        this.Activity.PopWebView.Visibility = ViewStates.Gone;
                        this.Activity.ChromeLayout.RemoveView(this.Activity.PopWebView);
                        this.Activity.PopWebView.Destroy();
                        this.Activity.PopWebView = null;
                    }

                    return false;
                }

                return false;
            }

            // For other schemes such as "tel:" or "mailto:", the URL is handed to an installed app
            // when one can handle it.
            PackageManager packageManager = this.Activity.PackageManager;
            var openInNativeAppIntent = new Intent(Intent.ActionView).SetData(request.Url);
            if (openInNativeAppIntent.ResolveActivity(packageManager) != null)
            {
                this.Activity.StartActivity(openInNativeAppIntent);

                return true;
            }

            // An intent URI is parsed and given the BROWSABLE category with its component and
            // selector cleared, so it only resolves to apps that accept launches from a browser
            // rather than to a component the page names.
            if (request.Url.Scheme == "intent")
            {
                try
                {
                    var intent = Intent.ParseUri(request.Url.ToString(), IntentUriType.Scheme);
                    intent.AddCategory(Intent.CategoryBrowsable);
                    intent.SetComponent(null);
                    intent.Selector = null;
                    if (intent.ResolveActivity(this.Activity.PackageManager) != null)
                    {
                        this.Activity.StartActivity(intent);

                        return true;
                    }
                    else
                    {
                        string fallbackUrl = intent.GetStringExtra("browser_fallback_url");
                        if (fallbackUrl != null)
                        {
                            this.OverrideUrlLoading(view, Uri.Parse(fallbackUrl));
                            return true;
                        }
                        var marketIntent = new Intent(Intent.ActionView).SetData(Uri.Parse("market://details?id=" + intent.Package));
                        if (marketIntent.ResolveActivity(packageManager) != null)
                        {
                            this.Activity.StartActivity(marketIntent);

                            return true;
                        }
                    }
                }
                catch (Java.Net.URISyntaxException)
                {
                    // do nothing
                }
            }

            // Non-http URLs that no app handled are never loaded in the WebView.
            return true;
        }

        public override void OnPageFinished(WebView view, string url)
        {
            // When a page whose URL contains the Disqus login-success address finishes loading
            // while a popup is open, the popup is closed so the user is back on the main page.
            if (url.Contains("https://disqus.com/next/login-success/") && this.Activity.PopWebView != null)
            {
                this.Activity.PopWebView.Visibility = ViewStates.Gone;
                this.Activity.ChromeLayout.RemoveView(this.Activity.PopWebView);
                this.Activity.PopWebView.Destroy();
                this.Activity.PopWebView = null;
            }

            base.OnPageFinished(view, url);
        }

        private void OverrideUrlLoading(WebView view, Uri uri)
        {
            // Opens the URL in a Custom Tab if the client can connect to a Custom Tabs provider,
            // with a share item, no title and the keep-alive extra; otherwise NavigationUtils
            // opens it.
            var packageName = CustomTabsHelper.GetPackageNameToUse(view.Context);
            if (CustomTabsClient.ConnectAndInitialize(view.Context, packageName))
            {
                var intent = new CustomTabsIntent.Builder().AddDefaultShareMenuItem().SetShowTitle(false).Build();

                CustomTabsHelper.AddKeepAliveExtra(view.Context, intent.Intent);
                intent.Intent.AddFlags(ActivityFlags.ClearTask | ActivityFlags.NewTask);
                intent.Intent.SetPackage(CustomTabsHelper.GetPackageNameToUse(view.Context));

                intent.LaunchUrl(view.Context, uri);
            }
            else
            {
                NavigationUtils.NavigateToUrl(view.Context, new System.Uri(uri.ToString()), true);
            }
        }
    }

    public class InAppWebChromeClient : WebChromeClient
    {
        /// <summary>
        /// Single MATCH_PARENT layout instance shared by the popup WebView and fullscreen custom
        /// views so they cover ChromeLayout.
        /// </summary>
        private readonly FrameLayout.LayoutParams matchParentLayout = new FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
        private View customView;
        /// <summary>
        /// Orientation captured when a custom view is shown and restored when it is hidden.
        /// </summary>
        private ScreenOrientation originalScreenOrientation;

        public WebContentActivity Activity { get; set; }

        public override bool OnCreateWindow(WebView view, bool isDialog, bool isUserGesture, Message resultMsg)
        {
            // Non-short-circuit OR: a popup is created when either flag is set; otherwise the base
            // class handles the request.
            if (isDialog | isUserGesture)
            {
                // Built on the application context with its own InAppWebViewClient, so its links
                // follow the same routing and first-party rules; no chrome client is set on it.
                this.Activity.PopWebView = new WebView(this.Activity.ApplicationContext);
                this.Activity.PopWebView.VerticalScrollBarEnabled = false;
                this.Activity.PopWebView.HorizontalScrollBarEnabled = false;
                this.Activity.PopWebView.SetWebViewClient(new InAppWebViewClient { Activity = this.Activity });
                this.Activity.PopWebView.Settings.JavaScriptEnabled = true;
                this.Activity.PopWebView.Settings.SavePassword = true;
                this.Activity.PopWebView.Settings.SaveFormData = true;
                this.Activity.PopWebView.Settings.UserAgentString = this.Activity.PopWebView.Settings.UserAgentString.Replace("; wv", string.Empty);

                this.Activity.PopWebView.LayoutParameters = this.matchParentLayout;
                this.Activity.ChromeLayout.AddView(this.Activity.PopWebView);
                // Handing the new WebView back through the transport and sending the message is
                // what connects it to the opener, and returning true reports that a window was
                // created.
                WebView.WebViewTransport transport = (WebView.WebViewTransport)resultMsg.Obj;
                transport.WebView = this.Activity.PopWebView;
                resultMsg.SendToTarget();

                return true;
            }
            else
            {
                return base.OnCreateWindow(view, isDialog, isUserGesture, resultMsg);
            }
        }

        public override void OnShowCustomView(View view, ICustomViewCallback callback)
        {
            // Shows a fullscreen view such as video over the page: add it to ChromeLayout, keep
            // the screen on, remember and then force landscape, and hide the normal content. If
            // ChromeLayout is null the view is only remembered.
            this.customView = view;

            view.LayoutParameters = this.matchParentLayout;
            if (this.Activity.ChromeLayout != null)
            {
                this.Activity.ChromeLayout.AddView(view);
                this.customView.KeepScreenOn = true;

                this.originalScreenOrientation = this.Activity.RequestedOrientation;
                this.Activity.RequestedOrientation = ScreenOrientation.Landscape;

                if (this.Activity.ContentLayout != null)
                {
                    this.Activity.ContentLayout.Visibility = ViewStates.Gone;
                }
            }
        }

        public override void OnHideCustomView()
        {
            // Reverses OnShowCustomView: show content, remove the custom view and release the
            // screen-on flag, restore the saved orientation, then forget the view.
            if (this.Activity.ContentLayout != null)
            {
                this.Activity.ContentLayout.Visibility = ViewStates.Visible;
            }

            if (this.Activity.ChromeLayout != null && this.customView != null)
            {
                this.customView.KeepScreenOn = false;
                this.Activity.ChromeLayout.RemoveView(this.customView);
            }

            this.Activity.RequestedOrientation = this.originalScreenOrientation;
            this.customView = null;
        }

        public override void OnProgressChanged(WebView view, int newProgress)
        {
            if (this.Activity.ProgressBar != null)
            {
                // Shows the bar when progress drops below 100 while it is hidden and hides it at
                // 100, e.g. 10 shows it, 60 leaves it showing, 100 hides it.
                if (newProgress < 100 && this.Activity.ProgressBar.Visibility == ViewStates.Gone)
                {
                    this.Activity.ProgressBar.Visibility = ViewStates.Visible;
                }
                else if (newProgress == 100)
                {
                    this.Activity.ProgressBar.Visibility = ViewStates.Gone;
                }

                this.Activity.ProgressBar.Progress = newProgress;
            }

            base.OnProgressChanged(view, newProgress);
        }
    }

    public class InAppDownloadListener : Java.Lang.Object, IDownloadListener
    {
        public WebContentActivity Activity { get; set; }

        public void OnDownloadStart(string url, string userAgent, string contentDisposition, string mimetype, long contentLength)
        {
            // Without write permission to external storage, it asks for that permission with
            // request code 1 and returns without queuing this download.
            if (AndroidX.Core.Content.ContextCompat.CheckSelfPermission(Activity.ApplicationContext, global::Android.Manifest.Permission.WriteExternalStorage) != Permission.Granted)
            {
                AndroidX.Core.App.ActivityCompat.RequestPermissions(this.Activity, new string[] { global::Android.Manifest.Permission.WriteExternalStorage }, 1);
                return;
            }

            var req = new DownloadManager.Request(Uri.Parse(url));
            req.AllowScanningByMediaScanner();
            req.SetMimeType(mimetype);

            // Forwards the WebView's cookies for the URL and the page's user agent so the download
            // request carries the same session as the page.
            var cookieManager = CookieManager.Instance;
            var cookie = cookieManager.GetCookie(url);
            req.AddRequestHeader("cookie", cookie);
            req.AddRequestHeader("User-Agent", userAgent);

            // File name guessed from URL, Content-Disposition and MIME type; it is used as the
            // notification title and as the file name in the public Downloads folder.
            string filename = URLUtil.GuessFileName(url, contentDisposition, mimetype);

            req.SetTitle(filename);

            req.SetDescription("Downloading file...");

            // The system notification stays visible while downloading and after completion.
            req.SetNotificationVisibility(DownloadVisibility.VisibleNotifyCompleted);

            req.SetDestinationInExternalPublicDir(global::Android.OS.Environment.DirectoryDownloads, filename);

            var manager = (DownloadManager)Application.Context.GetSystemService(Context.DownloadService);

            // The system DownloadManager performs the download in the background; the toast only
            // confirms that the request was queued.
            manager.Enqueue(req);
            Toast.MakeText(Application.Context, "Downloading File", ToastLength.Long).Show();
        }
    }
}
