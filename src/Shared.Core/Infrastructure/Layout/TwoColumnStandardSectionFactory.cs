namespace Shared.Core.Infrastructure.Layout
{
    using System;

    /// <summary>
    /// A class for generating TwoColumnStandardSections.
    /// </summary>
    public class TwoColumnStandardSectionFactory : ISectionFactory
    {
        /// <summary>
        /// Gets or sets the stream name
        /// </summary>
        public string StreamName
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the maximumn number of rows
        /// </summary>
        public int MaxNumRows
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the uniform card size
        /// </summary>
        public CardSizes UniformCardSize
        {
            get;
            set;
        }

        /// <inheritdoc />
        public ISection Create(CardStreams layoutStreams, Random random)
        {
            // Both values are checked before the stream lookup; a null, empty or whitespace
            // StreamName is rejected.
            ArgumentValidator.ValidateNull(nameof(layoutStreams), layoutStreams);
            ArgumentValidator.ValidateNullOrWhiteSpace(nameof(StreamName), StreamName);
            // The stream is taken from layoutStreams by name, so a stream with that name must be
            // registered first.
            return new TwoColumnStandardSection(layoutStreams.GetStream(StreamName), MaxNumRows, random)
            {
                UniformCardSize = UniformCardSize
            };
        }
    }
}
