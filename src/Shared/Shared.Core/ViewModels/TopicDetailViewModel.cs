using System.Threading.Tasks;

using Shared.Core.Infrastructure.DataStore;
using Shared.Core.Infrastructure.Extensions;
using Shared.Core.Infrastructure.Navigation;
using Shared.Core.Infrastructure.Topics;
using Shared.Core.Models;

namespace Shared.Core.ViewModels
{
    /// <summary>
    /// View model of one topic, opened from a topic card or a topic link.
    /// </summary>
    public sealed class TopicDetailViewModel : BaseViewModel
    {
        private readonly ITopicsManager topicsManager;
        private Topic topic;

        public TopicDetailViewModel(ITopicsManager topicsManager)
        {
            this.topicsManager = topicsManager;
        }

        /// <summary>
        /// Gets the topic shown.
        /// </summary>
        public Topic Topic
        {
            get { return topic; }
            private set { SetProperty(ref topic, value); }
        }

        /// <summary>
        /// Takes the topic from the navigation parameters.
        /// </summary>
        public override void Init(IDataStore dataStore)
        {
            Topic = dataStore.GetNavigationParameter<TopicStreamNavigationParameters>()?.Topic;
        }

        /// <summary>
        /// Completes a topic known only by its id or name (a topic link) from the topics list.
        /// </summary>
        public override async Task StartAsync()
        {
            if (Topic == null)
            {
                return;
            }

            var fullTopic = string.IsNullOrEmpty(Topic.Id)
                ? await topicsManager.GetTopicByNameAsync(Topic.Name)
                : await topicsManager.GetTopicByIdAsync(Topic.Id);
            if (fullTopic != null)
            {
                Topic = fullTopic;
            }
        }
    }
}
