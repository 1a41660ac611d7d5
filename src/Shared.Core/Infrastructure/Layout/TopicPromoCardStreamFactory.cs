/*
 * Creates the card stream for a topic promo slot and registers it in the layout's streams under
 * UniqueName. When the topic promo feature is enabled, it resolves a stream from the locator and
 * gives it a behaviour; otherwise it registers an empty composite stream.
 */
using System;
using Shared.Core.Infrastructure.Features;

namespace Shared.Core.Infrastructure.Layout
{
    /// <summary>
    /// Represents configuration for a topic promo card stream
    /// </summary>
    public class TopicPromoCardStreamFactory : ICardStreamWithBehavioursFactory
    {
        private IFeatureService featureService;
        /// <summary>
        /// The feature service is resolved from the locator on first use and cached in the field
        /// for later calls.
        /// </summary>
        private IFeatureService FeatureService => featureService ?? (featureService = Locator.Instance.Resolve<IFeatureService>());

        /// <inheritdoc />
        public string UniqueName { get; set; }
        
        /// <inheritdoc />
        public IPlacementBehaviourFactory[] Behaviours { get; set; }

        /// <inheritdoc />
        public ICardStream CreateCardStream(Random random, CardStreams layoutStreams)
        {
            if (FeatureService.IsFeatureEnabled(FeatureType.TopicPromoCards.ToString()))
            {
                var cardStream = Locator.Instance.Resolve<ITopicPromoCardStream>();
                cardStream.Behaviour = this.CreateBehaviour(random);

                layoutStreams.AddStream(UniqueName, cardStream);
                return cardStream;
            }
            else
            {
                // Just return an empty card stream
                var emptyCards = new LinearCompositeCardStream(System.Linq.Enumerable.Empty<ICardStream>());
                // The empty stream is registered under the same name, so a lookup by UniqueName
                // finds a stream whether or not the feature is enabled.
                layoutStreams.AddStream(UniqueName, emptyCards);
                return emptyCards;
            }            
        }
    }
}
