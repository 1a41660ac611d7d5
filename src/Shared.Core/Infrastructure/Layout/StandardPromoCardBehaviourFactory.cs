namespace Shared.Core.Infrastructure.Layout
{
    using System;

    /// <summary>
    ///  Generates a standard promo card behaviour, this behaviour places a 1x2 card with image overlay on the left, to the right will
    ///  place 3 1x1 cards per row for 2 rows, with the 3rd position empty in the 2nd row.
    /// </summary>
    public class StandardPromoCardBehaviourFactory : IPlacementBehaviourFactory
    {
        /// <inheritdoc />
        public IPlacementBehaviour CreateBehaviour(Random random)
        {
            // Each call creates a new behaviour, so no instance is shared between callers.
            return new StandardPromoCardBehaviour();
        }
    }
}
