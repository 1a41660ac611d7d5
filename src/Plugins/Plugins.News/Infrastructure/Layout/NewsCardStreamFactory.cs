/*
 * Creates the INewsCardStream for a layout. It resolves the stream through the service locator,
 * attaches the behaviour built by CreateBehaviour from the given Random, registers it in
 * CardStreams under UniqueName, and returns it.
 */
using Shared.Core.Infrastructure;
using Shared.Core.Infrastructure.Layout;
using System;

namespace Plugins.News.Infrastructure.Layout
{
    public class NewsCardStreamFactory : ICardStreamWithBehavioursFactory
    {
        #region ICardStreamWithBehavioursFactory implementation

        public string UniqueName { get; set; }

        public IPlacementBehaviourFactory[] Behaviours { get; set; }

        public ICardStream CreateCardStream(Random random, CardStreams streams)
        {
            var newsStream = Locator.Instance.Resolve<INewsCardStream>();

			newsStream.Behaviour = this.CreateBehaviour(random);

			streams.AddStream(UniqueName, newsStream);

            return newsStream;
        }

        #endregion // ICardStreamWithBehavioursFactory implementation
    }
}
