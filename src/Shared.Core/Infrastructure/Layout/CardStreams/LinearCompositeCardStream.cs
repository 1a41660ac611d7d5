using System.Collections.Generic;

namespace Shared.Core.Infrastructure.Layout
{
    /// <summary>
    /// A composite card stream that maintains a primary ordering between the given set of card streams.
    ///
    /// The system draws a card from the higher priority queues before the lower priority queues.
    /// </summary>
    public class LinearCompositeCardStream : CompositeCardStream
    {
        /// <summary>
        /// A private copy of the caller's sequence. The first stream has the highest priority, and
        /// later changes to the caller's collection are not seen.
        /// </summary>
        private List<ICardStream> streams;

        /// <summary>
        /// Constructor to support a variable number of constructor arguments.
        /// </summary>
        /// <param name="streams">The streams in descending order of priority.</param>
        public LinearCompositeCardStream(IEnumerable<ICardStream> streams)
        {
            ArgumentValidator.ValidateNull(nameof(streams), streams);
            this.streams = new List<ICardStream>(streams);
        }

        protected override IEnumerable<ICardStream> Streams => streams;
    }
}
