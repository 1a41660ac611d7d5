namespace Shared.Core.Infrastructure.Layout
{
    /// <summary>
    /// A class representing information for a given card that can be queried from a
    /// card-stream object.
    ///
    /// The object aggregates a "card" with its placement information (i.e, the sizes 
    /// this card can be considered for and the placement type).
    /// </summary>
    public class CardInfo
    {
        /// <summary>
        /// The card being queried.
        /// </summary>
        /// <value>The card info.</value>
        public ICard Card { get; set; }

        /// <summary>
        /// Card placement information for the given card.
        /// </summary>
        /// <value>The placement info.</value>
        public CardPlacementInfo PlacementInfo { get; set; }
    }
}
