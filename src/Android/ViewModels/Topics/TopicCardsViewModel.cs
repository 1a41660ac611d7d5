/*
 * Concrete topic card list. It takes its title and description from localized strings and, when
 * favorites change, refreshes follow state in place rather than rebuilding the list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Shared.Core.Infrastructure.Configuration;
using Shared.Core.Infrastructure.Extensions;
using Shared.Core.Infrastructure.Favorites;
using Shared.Core.Infrastructure.Localization;
using Shared.Core.Infrastructure.Topics;

namespace Shared.Core.ViewModels.Topics
{
    public class TopicCardsViewModel : BaseTopicCardsViewModel
    {
        public TopicCardsViewModel(
            IStrings strings,
            IConfigurationManager configurationManager,
            IFavoritesManager favoritesManager,
            ITopicsManager topicsManager)
            : base (configurationManager, favoritesManager, topicsManager)
        {
            Title = strings.GetString("topics_title");
            Description = strings.GetString("topics_description");
        }

        protected override void UpdateCards(IList<TopicCardViewModel> newCards)
        {
            // Pairs existing and new cards by position and copies only the follow flag. Zip stops
            // at the shorter list, so topics added or removed here are not reflected in Cards.
            var zip = Cards.Zip(newCards, (existingCard, newCard) => new {existingCard, newCard});
            foreach (var tuple in zip)
            {
                tuple.existingCard.IsUserFollowing = tuple.newCard.IsUserFollowing;
            }
        }

        public void ReorderCards(TopicCardViewModel sourceCard, TopicCardViewModel afterCard)
        {
            // The reorder runs on the thread pool, and faults are logged rather than thrown. A
            // null afterCard passes a null id to the manager.
            Task.Run(() => topicsManager.ReorderTopicsAsync(sourceCard.Topic.Id, afterCard?.Topic.Id)).LogAndContinueOnFaulted();
        }
    }
}
