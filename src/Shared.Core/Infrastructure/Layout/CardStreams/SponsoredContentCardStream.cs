/*
 * Holds sponsored content cards in a first-in, first-out queue, filled from the sponsorships
 * manager for the Placement assigned to this stream, so Placement should be set before
 * LoadCardsAsync. Loading fetches only when the queue is empty and turns each sponsorship message
 * with an absolute URL into a card. GetCards offers every queued card with placement info from the
 * behaviour, while TryConsumeCard accepts only the card at the head and dequeues it after
 * notifying the behaviour. HasMoreCards reports true even with an empty queue, and sponsored cards
 * are reported as not resizable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Shared.Core.Infrastructure.Analytics;
using Shared.Core.Infrastructure.Navigation;
using Shared.Core.Infrastructure.Sponsorships;
using Shared.Core.ViewModels.Content;

namespace Shared.Core.Infrastructure.Layout
{
    /// <summary>
    /// A class representing a stream of sponsored content cards.
    /// </summary>
    public class SponsoredContentCardStream : ISponsoredContentCardStream
    {
        private readonly ISponsorshipsManager sponsorshipsManager;
        private readonly Queue<ISponsoredContentCardViewModel> cards;

        public string Placement { get; set; }
        public IPlacementBehaviour Behaviour { get; set; }

        public SponsoredContentCardStream(ISponsorshipsManager sponsorshipsManager)
        {
            this.sponsorshipsManager = sponsorshipsManager;
            cards = new Queue<ISponsoredContentCardViewModel>();
        }

        public IEnumerable<CardInfo> GetCards(AbstractLayout layout, int rowIndex, int columnIndex)
        {
            // Select is lazy, so the queue is read and placement info computed only during
            // enumeration. Dequeuing through TryConsumeCard while this result is still being
            // enumerated changes the queue, and the queue's enumerator then throws
            // InvalidOperationException.
            return cards.Select(card =>
            {
                return new CardInfo
                {
                    Card = card,
                    PlacementInfo = Behaviour?.GetCardPlacementInfo(layout, card, rowIndex, columnIndex) ?? new CardPlacementInfo()
                };
            });
        }

        public bool HasMoreCards() => true;

        public bool IsCardResizable(ICard card) => !(card is ISponsoredContentCardViewModel);

        public async Task LoadCardsAsync(bool bypassCache = false)
        {
            // A second load keeps the remaining cards and does not fetch again; after OnDestroy
            // clears the queue, the next load fetches anew.
            if (cards.Count == 0)
            {
                await CreateSponsoredContentCardsAsync();
            }
        }

        public bool CanPageMoreCards() => false;
        public Task LoadCardsOfNextPageAsync(bool bypassCache = false) => Task.FromResult(0);

        public void OnDestroy() => cards.Clear();

        /// <summary>
        /// Any sponsored card is reported as accepted, but it is not put back into the queue.
        /// </summary>
        public bool PushCard(ICard card) => card is ISponsoredContentCardViewModel;

        public void Reset(CardLayoutStyleInfo info) => Behaviour?.Reset(info);

        public bool TryConsumeCard(AbstractCard card, AbstractLayout layout)
        {
            // Only the head can be consumed, so a later queued card returns false even though
            // GetCards offered it. The Count check keeps Peek from throwing on an empty queue.
            if (cards.Count > 0 && card.Card == cards.Peek())
            {
                // The behaviour is notified while the card is still at the head of the queue,
                // before the Dequeue.
                Behaviour?.OnCardPlaced(layout, card);

                cards.Dequeue();
                return true;
            }

            return false;
        }

        private async Task CreateSponsoredContentCardsAsync()
        {
            var sponsorship = await sponsorshipsManager.GetSponsorshipAsync(Placement);
            // A null sponsorship makes the left side null, which is not equal to false, so nothing
            // is enqueued.
            if (sponsorship?.Messages.IsNullOrEmpty() == false)
            {
                foreach (var message in sponsorship.Messages)
                {
                    // Messages whose Url is not an absolute URI, such as a relative path "/promo",
                    // are skipped without error.
                    if (Uri.TryCreate(message.Url, UriKind.Absolute, out var clickUri))
                    {
                        var card = new SponsoredContentCardViewModel(
                        Locator.Instance.Resolve<INavigator>(),
                        Locator.Instance.Resolve<IAnalyticsManager>(),
                        notifyVisibleEnabled: true,
                        notifyAvailableRequired: false)
                        {
                            Title = message.Title,
                            Description = message.Description,
                            ImageUrl = message.Image,
                            ClickUrl = clickUri,
                            Sponsor = sponsorship.Sponsor
                        };

                        cards.Enqueue(card);
                    }
                }
            }
        }
    }
}
