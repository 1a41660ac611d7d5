/*
 * Creates each child stream factory in array order, wraps the results in a
 * LinearCompositeCardStream and registers it under UniqueName. Children that register themselves
 * in layoutStreams do so before the composite is added.
 */
using System;
using System.Collections.Generic;

namespace Shared.Core.Infrastructure.Layout
{
	public class LinearCompositeCardStreamFactory : ICardStreamFactory
	{
		public string UniqueName { get; set; }
		public ICardStreamFactory[] Streams { get; set; }

		public ICardStream CreateCardStream(Random random, CardStreams layoutStreams)
		{
			ArgumentValidator.ValidateNull(nameof(Streams), Streams);

			// Create all the cards from the stream
			var cardStreams = new List<ICardStream>();
			foreach (var stream in Streams)
			{
				cardStreams.Add(stream.CreateCardStream(random, layoutStreams));
			}

			// Create the concrete stream and track it
			var cardStream = new LinearCompositeCardStream(cardStreams);
			layoutStreams.AddStream(UniqueName, cardStream);

			return cardStream;
		}
	}
}
