namespace Shared.Core.Infrastructure.Layout
{
	/// <summary>
	/// This class is meant to be launched at application startup to register the various concrete types 
	/// to be containered in the CardLayoutFactoryManager's JSON converters.
	/// </summary>
	public static class CardLayoutFactoryRegistration
	{
		public static void RegisterFactories(CardLayoutFactoryManager manager)
		{
			manager.SectionFactoryConverter.RegisterCreationType("OneColumnStandardSection", typeof(OneColumnStandardSectionFactory));
			manager.SectionFactoryConverter.RegisterCreationType("TwoColumnStandardSection", typeof(TwoColumnStandardSectionFactory));
			manager.SectionFactoryConverter.RegisterCreationType("MultiColumnStandardSection", typeof(MultiColumnStandardSectionFactory));
			manager.SectionFactoryConverter.RegisterCreationType("MosaicSection", typeof(MosaicSectionFactory));
			manager.SectionFactoryConverter.RegisterCreationType("RepeatingSection", typeof(RepeatingSectionFactory));
			manager.SectionFactoryConverter.RegisterCreationType("HeroSection", typeof(HeroSectionFactory));
			manager.SectionFactoryConverter.RegisterCreationType("CustomCardSizeStandardSection", typeof(CustomCardSizeStandardSectionFactory));

			manager.CardStreamFactoryConverter.RegisterCreationType("WrappedCardStream", typeof(WrappedCardStreamFactory));
			manager.CardStreamFactoryConverter.RegisterCreationType("ReferenceCardStream", typeof(ReferenceCardStreamFactory));
			manager.CardStreamFactoryConverter.RegisterCreationType("LinearCompositeCardStream", typeof(LinearCompositeCardStreamFactory));
			manager.CardStreamFactoryConverter.RegisterCreationType("RandomCompositeCardStream", typeof(RandomCompositeCardStreamFactory));
			
			manager.PlacementBehaviourFactoryConverter.RegisterCreationType("CardSizesBehaviour", typeof(CardSizesBehaviourFactory));
			manager.PlacementBehaviourFactoryConverter.RegisterCreationType("IntervalPlacementBehaviour", typeof(IntervalPlacementBehaviourFactory));
			manager.PlacementBehaviourFactoryConverter.RegisterCreationType("MaxCardsPlacementBehaviour", typeof(MaxCardsPlacementBehaviourFactory));
		}
	}
}
