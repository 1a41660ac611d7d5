/*
 * Wraps the stream already registered as ReferenceCardStreamName and registers the wrapper under
 * its own UniqueName. The lookup happens at creation, so the referenced stream must come earlier
 * in the creation order.
 */
using System;

namespace Shared.Core.Infrastructure.Layout
{
	public class ReferenceCardStreamFactory : ICardStreamFactory
	{
		// ICardStreamFactory implementation
		public string UniqueName { get; set; }

		// Stream specific properties
		public string ReferenceCardStreamName { get; set; }

		public ICardStream CreateCardStream(Random random, CardStreams layoutStreams)
		{
			ArgumentValidator.ValidateNullOrWhiteSpace(nameof(ReferenceCardStreamName), ReferenceCardStreamName);

			var cardStream = new ReferenceCardStream(layoutStreams.GetStream(ReferenceCardStreamName));
			layoutStreams.AddStream(UniqueName, cardStream);

			return cardStream;
		}
	}
}
