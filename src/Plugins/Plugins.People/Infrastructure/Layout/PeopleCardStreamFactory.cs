/*
 * Builds the people card stream. It resolves the stream from the locator and gives it the
 * behaviour CreateBehaviour builds from this factory and the random source. It then adds the
 * stream to streams under UniqueName and returns it.
 */
using Shared.Core.Infrastructure;
using Shared.Core.Infrastructure.Layout;
using System;

namespace Plugins.People.Infrastructure.Layout
{
    public class PeopleCardStreamFactory : ICardStreamWithBehavioursFactory
    {
        #region ICardStreamWithBehavioursFactory implementation

        public string UniqueName { get; set; }

        public IPlacementBehaviourFactory[] Behaviours { get; set; }

        public ICardStream CreateCardStream(Random random, CardStreams streams)
        {
            var peopleStream = Locator.Instance.Resolve<IPeopleCardStream>();

            peopleStream.Behaviour = this.CreateBehaviour(random);

            streams.AddStream(UniqueName, peopleStream);

            return peopleStream;
        }

        #endregion // ICardStreamWithBehavioursFactory implementation
    }
}
