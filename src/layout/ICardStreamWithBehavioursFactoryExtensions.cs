using System;
using System.Collections.Generic;

namespace Shared.Core.Infrastructure.Layout
{
	/// <summary>
	/// Provide a default implementation of the ICardStreamWithBehavioursFactory to create a composite behaviour from factories.
	/// </summary>
	public static class ICardStreamWithBehavioursFactoryExtensions
	{
		/// <summary>
		/// A null factory or null Behaviours gives null, and an empty list gives an empty
		/// composite. All factories share one random.
		/// </summary>
		public static IPlacementBehaviour CreateBehaviour(this ICardStreamWithBehavioursFactory factory, Random random)
		{
			if (factory?.Behaviours != null)
			{
				var behaviours = new List<IPlacementBehaviour>();
				foreach (var behaviourFactory in factory.Behaviours)
				{
					behaviours.Add(behaviourFactory.CreateBehaviour(random));
				}

				return new CompositePlacementBehaviour(behaviours);
			}

			return null;
		}
	}
}
