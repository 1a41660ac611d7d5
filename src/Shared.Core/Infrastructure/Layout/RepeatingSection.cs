namespace Shared.Core.Infrastructure.Layout
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Shared.Core.Infrastructure.Logging;

    /// <summary>
    /// Represents a section that begets an infinite number of sections of the same type
    /// </summary>
    public class RepeatingSection : ISection
    {
        /// <summary>
        /// Default for MaxGeneratedSections. Once this many sections exist, GenerateSection refuses
        /// to create more and logs an error.
        /// </summary>
        private const int InfiniteSectionsCount = 1000;

        private Func<ISection> sectionGenerator;
        private AbstractLayout layout;
        private int currentRowIndex;
        private int currentColumnIndex;
        private int numGeneratedSections;
        private List<ISection> sections = new List<ISection>();

        /// <summary>
        /// Initializes a new instance of the <see cref="RepeatingSection"/> class.
        /// </summary>
        /// <param name="sectionGenerator">A function for generating new sections each time this one requires</param>
        public RepeatingSection(Func<ISection> sectionGenerator)
        {
            this.sectionGenerator = sectionGenerator;
        }

        /// <summary>
        /// Gets or sets the maximum number of sections that can be generated.  Defaults to a very large number
        /// </summary>
        public int MaxGeneratedSections { get; set; } = InfiniteSectionsCount;

        /// <inheritdoc />
        public bool IsInitialized { get; set; }

        /// <inheritdoc />
        public bool CanLayoutMoreCards()
        {
            // While under the cap, this reports room even if the current section is full, because
            // DoLayout can always add another section.
            if (this.numGeneratedSections < this.MaxGeneratedSections)
            {
                return true;
            }

            // Requires at least one section, so Initialize must have run with MaxGeneratedSections
            // above zero; otherwise Last() throws.
            return this.sections.Last().CanLayoutMoreCards();
        }

        /// <inheritdoc />
        public IEnumerable<AbstractCard> DoLayout(bool useCleanLineBreak)
        {
            List<AbstractCard> cardsLaidOut = new List<AbstractCard>();
            ISection lastSection;
            do
            {
                // Only the newest section is laid out. A new one is generated only after it
                // reports it is full, and the loop stops when it still has room or the cap is hit.
                lastSection = this.sections.Last();
                cardsLaidOut.AddRange(lastSection.DoLayout(useCleanLineBreak));
            }
            while (!lastSection.CanLayoutMoreCards() && this.GenerateSection());

            return cardsLaidOut;
        }

        /// <inheritdoc />
        public void Initialize(AbstractLayout layout, int startRow, int startColumn)
        {
            this.IsInitialized = true;
            this.layout = layout;
            this.currentRowIndex = startRow;
            this.currentColumnIndex = startColumn;

            // Creates the first section so that DoLayout and CanLayoutMoreCards always have a last
            // section to use.
            this.GenerateSection();
        }

        private bool GenerateSection()
        {
            if (this.numGeneratedSections >= this.MaxGeneratedSections)
            {
                Logger.Instance.LogMessage("CardLayout", LoggingLevel.Error, $"{nameof(RepeatingSection)} has exceeded the maximum number of supported sections ({InfiniteSectionsCount})");
                return false;
            }

            ISection newSection = this.sectionGenerator.Invoke();

            // Moves the stored position to the next free cell, so each new section starts after
            // the cells that earlier sections filled.
            this.layout.FindNextFreeCardPosition(this.currentRowIndex, this.currentColumnIndex, out this.currentRowIndex, out this.currentColumnIndex);

            newSection.Initialize(this.layout, this.currentRowIndex, this.currentColumnIndex);
            this.sections.Add(newSection);
            ++this.numGeneratedSections;
            return true;
        }
    }
}
