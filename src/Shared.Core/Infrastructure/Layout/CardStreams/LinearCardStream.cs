using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Threading.Tasks;
using Shared.Core.Infrastructure.Analytics;
using Shared.Core.Infrastructure.Localization;
using Shared.Core.Infrastructure.Navigation;
using Shared.Core.Infrastructure.URLs;
using Shared.Core.Models;
using Shared.Core.ViewModels.Content;

namespace Shared.Core.Infrastructure.Layout
{
    /// <summary>
    /// A class representing a linear queue of cards that are read from sequentially.
    /// </summary>
    public abstract class LinearCardStream : ICardStreamWithBehaviour
    {
        /// <summary>
        /// Cards before StreamIndex have been consumed and cards from StreamIndex on are still
        /// pending. Consuming and pushing only reorder this list, and Reset rebuilds it from
        /// OrigCards.
        /// </summary>
        private List<IContentCardViewModel> cards = new List<IContentCardViewModel>();

        /// <summary>
        /// The list of all cards in order.
        /// </summary>
        /// <value>The card list.</value>
        public ImmutableList<IContentCardViewModel> OrigCards { get; private set; } =
            ImmutableList<IContentCardViewModel>.Empty;

        /// <summary>
        /// The maximum distance the stream can look ahead to match the next card. 
        /// 
        /// Example: If the next expected card is "A" and there is a sponsored content card "X" immediately 
        /// followed by card "B" the sponsored content card will be skipped rather than played prematurely 
        /// since the look-ahead distance is 2.  The stream is biased to always prefer the immediate card
        /// given a max-look ahead distance > 1.
        /// </summary>
        /// <value>The max card look ahead distance.</value>
        protected int MaxCardLookAhead {  get; set; } = -1;
        public IPlacementBehaviour Behaviour { get; set; }

        public int StreamIndex { get; private set; }

        /// <summary>
        /// Counts consumed cards as well as pending ones.
        /// </summary>
        public int CardCount => cards.Count;

        public IEnumerable<IContentCardViewModel> Cards => cards;

        /// <summary>
        /// Loads the cards of the stream.
        /// </summary>
        /// <param name="bypassCache">Whether cached content is skipped.</param>
        public abstract Task LoadCardsAsync(bool bypassCache = false);

        public abstract bool CanPageMoreCards();

        public abstract Task LoadCardsOfNextPageAsync(bool bypassCache = false);

        public virtual bool TryConsumeCard(AbstractCard card, AbstractLayout layout)
        {
            // A look-ahead of zero or less means the whole rest of the list is searched. The
            // Math.Min keeps the FindIndex range inside the list, and once the list is used up the
            // count is 0 and nothing matches. Matching is by reference.
            var index = MaxCardLookAhead > 0
                ? cards.FindIndex(
                    StreamIndex,
                    Math.Min(MaxCardLookAhead, cards.Count - StreamIndex),
                    c => c == card.Card)
                : cards.FindIndex(StreamIndex, c => c == card.Card);

            if (index >= 0)
            {
                // Switch up the order of the cards to make the 
                // found card the next one in the queue.
                if (index != StreamIndex)
                {
                    // Moving the found card to StreamIndex keeps the consumed cards a contiguous
                    // prefix. The cards it skipped over shift back by one and stay pending.
                    var tempCard = cards[index];
                    cards.RemoveAt(index);
                    cards.Insert(StreamIndex, tempCard);
                }

                // The behaviour is told only after the index has advanced, so it sees the card as
                // already consumed.
                StreamIndex++;

                Behaviour?.OnCardPlaced(layout, card);
                return true;
            }

            return false;
        }

        public bool PushCard(ICard card)
        {
            // A consumed card is pulled out and reinserted just before the read position, and the
            // position steps back onto it so it is read next. For example, [a,b,c,d] at 2, pushing
            // a, gives [b,a,c,d] at 1.
            var index = cards.FindIndex(c => c == card);
            if (index >= 0)
            {
                // Move the given card to the front of the queue
                var tempCard = cards[index];
                cards.RemoveAt(index);
                StreamIndex--;
                cards.Insert(StreamIndex, tempCard);
                return true;
            }

            return false;
        }

        public bool IsCardResizable(ICard card) => true;

        public bool HasMoreCards() => StreamIndex < cards.Count;

        public IEnumerable<CardInfo> GetCards(AbstractLayout layout, int rowIndex, int columnIndex)
        {
            // Note that we deliberately don't use enumerators to iterate over the results. A few reasons for this:
            // 1. We are already enumerating elsewhere and want to avoid enumerator invalidation errors (i.e can't enumerate twice)
            // 2. We are blending multiple streams and being able to look ahead in the stream is super helpful for packing (hence being able to get index of current stream position).
            // If we need to avoid this we can always mark these results as a materialized-enumerator (which is really just a list and has no overhead).
            int maxIndex = MaxCardLookAhead > 0
                ? Math.Min(cards.Count, StreamIndex + MaxCardLookAhead)
                : cards.Count;
            // The body runs lazily on each enumeration, so it reads StreamIndex and the list as
            // they are at that time. Each card gets a fresh CardPlacementInfo.
            for (int i = StreamIndex; i < maxIndex; ++i)
            {
                var placementInfo = Behaviour?.GetCardPlacementInfo(layout, cards[i], rowIndex, columnIndex) ?? new CardPlacementInfo();
                var info = new CardInfo {Card = cards[i], PlacementInfo = placementInfo};
                yield return info;
            }
        }

        /// <summary>
        /// Undoes every reorder from consume and push and starts reading from the first card again.
        /// </summary>
        public void Reset(CardLayoutStyleInfo info)
        {
            StreamIndex = 0;
            cards.Clear();
            cards.AddRange(OrigCards);

            Behaviour?.Reset(info);
        }

        public virtual void OnDestroy()
        {
        }

        /// <summary>
        /// A null sequence leaves the stream empty. OrigCards is taken as a snapshot here so that
        /// Reset can restore this order later.
        /// </summary>
        protected void SetCards(IEnumerable<IContentCardViewModel> cards)
        {
            this.cards.Clear();
            if (cards != null)
            {
                this.cards.AddRange(cards);
            }

            OrigCards = ImmutableList.Create(this.cards.ToArray());
        }

        /// <summary>
        /// Appends the given cards to the orig-cards and the current-run cards
        /// </summary>
        protected void AppendCards(IEnumerable<IContentCardViewModel> cards)
        {
            // Both lists receive the cards so that a later Reset keeps the appended page.
            OrigCards = OrigCards.AddRange(cards);
            this.cards.AddRange(cards);
        }

        protected ContentCardViewModel CreateContributingMessageCard(string contentPath, string contentTitle)
        {
            var urls = Locator.Instance.Resolve<IUrls>();
            var strings = Locator.Instance.Resolve<IStrings>();
            // The Uri constructor throws if the returned string is not a valid absolute URI.
            var contributeUrl = new Uri(urls.GetContributingUrl(contentPath, contentTitle));

            return new ContentCardViewModel(
                new Content(
                    strings.GetString("contribution_message_title"),
                    null,
                    ContentType.Article,
                    null,
                    null,
                    null,
                    false,
                    contributeUrl,
                    contributeUrl,
                    editUrl: null,
                    shareUrl: contributeUrl,
                    sourceUrl: null,
                    heat: 0,
                    serviceName: string.Empty,
                    customData: strings.GetString("contribution_button_label")),
                null,
                Locator.Instance.Resolve<INavigator>(),
                Locator.Instance.Resolve<IStrings>())
            {
                CardType = ContentCardType.Message,

                ShouldOpenInExternalBrowser = false
            };
        }
    }
}
