/*
 * Acts as a single card stream by passing every call to the child streams that a subclass supplies
 * through Streams. Claims such as consuming or pushing a card stop at the first child that accepts
 * it, while reset, loading and destroy go to every child. GetCards joins the children's cards in
 * child order.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace Shared.Core.Infrastructure.Layout
{
	public abstract class CompositeCardStream : ICardStream
	{
		protected abstract IEnumerable<ICardStream> Streams { get; }

		public virtual bool TryConsumeCard(AbstractCard card, AbstractLayout layout)
		{
			// Any stops at the first child that returns true, so at most one child consumes the
			// card; with no children the result is false.
			return Streams.Any(stream =>
			{
				return stream.TryConsumeCard(card, layout);
			});
		}

		public virtual bool PushCard(ICard card)
		{
			// As with consuming, the first child that accepts the pushed card ends the search.
			return Streams.Any(stream =>
			{
				return stream.PushCard(card);
			});
		}

		public virtual bool HasMoreCards()
		{
			return this.Streams.Any(stream =>
			{
				return stream.HasMoreCards();
			});
		}

		public virtual IEnumerable<CardInfo> GetCards(AbstractLayout layout, int rowIndex, int columnIndex)
		{
			// SelectMany is lazy, so each child is queried only as the caller enumerates, and
			// earlier children's cards come first.
			return this.Streams.SelectMany(stream =>
			{
				return stream.GetCards(layout, rowIndex, columnIndex);
			});
		}

		public virtual bool IsCardResizable(ICard card)
		{
			// A card counts as resizable only if every child agrees; with no children this returns
			// true.
			foreach (var stream in this.Streams)
			{
				if (!stream.IsCardResizable(card))
				{
					return false;
				}
			}

			return true;
		}

		public virtual void Reset(CardLayoutStyleInfo info)
		{
			foreach (var stream in Streams)
			{
				stream.Reset(info);
			}
		}

		public virtual async Task LoadCardsAsync(bool bypassCache = false)
		{
			// With no children nothing is awaited and the task completes at once.
			if (Streams.Any())
			{
				await Task.WhenAll(Streams.Select(stream =>
				{
					return stream.LoadCardsAsync(bypassCache);
				})).ConfigureAwait(false);
			}
		}

		public virtual bool CanPageMoreCards()
		{
			return Streams.Any(stream => stream.CanPageMoreCards());
		}

		public virtual async Task LoadCardsOfNextPageAsync(bool bypassCache = false)
		{
			if (Streams.Any())
			{
				await Task.WhenAll(Streams.Select(stream =>
				{
					return stream.LoadCardsOfNextPageAsync(bypassCache);
				}));
			}
		}

		public virtual void OnDestroy()
		{
			foreach (var stream in Streams)
			{
				stream.OnDestroy();
			}
		}
	}
}
