namespace Shared.Core.Infrastructure.Layout
{
    using System;

    /// <summary>
    /// A class to generate TextCardBehaviours
    /// </summary>
    public class TextCardBehaviourFactory : IPlacementBehaviourFactory
    {
        /// <summary>
        /// Gets or sets a value indicating whether category kickers should be displayed on top of Text cards.
        /// </summary>
        public bool ShowCategoryKicker { get; set; } = true;

        /// <inheritdoc />
        public IPlacementBehaviour CreateBehaviour(Random random)
        {
            // The flag is copied when the behaviour is created; changing the factory afterwards
            // does not affect behaviours already made.
            return new TextCardBehaviour()
            {
                ShowCategoryKicker = ShowCategoryKicker
            };
        }
    }
}
