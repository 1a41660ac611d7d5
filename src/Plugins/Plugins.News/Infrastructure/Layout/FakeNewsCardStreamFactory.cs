/*
 * Builds the card stream for one layout slot. It resolves an IFakeNewsCardStream from the service
 * locator and gives it the behaviour that CreateBehaviour builds from the supplied Random. It then
 * registers the stream in the shared CardStreams under UniqueName and returns it.
 */
using System;
using Shared.Core.Infrastructure.Layout;
using Shared.Core.Infrastructure;
using Plugins.News.Infrastructure.Layout;

namespace Plugins.News.Infrastructure.Layout
{
    public class FakeNewsCardStreamFactory : ICardStreamWithBehavioursFactory
    {
        #region ICardStreamWithBehavioursFactory implementation

        public string UniqueName { get; set; }

        public IPlacementBehaviourFactory[] Behaviours { get; set; }

        public ICardStream CreateCardStream(Random random, CardStreams streams)
        {
            var fakeNewsStream = Locator.Instance.Resolve<IFakeNewsCardStream>();

			fakeNewsStream.Behaviour = this.CreateBehaviour(random);

			streams.AddStream(UniqueName, fakeNewsStream);

            return fakeNewsStream;
        }

        #endregion // ICardStreamWithBehavioursFactory implementation
    }
}
