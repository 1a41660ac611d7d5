/*
 * Creates each weighted child in array order, pairs the created stream with its Weight and builds
 * a RandomCompositeCardStream that receives the same random source. The composite is then
 * registered under UniqueName.
 */
using System;
using System.Collections.Generic;

namespace Shared.Core.Infrastructure.Layout
{
	public class RandomCompositeCardStreamFactory : ICardStreamFactory
	{
		public string UniqueName { get; set; }
		public WeightedStreamFactory[] Streams { get; set; }

		public ICardStream CreateCardStream(Random random, CardStreams layoutStreams)
		{
			ArgumentValidator.ValidateNull(nameof(Streams), Streams);

			// Create all the cards from the stream
			var cardStreams = new List<RandomCompositeCardStream.WeightedStream>();
			foreach (var stream in Streams)
			{
				var createdStream = stream.Stream.CreateCardStream(random, layoutStreams);
				cardStreams.Add(new RandomCompositeCardStream.WeightedStream(stream.Weight, createdStream));
			}

			var cardStream = new RandomCompositeCardStream(cardStreams, random);
			layoutStreams.AddStream(UniqueName, cardStream);

			return cardStream;
		}

		/// <summary>
		/// One JSON entry, made of a nested stream factory and the integer weight paired with it in
		/// the composite.
		/// </summary>
		public class WeightedStreamFactory
		{
			public int Weight { get; set; }
			public ICardStreamFactory Stream { get; set; }
		}
	}
}
