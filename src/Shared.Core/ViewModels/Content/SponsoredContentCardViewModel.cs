/*
 * A sponsored content card view model loads its content once, checks that it can be shown, and
 * opens its click URL when tapped. LoadAsync starts a single shared load. Subclasses fill the card
 * through GetSponsoredContentAsync, and ValidateLoad then decides between showing the card and
 * reporting failure through HasError, ErrorContext and LoadFailed. The virtual hooks
 * NotifyVisibleAsync and NotifyAvailableAsync each fire at most once per instance, and only when
 * the constructor flags allow it.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Shared.Core.Infrastructure;
using Shared.Core.Infrastructure.Analytics;
using Shared.Core.Infrastructure.Async;
using Shared.Core.Infrastructure.Commands;
using Shared.Core.Infrastructure.Events;
using Shared.Core.Infrastructure.Extensions;
using Shared.Core.Infrastructure.Layout;
using Shared.Core.Infrastructure.Navigation;
using Shared.Core.Models;

namespace Shared.Core.ViewModels.Content
{
    public class SponsoredContentCardViewModel : BaseViewModel, ISponsoredContentCardViewModel, IAsyncCard, IVisibilityAware
    {
        private readonly INavigator navigator;
        private readonly IAnalyticsManager analyticsManager;
        private readonly bool notifyVisibleEnabled;
        /// <summary>
        /// Not readonly because NotifyAvailable clears it after the first call, which makes the
        /// availability notification one-shot.
        /// </summary>
        private bool notifyAvailableRequired;

        private readonly AsyncLazy loadDataTask;

        /// <summary>
        /// Kept in a field so the finally block of the load can call Done on the same scope it
        /// opened.
        /// </summary>
        private IBusyScope busy;

        private string imageUrl;
        private string thumbnailUrl;
        /// <summary>
        /// Set by SetThumbnailSize and passed to BuildThumbnailUrl again whenever ImageUrl changes.
        /// </summary>
        private int thumbnailWidth;
        private int thumbnailHeight;
        /// <summary>
        /// Makes sure NotifyVisible starts NotifyVisibleAsync no more than once, even if the card
        /// is shown many times.
        /// </summary>
        private bool notifyVisibleSent;

        public event EventHandler LoadFailed;

        public int UnitWidth { get; set; } = 320;

        public int UnitHeight { get; set; } = 124;

        public bool ShouldShowThumbnail { get; set; } = true;

        public bool ShouldOpenInExternalBrowser { get; set; } = true;

        public SponsoredContentCardViewModel(INavigator navigator, IAnalyticsManager analyticsManager, bool notifyVisibleEnabled = true, bool notifyAvailableRequired = false)
        {
            this.navigator = navigator;
            this.analyticsManager = analyticsManager;

            CardTappedCommand = new RelayCommand(() => NavigateToUrl());
            // AsyncLazy runs LoadSponsoredContentAsync once, so repeated LoadAsync calls share one
            // load instead of loading again.
            loadDataTask = new AsyncLazy(() => LoadSponsoredContentAsync());
            this.notifyVisibleEnabled = notifyVisibleEnabled;
            this.notifyAvailableRequired = notifyAvailableRequired;
        }

        public string CardId => "Sponsored";

        public ContentCardType CardType
        {
            get => ContentCardType.SponsoredContent;
            // The card type is fixed, so any attempt to set it throws NotSupportedException.
            set => throw new NotSupportedException();
        }

        public bool HasImage => true;

        public int RowSpan { get; set; }

        public int ColumnSpan { get; set; }

        public string ThumbnailUrl
        {
            get => thumbnailUrl;
            private set => SetProperty(ref thumbnailUrl, value);
        }

        public string ImageUrl
        {
            get => imageUrl;
            // The setter raises no change notification itself; ThumbnailUrl raises it through
            // SetProperty when BuildThumbnailUrl copies the new value.
            set
            {
                imageUrl = value;
                BuildThumbnailUrl(thumbnailWidth, thumbnailHeight);
            }
        }

        public string Title { get; set; }

        public string Description { get; set; }

        public Sponsor Sponsor { get; set; }

        public Uri ClickUrl { get; set; }

        public bool ShowSponsoredContent { get; private set; }

        public ICommand CardTappedCommand { get; }

        public bool HasError { get; private set; }

        public bool Loaded { get; private set; }

        /// <summary>
        /// Returns false on error or when ClickUrl is missing; otherwise the click is logged first
        /// and the navigator's result is returned.
        /// </summary>
        public bool NavigateToUrl()
        {
            if (HasError)
            {
                return false;
            }

            if (ClickUrl != null)
            {
                LogSponsoredContentClickTelemetry();
                if (ShouldOpenInExternalBrowser)
                {
                    return navigator.NavigateToExternalBrowser(ClickUrl, referrer: nameof(SponsoredContentCardViewModel));
                }

                return navigator.NavigateTo(ClickUrl, referrer: nameof(SponsoredContentCardViewModel));
            }

            return false;
        }

        public Task LoadAsync() => loadDataTask.AsTask;

        public void NotifyVisible()
        {
            // Loaded is also set after a failed load, so the HasError check is what keeps a failed
            // card from counting as visible.
            if (notifyVisibleEnabled && Loaded && !HasError && !notifyVisibleSent)
            {
                notifyVisibleSent = true;
                NotifyVisibleAsync().LogAndContinueOnFaulted();
            }
        }

        public override void OnDestroy()
        {
            // Drops all LoadFailed subscribers before base teardown, so a destroyed card no longer
            // holds references to listeners.
            LoadFailed = null;

            base.OnDestroy();
        }

        protected virtual void NotifyAvailable()
        {
            if (notifyAvailableRequired)
            {
                notifyAvailableRequired = false;
                NotifyAvailableAsync().LogAndContinueOnFaulted();
            }
        }

        protected virtual Task NotifyVisibleAsync() => Task.CompletedTask;

        protected virtual Task NotifyAvailableAsync() => Task.CompletedTask;

        private async Task LoadSponsoredContentAsync()
        {
            busy = BusyContext.SetBusy();
            ErrorContext.Reset();
            // Cleared before the await so NotifyVisible does nothing while a load is still
            // running.
            Loaded = false;

            try
            {
                // The override may return an exception instead of throwing it; ValidateLoad uses
                // it only if a required field is missing.
                var exception = await GetSponsoredContentAsync();
                ValidateLoad(exception);

                // An empty property name tells bindings that every property may have changed,
                // which refreshes all fields the override set.
                RaisePropertyChanged(string.Empty);
                NotifyAvailable();
            }
            catch (Exception exception)
            {
                RaiseLoadFailed(new ExceptionEventArgs(exception));
            }
            finally
            {
                busy.Done();
                // Set in finally, so it becomes true after both success and failure.
                Loaded = true;
            }
        }

        public void SetThumbnailSize(double width, double height)
        {
            // The cast cuts off the fraction, so 120.7 becomes 120.
            thumbnailWidth = (int) width;
            thumbnailHeight = (int) height;

            BuildThumbnailUrl(thumbnailWidth, thumbnailHeight);
        }

        private void BuildThumbnailUrl(int width, int height)
        {
            // The width and height arguments are not used here; ThumbnailUrl simply follows
            // ImageUrl.
            ThumbnailUrl = ImageUrl;
        }

        /// <summary>
        /// The base version returns null and sets no fields, so validation fails on the missing
        /// thumbnail URL.
        /// </summary>
        protected virtual async Task<Exception> GetSponsoredContentAsync() => null;

        private void ValidateLoad(Exception exception)
        {
            var error = GetErrorMessage();

            // For example, with a thumbnail URL present but Title null, the error reads "does not
            // contain title"; with no exception, an ErrorEventArgs carrying that text is raised.
            ShowSponsoredContent = string.IsNullOrWhiteSpace(error);
            if (!ShowSponsoredContent)
            {
                var eventArgs = exception == null
                    ? (EventArgs) new ErrorEventArgs(error)
                    : new ExceptionEventArgs(exception);

                RaiseLoadFailed(eventArgs);
            }
            else
            {
                LogSponsoredContentLoadSuccessTelemetry();
            }
        }

        private string GetErrorMessage()
        {
            // The checks run in order, thumbnail URL, then title, then click URL, and only the
            // first missing field is reported.
            if (string.IsNullOrWhiteSpace(ThumbnailUrl))
            {
                return "Sponsored content does not contain thumbnail url";
            }

            if (string.IsNullOrWhiteSpace(Title))
            {
                return "Sponsored content does not contain title";
            }

            if (ClickUrl == null)
            {
                return "Sponsored content does not contain click url";
            }

            return string.Empty;
        }

        private void RaiseLoadFailed(EventArgs args)
        {
            // Setting HasError blocks both NotifyVisible and NavigateToUrl for this card from here
            // on.
            HasError = true;

            if (args is ErrorEventArgs errorEventArgs)
            {
                ErrorContext.SetError(errorEventArgs.ErrorMessage);
            }
            else if (args is ExceptionEventArgs exceptionEventArgs)
            {
                ErrorContext.SetError(exceptionEventArgs.Exception);
            }

            // Subscribers are called after ErrorContext has been updated, so they can read the
            // error it holds.
            LoadFailed?.Invoke(this, args);

            LogSponsoredContentLoadFailureTelemetry(args);
        }

        void LogSponsoredContentClickTelemetry()
        {
        }

        void LogSponsoredContentLoadFailureTelemetry(EventArgs args)
        {
        }

        void LogSponsoredContentLoadSuccessTelemetry()
        {
        }
    }
}
