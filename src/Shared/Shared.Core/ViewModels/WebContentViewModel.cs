/*
 * Prepares a page for an in-app web view from navigation parameters or direct arguments. Init
 * decides the final URL. First-party pages and docs.microsoft.com pages get a query naming the
 * current theme in lowercase, plus a chromeless mode or context, while other URLs pass through as
 * given. Init also decides whether the address is shown and stores the remaining values unchanged
 * for the view.
 */
using System;
using System.Collections.Generic;
using Shared.Core.Infrastructure;
using Shared.Core.Infrastructure.DataStore;
using Shared.Core.Infrastructure.Extensions;
using Shared.Core.Infrastructure.Localization;
using Shared.Core.Infrastructure.Navigation;
using Shared.Core.Infrastructure.Networking;
using Shared.Core.Infrastructure.Themes;
using Shared.Core.ViewModels;

namespace Shared.Core.ViewModels
{
    public sealed class WebContentViewModel : BaseViewModel, ICanThrowErrors, ICanBeBusy
    {
        private readonly IUserAgentInfo userAgentInfo;
        private readonly IMarketization marketization;

        public WebContentViewModel(IUserAgentInfo userAgentInfo, IMarketization marketization)
        {
            this.userAgentInfo = userAgentInfo;
            this.marketization = marketization;
        }

        public bool IsFirstPartyPage { get; private set; }

        public bool ShowUrl { get; private set; }

        public string Title { get; private set; }

        public string Url { get; private set; }

        public string OriginalUrl { get; private set; }

        public string EditUrl { get; private set; }

        public string ShareUrl { get; private set; }

        public string SourceUrl { get; private set; }

        public string UserAgent { get; private set; }

        public string CustomCSS { get; private set; }

        public Dictionary<string, string> CustomHeaders { get; } = new Dictionary<string, string>();

        public string Referrer { get; private set; }

        /// <summary>
        /// Initializes the view model based on a common DI method.
        /// </summary>
        /// <param name="dataStore">The data store.</param>
        public override void Init(IDataStore dataStore)
        {
            // Missing parameters become null for every field, including the URL passed to the main
            // Init.
            var parameters = dataStore.GetNavigationParameter<WebContentNavigationParameters>();
            Init(parameters);
        }

        public void Init(WebContentNavigationParameters navigationParameters)
        {
            Init(navigationParameters?.Url,
                navigationParameters?.OriginalUrl,
                navigationParameters?.EditUrl,
                navigationParameters?.ShareUrl,
                navigationParameters?.SourceUrl,
                navigationParameters?.Title,
                navigationParameters?.UserAgent,
                navigationParameters?.CustomCSS,
                navigationParameters?.Referrer);
        }

        private string AppendUrlQuery(string url, string queryToAppend)
        {
            UriBuilder uriBuilder = new UriBuilder(url);
            // UriBuilder url has a leading "?" starting the query string
            uriBuilder.Query = uriBuilder.Query == null || uriBuilder.Query.Length <= 1
                ? uriBuilder.Query = queryToAppend
                : uriBuilder.Query.Substring(1) + '&' + queryToAppend;

            return uriBuilder.ToString();
        }

        public void Init(string url, string originalUrl = null, string editUrl = null, string shareUrl = null, string sourceUrl = null, string title = null, string userAgent = null, string customCSS = null, string referrer = null)
        {
            if (url.IsFirstPartyUrl())
            {
                // The theme enum name is lowercased, e.g. Dark gives "theme=dark".
                var theme = Locator.Instance.Resolve<IThemeSettings>().CurrentTheme.ToString().ToLower();
                Url = AppendUrlQuery(url, "mode=chromeless&theme=" + theme);
                // First-party pages show their address only when no title was given; other pages
                // always show it.
                ShowUrl = string.IsNullOrEmpty(title);
                IsFirstPartyPage = true;
            }
            else
            {
                // This is a plain substring test on the whole URL, so that host text anywhere in
                // it, even in the query, selects this branch.
                if (url.Contains("docs.microsoft.com"))
                {
                    var theme = Locator.Instance.Resolve<IThemeSettings>().CurrentTheme.ToString().ToLower();
                    Url = AppendUrlQuery(url, "context=context/chromeless&theme=" + theme);
                }
                else
                {
                    Url = url;
                }

                ShowUrl = true;
                IsFirstPartyPage = false;
            }

            Title = title;
            // Falls back to url as passed in, before any query was appended.
            OriginalUrl = originalUrl ?? url;
            EditUrl = editUrl;
            ShareUrl = shareUrl;
            SourceUrl = sourceUrl;
            CustomCSS = customCSS;
            UserAgent = userAgent;
            Referrer = referrer;
        }

        public void LogShareAction()
        {
        }
    }
}
