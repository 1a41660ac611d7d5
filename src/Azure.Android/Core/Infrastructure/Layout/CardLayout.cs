using System;
using System.Linq;
using System.Globalization;
using System.Threading.Tasks;
using System.Collections.Generic;
using Shared.Core.Infrastructure.Logging;

namespace Shared.Core.Infrastructure.Layout
{
	/// <summary>
	/// Lays cards out section by section into an AbstractLayout. It remembers where the last pass
	/// stopped so later calls can continue from there, and raises LayoutUpdated for each kind of
	/// change.
	/// </summary>
	public class CardLayout
	{
		/// <summary>
		/// Resume point for GenerateLayout. Clear and RefreshLayout zero it, so the next pass
		/// starts at the first section, row 0, column 0.
		/// </summary>
		private int currentSectionIndex;
		private int currentRowIndex;
		private int currentColumnIndex;
		private List<ISection> sections = new List<ISection>();

		public event EventHandler<LayoutChangedEventArgs> LayoutUpdated;
		public event EventHandler<CardLoadFailedEventArgs> CardLoadFailed;

		public AbstractLayout Layout { get; private set; }
		public int NumColumns { get; private set; }

		public int NumSections
		{
			get
			{
				return sections.Count;
			}
		}

		public ICardStream FallbackStream { get; set; }

		public CardLayout(int numColumns = 1)
		{
			Reset(numColumns);
		}

		/// <summary>
		/// Drops every section as well as every card. The Reset event carries the layout that was
		/// replaced.
		/// </summary>
		public void Reset(int numColumns)
		{
			var oldLayout = Layout;
			Clear(numColumns);
			OnLayoutReset(oldLayout);
		}

		public void AddSection(ISection section)
		{
			sections.Add(section);
		}

		/// <summary>
		/// Keeps the sections but rebuilds every card from the top into a fresh layout. Handlers
		/// come off the old cards first, so a failed load on a discarded card no longer raises
		/// CardLoadFailed.
		/// </summary>
		public void RefreshLayout(bool useCleanLineBreak)
		{
			this.currentSectionIndex = 0;
			this.currentRowIndex = 0;
			this.currentColumnIndex = 0;

			if (this.Layout != null)
			{
				RemoveEventHandlers(this.Layout.Cards);
			}

			var oldLayout = this.Layout;
			this.Layout = new AbstractLayout(this.NumColumns, null);
			this.GenerateLayout(useCleanLineBreak);
			OnLayoutRefreshed(oldLayout);
		}

		/// <summary>
		/// Continues from the stored resume point. If the earlier cards are still the prefix of the
		/// card list, only the new cards are reported. Otherwise the added and removed sets are
		/// reported instead.
		/// </summary>
		public void ExtendLayout(bool useCleanLineBreak)
		{
			var oldCards = Layout.Cards.ToList();
			var newCards = GenerateLayout(useCleanLineBreak);

			if (oldCards.SequenceEqual(Layout.Cards.Take(oldCards.Count)))
			{
				OnLayoutExtended(newCards);
			}
			else
			{
				var removedCards = oldCards.Except(Layout.Cards).ToList();
				var addedCards = Layout.Cards.Except(oldCards).ToList();

				// This case will only occur when cards are overriding (inserted) into the layout
				OnLayoutCardsChanged(addedCards, removedCards);
			}
		}

		/// <summary>
		/// Does nothing without a FallbackStream. Each card found in the layout is swapped for one
		/// drawn from that stream, at the same position and size. Where no replacement is found,
		/// the old card is put back. Cards not in the layout are skipped.
		/// </summary>
		public async Task ReplaceCardsAsync(IEnumerable<IAsyncCard> cards)
		{
			if (FallbackStream == null)
			{
				return;
			}

			Logger.Instance.LogMessage(typeof(CardLayout).Name, LoggingLevel.Information, "ReplaceCardsAsync: Replacing cards in layout");

			var oldCards = new List<AbstractCard>();
			var newCards = new List<AbstractCard>();

			foreach (var card in cards)
			{
				var oldCard = FindCard(card);
				if (oldCard != null)
				{
					Logger.Instance.LogMessage(
						nameof(CardLayout),
						LoggingLevel.Information,
						string.Format("{0}: card: ({1},{2}), w/h={3}/{4}",
							nameof(ReplaceCardsAsync),
							oldCard.RowIndex, oldCard.ColumnIndex,
							oldCard.Width, oldCard.Height));

					// True only while the old card is out of the layout, so the catch re-places it
					// only if the failure happened in that window.
					var removed = false;
					try
					{
						// Remove the card - this is important for our placement algorithm
						this.Layout.RemoveCard(oldCard);
						removed = true;

						// Query the stream, if we didn't find one the first time, attempt to load a new page of cards from the stream
						// We have to do this here because of LayoutRefreshHelper, after which streams will be cleared and would
						// just load the first page again
						var newCard = ReplaceCardInLayout(oldCard, FallbackStream);
						if (newCard == null && FallbackStream.CanPageMoreCards())
						{
							// Load the new page of cards, then attempt to find a replacement card to replace the old one with
							await FallbackStream.LoadCardsOfNextPageAsync();
							newCard = ReplaceCardInLayout(oldCard, FallbackStream);
						}
						// From here on a failure leaves the layout as it is, because the old card
						// is either replaced or re-placed below.
						removed = false;

						// If we found a new card at this position, replace the old card with the new one
						if (newCard != null)
						{
							Logger.Instance.LogMessage(typeof(CardLayout).Name, LoggingLevel.Information, "ReplaceCardsAsync: Card replaced");

							// We want to use these in an event after we've completed processing every card to replace
							oldCards.Add(oldCard);
							newCards.Add(newCard);
						}
						else
						{
							Logger.Instance.LogMessage(typeof(CardLayout).Name, LoggingLevel.Information, "ReplaceCardsAsync: Card failed to be replaced");

							// If there were no more cards in the stream, re-place the old card in the layout
							this.Layout.PlaceCard(oldCard.Card, oldCard.RowIndex, oldCard.ColumnIndex, oldCard.Width, oldCard.Height);
						}
					}
					catch (Exception exc)
					{
						// Could not add the card at this position (probably no room left + the stream is drained?)
						// Log this and swallow the exception
						Logger.Instance.LogMessage(typeof(CardLayout).Name, LoggingLevel.Error, exc, "ReplaceCardsAsync: Failed to replace card in layout");
						if (removed)
						{
							this.Layout.PlaceCard(oldCard.Card, oldCard.RowIndex, oldCard.ColumnIndex, oldCard.Width, oldCard.Height);
						}
					}
				}
				else
				{
					Logger.Instance.LogMessage(typeof(CardLayout).Name, LoggingLevel.Information, "ReplaceCardsAsync: Card could not be found");
				}
			}

			// Restores canonical order after the removals and placements above.
			this.Layout.OrderCardsCanonically();
			if (newCards.Any())
			{
				// Handlers are swapped and the Replace event is raised only when at least one card
				// actually changed.
				RemoveEventHandlers(oldCards);
				AttachEventHandlers(newCards);
				OnLayoutCardsReplaced(newCards, oldCards);
			}
		}

		private AbstractCard FindCard(IAsyncCard card)
		{
			foreach (var possible in this.Layout.Cards)
			{
				if (possible.Card == card)
				{
					return possible;
				}
			}

			return null;
		}

		/// <summary>
		/// Lays out sections from the resume point. A section that can still lay out more cards
		/// ends the pass and stays current, so the next call resumes it. A finished section
		/// advances to the next one. Returns only the cards placed in this pass.
		/// </summary>
		private IEnumerable<AbstractCard> GenerateLayout(bool useCleanLineBreak)
		{
			var cards = new List<AbstractCard>();
			while (currentSectionIndex < sections.Count)
			{
				ISection section = sections[currentSectionIndex];
				// A section is initialized once, with the position where its first card goes.
				if (!section.IsInitialized)
				{
					section.Initialize(Layout, currentRowIndex, currentColumnIndex);
				}

				cards.AddRange(section.DoLayout(useCleanLineBreak));

				// Recalculate where we should start filling in the next card
				this.Layout.FindNextFreeCardPosition(currentRowIndex, currentColumnIndex, out currentRowIndex, out currentColumnIndex);

				// Stop if there are more cards to layout, if not then move on to the
				// next section to layout cards from there
				if (section.CanLayoutMoreCards())
				{
					break;
				}
				else
				{
					currentSectionIndex++;
				}
			}

			this.Layout.OrderCardsCanonically();
			AttachEventHandlers(cards);
			return cards;
		}

		private void OnLayoutReset(AbstractLayout oldLayout)
		{
			var args = new LayoutChangedEventArgs(LayoutChangedAction.Reset, oldLayout, Layout);
			LayoutUpdated?.Invoke(this, args);
		}

		private void OnLayoutRefreshed(AbstractLayout oldLayout)
		{
			var args = new LayoutChangedEventArgs(LayoutChangedAction.Refresh, oldLayout, Layout);
			LayoutUpdated?.Invoke(this, args);
		}

		private void OnLayoutExtended(IEnumerable<AbstractCard> newCards)
		{
			var newCardsList = new List<AbstractCard>(newCards);
			// The last argument is the index of the first new card. For example, 12 cards in the
			// layout with 4 new gives 8.
			var args = new LayoutChangedEventArgs(LayoutChangedAction.Extend, Layout, newCardsList, Layout.NumCards - newCardsList.Count);
			LayoutUpdated?.Invoke(this, args);
		}

		private void OnLayoutCardsReplaced(List<AbstractCard> newCards, List<AbstractCard> oldCards)
		{
			var args = new LayoutChangedEventArgs(LayoutChangedAction.Replace, Layout, newCards, oldCards);
			LayoutUpdated?.Invoke(this, args);
		}

		private void OnLayoutCardsChanged(List<AbstractCard> addedCards, List<AbstractCard> removedCards)
		{
			var args = new LayoutChangedEventArgs(LayoutChangedAction.Updated, Layout, addedCards, removedCards);
			LayoutUpdated?.Invoke(this, args);
		}

		private void Clear(int numColumns)
		{
			sections.Clear();
			currentSectionIndex = 0;
			currentRowIndex = 0;
			currentColumnIndex = 0;

			this.NumColumns = numColumns;
			if (this.Layout != null)
			{
				RemoveEventHandlers(this.Layout.Cards);
			}

			Layout = new AbstractLayout(numColumns, null);
		}

		private void AttachEventHandlers(IEnumerable<AbstractCard> cards)
		{
			foreach (var c in cards.ToList())
			{
				if (c.Card is IAsyncCard asyncCard)
				{
					// Removing first keeps the handler from being attached twice when a card is
					// passed in again. A double attachment would raise CardLoadFailed twice per
					// failure.
					asyncCard.LoadFailed -= OnCardLoadFailed;
					asyncCard.LoadFailed += OnCardLoadFailed;
				}
			}
		}

		private void RemoveEventHandlers(IEnumerable<AbstractCard> cards)
		{
			foreach (var c in cards.ToList())
			{
				if (c.Card is IAsyncCard asyncCard)
				{
					asyncCard.LoadFailed -= OnCardLoadFailed;
				}
			}
		}

		private void OnCardLoadFailed(object sender, EventArgs args)
		{
			var card = sender as IAsyncCard;
			if (card != null)
			{
				// Unsubscribes so a card reports a failure at most once until it is attached
				// again.
				card.LoadFailed -= OnCardLoadFailed;
				CardLoadFailed?.Invoke(this, new CardLoadFailedEventArgs(card));
			}
		}

		/// <summary>
		/// Tries the stream's cards in order at the old card's position. Only a card whose allowed
		/// sizes include the old card's size is placed, and it is kept only if the stream consumes
		/// it. Returns null if none qualifies.
		/// </summary>
		private AbstractCard ReplaceCardInLayout(AbstractCard oldCard, ICardStream stream)
		{
			AbstractCard newCard = null;

			var cardSize = CardSizeHelpers.GetCardSize(oldCard.Width, oldCard.Height);
			foreach (var item in stream.GetCards(Layout, oldCard.RowIndex, oldCard.ColumnIndex))
			{
				if ((cardSize & item.PlacementInfo.CardSizes) != 0)
				{
					newCard = Layout.PlaceCard(item.Card, oldCard.RowIndex, oldCard.ColumnIndex, oldCard.Width, oldCard.Height);

					// If the replacement stream successfully consumes the new card we stop processing (stream returns false
					// if the card should not be replaced, e.g. it contains a card we have already displayed)
					if (stream.TryConsumeCard(newCard, Layout))
					{
						break;
					}
					else
					{
						// A rejected card is taken out again so the position stays free for the
						// next candidate.
						Layout.RemoveCard(newCard);
						newCard = null;
					}
				}
			}

			return newCard;
		}
	}
}
