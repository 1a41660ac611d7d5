/*
 * Resolves an ISearchNewsCardStream from the service locator and sets its Behaviour from
 * CreateBehaviour with the given Random. It then adds the stream to CardStreams under UniqueName
 * and returns it. Behaviour is assigned before registration, so the stream is already configured
 * when it is added.
 */
using System;
using Shared.Core.Infrastructure.Layout;
using Shared.Core.Infrastructure;
using Plugins.News.Infrastructure.Layout;

namespace Plugins.News.Infrastructure.Layout
{
    public class SearchNewsCardStreamFactory : ICardStreamWithBehavioursFactory
    {
        #region ICardStreamWithBehavioursFactory implementation

        public string UniqueName { get; set; }

        public IPlacementBehaviourFactory[] Behaviours { get; set; }

        public ICardStream CreateCardStream(Random random, CardStreams streams)
        {
            var searchNewsStream = Locator.Instance.Resolve<ISearchNewsCardStream>();

			searchNewsStream.Behaviour = this.CreateBehaviour(random);

			streams.AddStream(UniqueName, searchNewsStream);

            return searchNewsStream;
        }

        #endregion // ICardStreamWithBehavioursFactory implementation
    }
}
