/*
 * Parameters for a topic stream page, built through Create from a protocol link's TopicId and
 * TopicName parameters.
 */
using Shared.Core.Infrastructure.Extensions;
using Shared.Core.Infrastructure.Launch;
using Shared.Core.Models;

namespace Shared.Core.Infrastructure.Navigation
{
    public sealed class TopicStreamNavigationParameters : NavigationParameters
    {
        public const string TopicKey = "Topic";
        const string TopicNameKey = "TopicName";
        const string TopicIdKey = "TopicId";

        public Topic Topic { get; set; }

        /// <summary>
        /// Create always sets a Topic, whatever GetParameter returns, so IsEmpty is true only for
        /// instances built without Create and without a Topic.
        /// </summary>
        public bool IsEmpty => Topic == null;

        public static TopicStreamNavigationParameters Create(ProtocolParts protocol)
        {
            return new TopicStreamNavigationParameters
            {
                Topic = new Topic
                {
                    Id = protocol.GetParameter(TopicIdKey),
                    Name = protocol.GetParameter(TopicNameKey)
                }
            };
        }
    }
}
