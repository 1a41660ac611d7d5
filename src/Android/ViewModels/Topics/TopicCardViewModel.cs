/*
 * View model for one topic card. It exposes the topic's display fields, toggles whether the user
 * follows the topic through the favorites manager, and navigates to the topic's detail view. Init
 * must be given a topic before any derived property or command is used, because they all
 * dereference Topic.
 */
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Shared.Core.Infrastructure;
using Shared.Core.Infrastructure.Collections;
using Shared.Core.Infrastructure.Commands;
using Shared.Core.Infrastructure.Favorites;
using Shared.Core.Infrastructure.Logging;
using Shared.Core.Infrastructure.Navigation;
using Shared.Core.Models;

namespace Shared.Core.ViewModels.Topics
{
    public class TopicCardViewModel : BaseViewModel, ICardWithUrlNavigation
    {
        private readonly INavigator navigator;
        private readonly IFavoritesManager favoritesManager;
        private bool isUserFollowing;
        
        public TopicCardViewModel(INavigator navigator, IFavoritesManager favoritesManager)
        {
            this.navigator = navigator;
            this.favoritesManager = favoritesManager;

            AddRemoveCommand = new AsyncCommand(AddRemoveAsync);
            NavigateToCommand = new RelayCommand(() => NavigateToUrl());
        }

        public ICommand AddRemoveCommand { get; private set; }

        public ICommand NavigateToCommand { get; private set; }
        
        public Topic Topic { get; private set; }
        
        public string Title => Topic.Name;

        public string Abstract => Topic.Description;

        /// <summary>
        /// Joins service names with a bullet separator; for example, services A and B give "A • B".
        /// </summary>
        public string ServicesDisplay => string.Join(" • ", Topic.Services);

        /// <summary>
        /// Returns the first image, or null when the list is empty.
        /// </summary>
        public string ImageUrl => Topic.Images.FirstOrDefault();

        public bool ShowImage => !Topic.Images.IsNullOrEmpty();

        public bool IsUserFollowing
        {
            get => isUserFollowing;
            set => SetProperty(ref isUserFollowing, value);
        }

        public bool ShouldOpenInExternalBrowser { get; set; }

        public void Init(Topic topic)
        {
            Topic = topic;
            AddRemoveCommand = new AsyncCommand(AddRemoveAsync);
            NavigateToCommand = new RelayCommand(() => NavigateToUrl());
        }

        /// <summary>
        /// Toggles the follow state. When already following, it removes the favorite and clears the
        /// flag; otherwise it adds the favorite and sets the flag. The flag changes only after the
        /// manager call returns, so an exception leaves it as it was.
        /// </summary>
        private async Task AddRemoveAsync()
        {
            // A blank topic id is logged as a warning, and neither the favorites nor the flag
            // change.
            if (string.IsNullOrWhiteSpace(Topic.Id))
            {
                Logger.Instance.LogMessage("Topic", LoggingLevel.Warning, "Empty string for topic Id");
                return;
            }

            if (IsUserFollowing)
            {
                await favoritesManager.RemoveFavoriteAsync(new FavoriteTopic(Topic));
                IsUserFollowing = false;
            }
            else
            {
                await favoritesManager.AddFavoriteAsync(new FavoriteTopic(Topic));
                IsUserFollowing = true;
            }
        }

        /// <inheritdoc />
        public bool NavigateToUrl()
        {
            // The topic itself is passed as the detail view's parameter, with this class's name as
            // the referrer.
            var parameters = new TopicStreamNavigationParameters
            {
                Topic = Topic
            };
            
            return navigator.NavigateTo<TopicDetailViewModel>(parameters, referrer: nameof(TopicCardViewModel));
        }
    }
}
