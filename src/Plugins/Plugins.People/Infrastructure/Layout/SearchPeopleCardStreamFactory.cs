/*
 * Builds the search people card stream. The stream comes from the locator and gets the behaviour
 * CreateBehaviour builds from this factory and the random source. It is then added to streams
 * under UniqueName and returned.
 */
using Shared.Core.Infrastructure;
using Shared.Core.Infrastructure.Layout;
using System;

namespace Plugins.People.Infrastructure.Layout
{
    public class SearchPeopleCardStreamFactory : ICardStreamWithBehavioursFactory
    {
        #region ICardStreamWithBehavioursFactory implementation

        public string UniqueName { get; set; }

        public IPlacementBehaviourFactory[] Behaviours { get; set; }

        public ICardStream CreateCardStream(Random random, CardStreams streams)
        {
            var searchPeopleStream = Locator.Instance.Resolve<ISearchPeopleCardStream>();

            searchPeopleStream.Behaviour = this.CreateBehaviour(random);

            streams.AddStream(UniqueName, searchPeopleStream);

            return searchPeopleStream;
        }

        #endregion // ICardStreamWithBehavioursFactory implementation
    }
}
