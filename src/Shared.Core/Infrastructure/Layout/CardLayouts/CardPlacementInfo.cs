namespace Shared.Core.Infrastructure.Layout
{
    /// <summary>
    /// A constraint that must be applied to a given card-info object.
    /// </summary>
    public class CardPlacementInfo
    {
        /// <summary>
        /// Limit the set of card sizes this card can be resized to. Note
        /// that if an existing set of constraints are present, we perform
        /// an AND on merge.
        /// </summary>
        public CardSizes CardSizes { get; set; } = CardSizes.All;

        /// <summary>
        /// The placement type associated with the given card.
        /// </summary>
        /// <value>The type of the placement.</value>
        public CardPlacementType PlacementType { get; set; }

        /// <summary>
        /// Merges this with the specified other.
        /// 
        /// Note that the idea is to intersect the constraints between the two sets.
        /// I.e, the card sizes of both are intersected and a placement type other
        /// than none in the other replaces the placement type of this.
        /// </summary>
        /// <param name="other">An other.</param>
        public void Merge(CardPlacementInfo other)
        {
            // Bitwise AND of the flags. For example, this allowing Small and Medium merged with
            // other allowing Medium and Large leaves only Medium. An empty result means the card
            // fits nowhere.
            CardSizes &= other.CardSizes;

            // A None placement type in other keeps the current type, so an unconstrained inner
            // source never erases an outer placement type.
            PlacementType = other.PlacementType == CardPlacementType.None ? PlacementType : other.PlacementType;
        }
    }
}
