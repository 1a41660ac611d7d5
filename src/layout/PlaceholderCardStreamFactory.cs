/*
 * Gets an IPlaceholderCardStream from the service locator and gives it the composite of the
 * configured behaviours, or null when Behaviours is absent. It then registers the stream under
 * UniqueName.
 */
using System;

namespace Shared.Core.Infrastructure.Layout
{
	public class PlaceholderCardStreamFactory : ICardStreamWithBehavioursFactory, ICardStreamFactory
	{
		// ICardStreamFactory implementation
		public string UniqueName { get; set; }
		
		// ICardStreamWithBehavioursFactory implementation.
		public IPlacementBehaviourFactory[] Behaviours { get; set; }

		public ICardStream CreateCardStream(Random random, CardStreams layoutStreams)
		{
			var cardStream = Locator.Instance.Resolve<IPlaceholderCardStream>();
			cardStream.Behaviour = this.CreateBehaviour(random);
			layoutStreams.AddStream(UniqueName, cardStream);

			return cardStream;
		}
	}
}
