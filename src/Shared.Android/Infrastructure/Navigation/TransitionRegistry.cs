using Activity = Android.App.Activity;
using System;
using System.Collections.Generic;
using System.Linq;

using Shared.Core.Infrastructure.Extensions;
using Shared.Core.Infrastructure.Logging;

namespace Shared.Android.Infrastructure.Navigation
{
	/// <summary>
	/// Factory class to manage storing transition data and building typesafe navigation objects.
	/// This class is only valid for android specific navigation but could be extended to
	/// store transition information for other backends.
	/// </summary>
	public sealed class TransitionRegistry
	{
		/// <summary>
		/// Holds the default transition for each target type.
		/// </summary>
		private readonly IDictionary<Type, TransitionNavData> targetViewToInOutTransitions =
			new Dictionary<Type, TransitionNavData>();

		/// <summary>
		/// Holds overrides keyed first by target type, then by source type.
		/// </summary>
		private readonly IDictionary<Type, Dictionary<Type, TransitionNavData>> targetViewToSourceViewDictionary =
			new Dictionary<Type, Dictionary<Type, TransitionNavData>>();

		/// <summary>
		/// Registers the transition data for an a particular target View type.  The forward and backward transition data
		/// sets are used even if the view was navigated from a different type of view.
		/// </summary>
		/// <param name="targetViewType"></param>
		/// <param name="inTransition"></param>
		/// <param name="outTransition"></param>
		public void RegisterTransition(
			Type targetViewType,
			int inTransition,
			int outTransition)
		{
			// Registering the same target type again replaces its earlier default.
			RegisterTransition(targetViewToInOutTransitions, targetViewType, inTransition, outTransition);
		}

		/// <summary>
		/// It is sometimes necessary to have a special transition from one view to another but still default to
		/// a standard transition elsewhere.  This regists a different in and out transition based on the source
		/// target view type.
		/// </summary>
		/// <param name="targetViewType"></param>
		/// <param name="sourceViewType"></param>
		/// <param name="inTransition"></param>
		/// <param name="outTransition"></param>
		public void RegisterTransition(
			Type targetViewType,
			Type sourceViewType,
			int inTransition,
			int outTransition)
		{
			// A null target type throws here. The inner table is created on the first override
			// registered for that target.
			if (!targetViewToSourceViewDictionary.ContainsKey(targetViewType))
			{
				targetViewToSourceViewDictionary[targetViewType] = new Dictionary<Type, TransitionNavData>();
			}
			RegisterTransition(targetViewToSourceViewDictionary[targetViewType], sourceViewType, inTransition, outTransition);
		}

		private void RegisterTransition(IDictionary<Type, TransitionNavData> dictionary, Type key, int inTransition, int outTransition)
		{
			// Indexer assignment overwrites a duplicate key instead of throwing.
			dictionary[key] = new TransitionNavData(inTransition, outTransition);
		}

		public TransitionNavData GetTransition(Type targetViewModelType)
		{
			return targetViewToInOutTransitions.GetDictionaryValueOrNull(targetViewModelType);
		}

		/// <summary>
		/// The source-specific override wins; otherwise this falls back to the target's default, or
		/// returns null. For example, with default (1, 2) and an override from B of (3, 4),
		/// navigating from B gives (3, 4) and from C gives (1, 2).
		/// </summary>
		public TransitionNavData GetTransition(Type targetViewModelType, Type sourceViewModelType)
		{
			var transitionDictionary =
				targetViewToSourceViewDictionary.GetDictionaryValueOrNull(targetViewModelType);
			var navData = transitionDictionary.GetDictionaryValueOrNull(sourceViewModelType);
			if (navData == null)
			{
				navData = GetTransition(targetViewModelType);
			}

			return navData;
		}
	}
}
