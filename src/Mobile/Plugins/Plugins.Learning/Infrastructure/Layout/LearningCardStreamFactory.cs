/*
 * Three factories that differ only in the stream interface they resolve from the locator: the
 * plain, the search and the URL learning stream. Each gives the stream a behaviour created from
 * the factory's configured Behaviours and the supplied Random, then registers it in the given
 * CardStreams under UniqueName and returns it.
 */
using System;
using Plugins.Learning.Infrastructure.Layout;
using Shared.Core.Infrastructure;
using Shared.Core.Infrastructure.Layout;

namespace Plugins.Learning.Infrastructure.Layout
{
    public class LearningCardStreamFactory : ICardStreamWithBehavioursFactory
    {
        public string UniqueName { get; set; }

        public IPlacementBehaviourFactory[] Behaviours { get; set; }

        /// <summary>
        /// The stream is resolved fresh on each call, so every layout creation gets its own stream
        /// instance and behaviour.
        /// </summary>
        public ICardStream CreateCardStream(Random random, CardStreams streams)
        {
            var stream = Locator.Instance.Resolve<ILearningCardStream>();
            stream.Behaviour = this.CreateBehaviour(random);
            // Registration happens before returning, so the stream can be looked up by UniqueName
            // as soon as it is created.
            streams.AddStream(UniqueName, stream);
            return stream;
        }
    }

    public class SearchLearningCardStreamFactory : ICardStreamWithBehavioursFactory
    {
        public string UniqueName { get; set; }

        public IPlacementBehaviourFactory[] Behaviours { get; set; }

        public ICardStream CreateCardStream(Random random, CardStreams streams)
        {
            var stream = Locator.Instance.Resolve<ISearchLearningCardStream>();
            stream.Behaviour = this.CreateBehaviour(random);
            streams.AddStream(UniqueName, stream);
            return stream;
        }
    }

    public class UrlLearningCardStreamFactory : ICardStreamWithBehavioursFactory
    {
        public string UniqueName { get; set; }

        public IPlacementBehaviourFactory[] Behaviours { get; set; }

        public ICardStream CreateCardStream(Random random, CardStreams streams)
        {
            var stream = Locator.Instance.Resolve<IUrlLearningCardStream>();
            stream.Behaviour = this.CreateBehaviour(random);
            streams.AddStream(UniqueName, stream);
            return stream;
        }
    }
}
