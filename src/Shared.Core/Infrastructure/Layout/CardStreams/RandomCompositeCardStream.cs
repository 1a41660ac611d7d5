using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Shared.Core.Infrastructure.Layout
{
    /// <summary>
    /// A composite card stream that maintains a weighted-random ordering between the given set of card streams.
    ///
    /// Use case: The user would like to see four sets of new content, popular content and editorial content
    /// in two weeks time. The system picks randomly between the streams weighted by the number of cards remaining
    /// to be displayed in the given stream.
    /// </summary>
    public class RandomCompositeCardStream : CompositeCardStream
    {
        public class WeightedStream
        {
            public WeightedStream(int weight, ICardStream stream)
            {
                Weight = weight;
                Stream = stream;
            }

            public int Weight { get; }

            public ICardStream Stream { get; }
        }

        private List<ICardStream> orderedStreams = new List<ICardStream>();

        private Random random;
        private int randomSeed;
        private List<WeightedStream> weightedStreams;

        /// <summary>
        /// Constructor to support a variable number of constructor arguments.
        /// </summary>
        /// <param name="streams">The streams with their respective weights.</param>
        public RandomCompositeCardStream(IEnumerable<WeightedStream> streams, Random random)
        {
            // Zero weights are allowed here, but such streams are left out of every ordering.
            ArgumentValidator.ValidateNull(nameof(streams), streams);

            if (streams.Any(s => s.Weight < 0))
                throw new ArgumentException("Weights for streams must be non-negative");

            weightedStreams = new List<WeightedStream>(streams);

            // To make card drawing deterministic, we use a random-number-generator based on a seed
            // Note that the caller can choose to pass us the same Random object (if they want to change
            // how often we reshuffle).
            randomSeed = random.Next();
            // The seed is drawn once from the caller's Random. Reset rebuilds the generator from
            // it, so every run replays the same sequence of stream orderings.
            this.random = new Random(randomSeed);

            orderedStreams = weightedStreams.Select(s => s.Stream).ToList();
        }

        protected override IEnumerable<ICardStream> Streams => orderedStreams;

        public override bool TryConsumeCard(AbstractCard card, AbstractLayout layout)
        {
            // The order is redrawn after every consumed card, so each card's source stream is
            // picked afresh.
            var ret = base.TryConsumeCard(card, layout);
            if (ret)
            {
                RandomlyOrderStreams();
            }

            return ret;
        }

        public override void Reset(CardLayoutStyleInfo info)
        {
            base.Reset(info);

            // Reshuffle (get same order each time).
            random = new Random(randomSeed);
            // Base reset runs first so that HasMoreCards reflects the restored streams before they
            // are filtered.
            RandomlyOrderStreams();
        }

        public override async Task LoadCardsAsync(bool bypassCache = false)
        {
            if (weightedStreams.Any())
            {
                await Task.WhenAll(weightedStreams.Select(stream => stream.Stream.LoadCardsAsync(bypassCache)))
                          .ConfigureAwait(false);
            }

            // Reordering runs after every stream has loaded, because empty streams are left out of
            // the order.
            RandomlyOrderStreams();
        }

        public override bool CanPageMoreCards() => weightedStreams.Any(stream => stream.Stream.CanPageMoreCards());

        public override async Task LoadCardsOfNextPageAsync(bool bypassCache = false)
        {
            if (weightedStreams.Any())
            {
                await Task.WhenAll(weightedStreams.Select(stream => stream.Stream.LoadCardsOfNextPageAsync(bypassCache)));
            }
        }

        /// <summary>
        /// Weights are the fixed values given at construction. Streams that have no more cards are
        /// dropped from the order entirely.
        /// </summary>
        private void RandomlyOrderStreams()
        {
            // Rearrange the streams randomly, taking into account the number of cards left
            // in each stream.
            var source = weightedStreams.Where(s => s.Stream.HasMoreCards() && s.Weight > 0).ToList();

            // The weighted number of cards remaining tells us what the odds are of finding
            // a card from a particular queue.
            // The algorithm starts with a totalWeight initialized to the number of cards remaining
            // in all the streams. 
            //   1. Pick a random number from 0 to totalWeight - 1. This represents a random pick
            //      from all the cards remaining in all the streams.
            //   2. Subtract the number of cards in stream 1. 
            //      a. If the random number is <0, pick stream 0
            //      b. Otherwise move to next stream
            //      c. Repeat Step 2 until 2a occurs
            //   3. Subtract the number of cards found in the stream selected in step 2 to obtain
            //      a new totalWeight. Repeat steps 1-3 until a single stream remains.
            var totalWeight = source.Sum(s => s.Weight);
            orderedStreams.Clear();
            // Only n - 1 draws are needed. For zero or one eligible stream the loop does not run.
            for (int i = 0, n = source.Count; i < n - 1; ++i)
            {
                WeightedStream selectedStream = null;

                // Pick a random number among the stream with the given weight.
                var randomNumber = random.Next(0, totalWeight);

                // Go through all the items.
                foreach (var streamInfo in source)
                {
                    // Walks cumulative ranges. With weights 3 and 1 the total is 4, and Next(0, 4)
                    // yields 0 to 3. Values 0 to 2 pick the first stream and 3 picks the second.
                    if (randomNumber < streamInfo.Weight)
                    {
                        selectedStream = streamInfo;
                        break;
                    }

                    randomNumber -= streamInfo.Weight;
                }

                // Unreachable while every weight in source is positive and totalWeight equals
                // their sum, since the draw is always below the sum.
                if (selectedStream == null)
                {
                    var weights = string.Join(",", source.Select(s => s.Weight));
                    throw new InvalidOperationException($"Internal error computing random stream ordering. Random number={randomNumber}, weights={weights}");
                }

                // Reduce the weight for the sum for subsequent streams and move the chosen stream
                // into our output list.
                totalWeight -= selectedStream.Weight;
                source.Remove(selectedStream);
                orderedStreams.Add(selectedStream.Stream);
            }

            // We need only add the last stream as the draw order for the others is decided.
            if (source.Count > 0)
            {
                orderedStreams.Add(source[0].Stream);
            }
        }
    }
}
