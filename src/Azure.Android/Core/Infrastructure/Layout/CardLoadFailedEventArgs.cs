/*
 * Carries the async card whose load failed to the event's subscribers.
 */
namespace Shared.Core.Infrastructure.Layout
{
	public class CardLoadFailedEventArgs
	{
		public CardLoadFailedEventArgs(IAsyncCard card)
		{
			Card = card;
		}

		public IAsyncCard Card { get; private set; }
	}
}
