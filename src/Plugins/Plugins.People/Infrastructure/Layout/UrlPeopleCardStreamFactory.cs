/*
 * Builds the URL people card stream. It resolves the stream from the locator and gives it the
 * behaviour CreateBehaviour builds from this factory and the random source. The stream is then
 * registered in streams under UniqueName and returned.
 */
using Shared.Core.Infrastructure;
using Shared.Core.Infrastructure.Layout;
using System;

namespace Plugins.People.Infrastructure.Layout
{
    public class UrlPeopleCardStreamFactory : ICardStreamWithBehavioursFactory
    {
        #region ICardStreamWithBehavioursFactory implementation

        public string UniqueName { get; set; }

        public IPlacementBehaviourFactory[] Behaviours { get; set; }

        public ICardStream CreateCardStream(Random random, CardStreams streams)
        {
            var urlPeopleStream = Locator.Instance.Resolve<IUrlPeopleCardStream>();

            urlPeopleStream.Behaviour = this.CreateBehaviour(random);

            streams.AddStream(UniqueName, urlPeopleStream);

            return urlPeopleStream;
        }

        #endregion // ICardStreamWithBehavioursFactory implementation
    }
}
