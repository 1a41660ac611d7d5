/*
 * Turns absolute URIs and parsed protocol links into navigation requests. The Uri overload first
 * tries the address as an app protocol link and hands a match to the ProtocolParts overload. It
 * refuses other schemes that are not http, then sends http(s) addresses to the view model
 * IServicesManager claims for them, or else to the in-app web view. The ProtocolParts overload
 * applies the same web routing to an embedded Url parameter. Otherwise it picks a route by content
 * type, falling back to the dispatcher registry keyed by the link's host. Each route that
 * navigates ends in the generic NavigateTo, which calls INavigator and then runs an optional
 * callback on success.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Shared.Core.Infrastructure.Extensions;
using Shared.Core.Infrastructure.Launch;
using Shared.Core.Infrastructure.Logging;
using Shared.Core.Infrastructure.Services;
using Shared.Core.Models;
using Shared.Core.ViewModels;

namespace Shared.Core.Infrastructure.Navigation
{
    public static class NavigatorExtensions
    {
        /// <summary>
        /// Resolved from the Locator on the first fallback dispatch and reused by later calls. If
        /// the locator returns null, resolving is tried again on the next call and that dispatch
        /// returns false.
        /// </summary>
        static NavigationUrlDispatcherRegistry dispatcherRegistry;

        /// <summary>
        /// This will basically take any given absolute url and figure out which Page to navigate to within the app given the uri, or failing that show it in an external browser
        /// </summary>
        public static bool NavigateTo(this INavigator navigator, Uri uri, IDictionary<string, string> extraParams = null, object sourceObject = null, bool animated = true, string referrer = null)
        {
            // A null uri is refused without logging.
            if (uri == null)
            {
                return false;
            }

            // AbsoluteUri and Scheme below throw for a relative Uri, so relative addresses are
            // logged and refused here.
            if (!uri.IsAbsoluteUri)
            {
                Logger.Instance.LogMessage("WebView", LoggingLevel.Error, "Tried to navigate an unsupported relative url: " + uri.OriginalString);
                return false;
            }

            // Protocol links are checked first, so a launch or chrome link takes the deeplink path
            // even though its scheme is not http. Links whose query has appwebview, or
            // videoformat=flash, fail this check and fall through to the scheme test.
            if (AppUrlHandler.CanHandleUrlAsProtocol(uri.AbsoluteUri, out ProtocolParts deeplink))
            {
                return navigator.NavigateTo(deeplink, sourceObject, animated, referrer);
            }
            else if (!uri.Scheme.StartsWith("http"))
            {
                // Any scheme not starting with "http" is refused. The prefix test lets both http
                // and https through.
                Logger.Instance.LogMessage("WebView", LoggingLevel.Error, "Tried to navigate an unsupported url: " + uri.OriginalString);
                return false;
            }

            Type viewModelType;
            // The services manager is resolved on every call. It decides whether the address
            // belongs to a native page and which view model shows it.
            var services = Locator.Instance.Resolve<IServicesManager>();

            if (services.CanHandleUrl(uri.AbsoluteUri, out viewModelType))
            {
                // The native page gets the normalized AbsoluteUri. Each extra is read by name, and
                // with no extraParams dictionary every extra is null.
                var collectionParameters = new CollectionNavigationParameters()
                {
                    Title = extraParams?.GetDictionaryStringValue("Title"),
                    Description = extraParams?.GetDictionaryStringValue("Description"),
                    Url = uri.AbsoluteUri,
                    EditUrl = extraParams?.GetDictionaryStringValue("EditUrl"),
                    ShareUrl = extraParams?.GetDictionaryStringValue("ShareUrl"),
                    SourceUrl = extraParams?.GetDictionaryStringValue("SourceUrl"),
                    Referrer = referrer,
                };

                return navigator.NavigateTo(viewModelType, collectionParameters, sourceObject, animated, referrer);
            }
            else
            {
                // The web view gets OriginalString, the address as the caller gave it, rather than
                // the normalized AbsoluteUri. It also gets OriginalUrl from the extras, which the
                // collection route has no field for.
                var webContentParams = new WebContentNavigationParameters
                {
                    Title = extraParams?.GetDictionaryStringValue("Title"),
                    Url = uri.OriginalString,
                    OriginalUrl = extraParams?.GetDictionaryStringValue("OriginalUrl"),
                    EditUrl = extraParams?.GetDictionaryStringValue("EditUrl"),
                    ShareUrl = extraParams?.GetDictionaryStringValue("ShareUrl"),
                    SourceUrl = extraParams?.GetDictionaryStringValue("SourceUrl"),
                    Referrer = referrer,
                };

                // The generic overload adds the optional post-navigation callback, but none is
                // passed here.
                return navigator.NavigateTo<WebContentViewModel>(webContentParams, sourceObject, animated, referrer);
            }
        }

        /// <summary>
        /// Navigates to the given protocslparts
        /// </summary>
        /// <param name="navigator">The navigator to use when navigating</param>
        /// <param name="protocolParts">Protocolparts to navigate to</param>
        /// <param name="sourceObject">Source object.</param>
        public static bool NavigateTo(this INavigator navigator, ProtocolParts protocolParts, object sourceObject = null, bool animated = true, string referrer = null)
        {
            // The Url parameter separates a link that wraps a web address from one that names
            // content directly.
            var url = protocolParts.GetParameter(CollectionNavigationParameters.UrlKey);

            if (!string.IsNullOrWhiteSpace(url) && !url.EndsWith(".mp4"))
            {
                // A Url not starting with "http" is logged and refused, with no fallback to the
                // content-type switch.
                if (!url.StartsWith("http"))
                {
                    Logger.Instance.LogMessage("WebView", LoggingLevel.Error, "Tried to navigate an unsupported url: " + url);
                    return false;
                }

                Type viewModelType;
                var services = Locator.Instance.Resolve<IServicesManager>();

                // Same decision as in the Uri overload, but the Url string is passed as read from
                // the link, without Uri normalization.
                if (services.CanHandleUrl(url, out viewModelType))
                {
                    var collectionParameters = new CollectionNavigationParameters()
                    {
                        Title = protocolParts.GetParameter("Title"),
                        Description = protocolParts.GetParameter("Description"),
                        Url = url,
                        EditUrl = protocolParts.GetParameter("EditUrl"),
                        ShareUrl = protocolParts.GetParameter("ShareUrl"),
                        SourceUrl = protocolParts.GetParameter("SourceUrl"),
                        Referrer = referrer,
                    };

                    return navigator.NavigateTo(viewModelType, collectionParameters, sourceObject, animated, referrer);
                }
                else
                {
                    // Unlike the Uri overload, ShareUrl falls back to the wrapped Url when
                    // GetParameter returns null, so the page still has an address to share.
                    var webContentParams = new WebContentNavigationParameters
                    {
                        Title = protocolParts.GetParameter("Title"),
                        Url = url,
                        OriginalUrl = protocolParts.GetParameter("OriginalUrl"),
                        EditUrl = protocolParts?.GetParameter("EditUrl"),
                        ShareUrl = protocolParts?.GetParameter("ShareUrl") ?? url,
                        SourceUrl = protocolParts?.GetParameter("SourceUrl"),
                        Referrer = referrer,
                    };

                    return navigator.NavigateTo<WebContentViewModel>(webContentParams, sourceObject, animated, referrer);
                }
            }
            else
            {
                // ContentType is parsed from the link's ContentType parameter, and a missing or
                // unknown value leaves the enum's default.
                var parameters = new ProtocolNavigationParameters(protocolParts);

                switch (parameters.ContentType)
                {
                    case ContentType.Article:
                    case ContentType.Video:
                        return true;
                    case ContentType.Topic:
                        // Topic links build a Topic from the TopicId and TopicName parameters and
                        // open the topic detail page.
                        var topicParameters = TopicStreamNavigationParameters.Create(protocolParts);
                        return navigator.NavigateTo<TopicDetailViewModel>(topicParameters, sourceObject, animated, referrer);
                    default:
                        // Other content types go to the dispatcher registered for the link's host.
                        // Only Success counts as navigated, so NoDispatcher, Failed or a null
                        // registry all give false.
                        dispatcherRegistry = dispatcherRegistry ?? Locator.Instance.Resolve<NavigationUrlDispatcherRegistry>();
                        var result = dispatcherRegistry?.Dispatch(protocolParts.Host, protocolParts);

                        return result == UrlDispatchReturnCode.Success;
                }
            }
        }

        /// <summary>
        /// Navigates to a given viewmodel
        /// </summary>
        /// <param name="navigator">The navigator to use when navigating</param>
        /// <param name="parameters">Any parameters that the target viewmodel should receive</param>
        /// <param name="sourceObject">The source viewmodel instance - the one doing the navigation</param>
        /// <param name="animated">Should the navigation be animated or not</param>
        /// <param name="postNavigationCallback">A method that should be invoked once the navigation stuff has finished to do any post-navigation stuff</param>
        /// <typeparam name="TViewModel">Type of viewmodel to navigate to</typeparam>
        public static bool NavigateTo<TViewModel>(this INavigator navigator, object parameters = null, object sourceObject = null, bool animated = true, [CallerFilePath] string referrer = null, Action postNavigationCallback = null)
            where TViewModel : IViewModel
        {
            // When a caller omits referrer, CallerFilePath fills it with the calling source file's
            // path, and that path is what reaches INavigator. The callback below runs only if this
            // returns true.
            var navResult = navigator.NavigateTo(typeof(TViewModel), parameters, sourceObject, animated, referrer);
            if (navResult && postNavigationCallback != null)
            {
                postNavigationCallback();
            }
            return navResult;
        }
    }
}
