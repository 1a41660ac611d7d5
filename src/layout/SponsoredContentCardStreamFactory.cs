/*
 * Produces the sponsored stream only when the Sponsorships feature is enabled. In both branches
 * the result is registered under UniqueName, so sections and references naming it still find a
 * stream.
 */
using Shared.Core.Infrastructure.Features;
using System;
using System.Linq;

namespace Shared.Core.Infrastructure.Layout
{
	public class SponsoredContentCardStreamFactory : ICardStreamWithBehavioursFactory, ICardStreamFactory
	{
		// ICardStreamFactory implementation
		public string UniqueName { get; set; }

		// ICardStreamWithBehavioursFactory implementation.
		public IPlacementBehaviourFactory[] Behaviours { get; set; }

		// Stream specific properties
		public string Placement { get; set; }

		public ICardStream CreateCardStream(Random random, CardStreams streams)
		{
			if (FeatureService.IsFeatureEnabled(FeatureType.Sponsorships.ToString()))
			{
				var cardStream = Locator.Instance.Resolve<ISponsoredContentCardStream>();
				// Placement passes through as configured; Behaviour is the composite of
				// Behaviours, or null when none are set.
				cardStream.Placement = this.Placement;
				cardStream.Behaviour = this.CreateBehaviour(random);
				streams.AddStream(UniqueName, cardStream);

				return cardStream;
			}
			else
			{
				// Feature flag was off so return an empty composite stream - essentially the stream is disabled.
				var cardStream = new LinearCompositeCardStream(Enumerable.Empty<ICardStream>());
				streams.AddStream(UniqueName, cardStream);

				return cardStream;
			}
		}

		private IFeatureService featureService;
		/// <summary>
		/// Resolved from the locator on first use and cached for later calls on this factory
		/// instance.
		/// </summary>
		private IFeatureService FeatureService { get { return featureService ?? (featureService = Locator.Instance.Resolve<IFeatureService>()); } }
	}
}
