/*
 * Fills the manager's three converters, one name table each for sections, card streams and
 * placement behaviours, pairing each key with a concrete factory class. RegisterFactories must run
 * after manager.Initialize, because the converter properties stay null until then. It must also
 * run before any layout JSON is deserialized.
 */
namespace Shared.Core.Infrastructure.Layout
{
	/// <summary>
	/// This class is meant to be launched at application startup to register the various concrete types 
	/// to be containered in the CardLayoutFactoryManager's JSON converters.
	/// </summary>
	public static class CardLayoutFactoryRegistration
	{
		/// <summary>
		/// Each key is the name layout JSON uses for that type, so renaming a key changes what the
		/// JSON has to say.
		/// </summary>
		public static void RegisterFactories(CardLayoutFactoryManager manager)
		{
			// Section kinds. RepeatingSection names no stream itself and instead wraps another
			// section factory given in its Section property.
			manager.SectionFactoryConverter.RegisterCreationType("OneColumnStandardSection", typeof(OneColumnStandardSectionFactory));
			manager.SectionFactoryConverter.RegisterCreationType("TwoColumnStandardSection", typeof(TwoColumnStandardSectionFactory));
			manager.SectionFactoryConverter.RegisterCreationType("MultiColumnStandardSection", typeof(MultiColumnStandardSectionFactory));
			manager.SectionFactoryConverter.RegisterCreationType("MosaicSection", typeof(MosaicSectionFactory));
			manager.SectionFactoryConverter.RegisterCreationType("RepeatingSection", typeof(RepeatingSectionFactory));
			manager.SectionFactoryConverter.RegisterCreationType("HeroSection", typeof(HeroSectionFactory));
			manager.SectionFactoryConverter.RegisterCreationType("CustomCardSizeStandardSection", typeof(CustomCardSizeStandardSectionFactory));

			// Stream kinds. The composite and reference kinds draw on other streams, so their JSON
			// entries nest further stream factories or name an existing stream.
			manager.CardStreamFactoryConverter.RegisterCreationType("WrappedCardStream", typeof(WrappedCardStreamFactory));
			manager.CardStreamFactoryConverter.RegisterCreationType("ReferenceCardStream", typeof(ReferenceCardStreamFactory));
			manager.CardStreamFactoryConverter.RegisterCreationType("LinearCompositeCardStream", typeof(LinearCompositeCardStreamFactory));
			manager.CardStreamFactoryConverter.RegisterCreationType("RandomCompositeCardStream", typeof(RandomCompositeCardStreamFactory));
			manager.CardStreamFactoryConverter.RegisterCreationType("PlaceholderCardStream", typeof(PlaceholderCardStreamFactory));
			manager.CardStreamFactoryConverter.RegisterCreationType("SponsoredContentCardStream", typeof(SponsoredContentCardStreamFactory));
			manager.CardStreamFactoryConverter.RegisterCreationType("TopicPromoCardStream", typeof(TopicPromoCardStreamFactory));
			
			// Placement behaviours, such as those in the Behaviours array of placeholder and
			// sponsored stream entries, which are combined into one composite behaviour.
			manager.PlacementBehaviourFactoryConverter.RegisterCreationType("CardSizesBehaviour", typeof(CardSizesBehaviourFactory));
			manager.PlacementBehaviourFactoryConverter.RegisterCreationType("IntervalPlacementBehaviour", typeof(IntervalPlacementBehaviourFactory));
			manager.PlacementBehaviourFactoryConverter.RegisterCreationType("MaxCardsPlacementBehaviour", typeof(MaxCardsPlacementBehaviourFactory));
			manager.PlacementBehaviourFactoryConverter.RegisterCreationType("StandardCardBehaviour", typeof(StandardCardBehaviourFactory));
			manager.PlacementBehaviourFactoryConverter.RegisterCreationType("StandardContentCardBehaviour", typeof(StandardContentCardBehaviourFactory));
			manager.PlacementBehaviourFactoryConverter.RegisterCreationType("StandardPlaceholderCardBehaviour", typeof(StandardPlaceholderCardBehaviourFactory));
			manager.PlacementBehaviourFactoryConverter.RegisterCreationType("StandardPromoCardBehaviour", typeof(StandardPromoCardBehaviourFactory));
			manager.PlacementBehaviourFactoryConverter.RegisterCreationType("SponsoredContentCardBehaviour", typeof(SponsoredContentCardBehaviourFactory));
			manager.PlacementBehaviourFactoryConverter.RegisterCreationType("TextCardBehaviour", typeof(TextCardBehaviourFactory));
		}
	}
}
