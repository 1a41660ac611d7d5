/*
 * Resolves an INewsletterCardStream from the service locator and sets its Behaviour from
 * CreateBehaviour with the provided Random. It then adds the stream to layoutStreams under
 * UniqueName and returns it. PluginSetup registers this type under the name NewsletterCardStream.
 */
using Plugins.Newsletters.Infrastructure.Layout;
using Shared.Core.Infrastructure;
using Shared.Core.Infrastructure.Layout;
using System;

namespace Plugins.Newsletters.Infrastructure.Layout
{
    public class NewsletterCardStreamFactory : ICardStreamWithBehavioursFactory
    {
        #region ICardStreamWithBehavioursFactory implementation

        public string UniqueName { get; set; }

        public IPlacementBehaviourFactory[] Behaviours { get; set; }

        public ICardStream CreateCardStream(Random random, CardStreams layoutStreams)
        {
            var newsletterStream = Locator.Instance.Resolve<INewsletterCardStream>();

            newsletterStream.Behaviour = this.CreateBehaviour(random);

            layoutStreams.AddStream(UniqueName, newsletterStream);

            return newsletterStream;
        }

        #endregion // ICardStreamWithBehavioursFactory implementation
    }
}
