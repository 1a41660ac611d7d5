namespace Shared.Core.Infrastructure.Layout
{
    using System;

    /// <summary>
    /// A class for generating WrappedCardStreams.
    /// </summary>
    public class WrappedCardStreamFactory : ICardStreamWithBehavioursFactory
    {
        /// <inheritdoc />
        public string UniqueName { get; set; }

        /// <summary>
        /// Gets or sets the wrapped stream factory
        /// </summary>
        public ICardStreamFactory Stream { get; set; }

        /// <inheritdoc />
        public IPlacementBehaviourFactory[] Behaviours { get; set; }

        /// <inheritdoc />
        public ICardStream CreateCardStream(Random random, CardStreams layoutStreams)
        {
            // Stream must be set. The inner stream is created first with the same random and
            // layoutStreams, so anything it registers is added before the wrapper.
            ArgumentValidator.ValidateNull(nameof(Stream), Stream);
            var cardStream = new WrappedCardStream(Stream.CreateCardStream(random, layoutStreams))
            {
                Behaviour = this.CreateBehaviour(random)
            };
            // The wrapper, not the inner stream, is registered under UniqueName.
            layoutStreams.AddStream(UniqueName, cardStream);
            return cardStream;
        }
    }
}
