/*
 * Models a user's favourites as a list that can filter out the entries a subclass accepts, plus a
 * type that copies a topic into a favourite. FavoritesBase reads the comma-separated
 * "ExcludedTopics" setting when it is constructed. Favorites accepts only topic favourites, and
 * FavoriteTopic copies a Topic's fields and compares by Id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Shared.Core.Infrastructure;
using Shared.Core.Infrastructure.Configuration;
using Shared.Core.Infrastructure.Extensions;

namespace Shared.Core.Models
{
	public sealed class Favorites : FavoritesBase<IFavorite>
	{
		public Favorites(IConfigurationManager configurationManager) : base(configurationManager)
		{
		}

		public Favorites(
			IConfigurationManager configurationManager,
			IEnumerable<IFavorite> interest) : base(interest, configurationManager)
		{
		}

		protected override bool IsSupported(IFavorite interest)
		{
			// A null entry gives false, because the null-conditional comparison with Topic is
			// false.
			return interest?.Type == FavoriteType.Topic;
		}
	}

	public abstract class FavoritesBase<TFavorite> : List<TFavorite>
	{
		protected ICollection<string> excludedTopics;
		protected readonly IConfigurationManager configurationManager;

		protected FavoritesBase(IConfigurationManager configurationManager)
		{
			this.configurationManager = configurationManager;
			// configurationManager must be assigned before this call, because
			// GetConfigExcludedTopics reads it.
			excludedTopics = GetConfigExcludedTopics();
		}

		protected FavoritesBase(
			IEnumerable<TFavorite> favorite,
			IConfigurationManager configurationManager) : base(favorite)
		{
			this.configurationManager = configurationManager;
			excludedTopics = GetConfigExcludedTopics();
		}

		protected abstract bool IsSupported(TFavorite favorite);

		public IList<TFavorite> GetSupportedFavorites()
		{
			// Returns a new list, so later changes to this collection do not affect the result.
			return this.Where(f => IsSupported(f))
								.ToList();
		}

		protected ICollection<string> GetConfigExcludedTopics()
		{
			var value = configurationManager.Custom.GetString("ExcludedTopics", string.Empty);

			// For example, "a,,b" gives "a" and "b": empty pieces are dropped, but spaces around
			// names are kept. A blank setting gives an empty array.
			return !string.IsNullOrWhiteSpace(value) ? value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries) : new string[0];
		}
	}

	public sealed class FavoriteTopic : Topic, IFavorite, IEquatable<FavoriteTopic>
	{
		public FavoriteType Type { get; } = FavoriteType.Topic;

		public FavoriteTopic()
		{

		}

		public FavoriteTopic(Topic topic)
		{
			Id = topic.Id;
			Name = topic.Name;
			ShortName = topic.ShortName;
			Description = topic.Description;
			Parent = topic.Parent;
			Images = topic.Images;
			// The Images and Services lists are shared with the source topic, not copied, and
			// Market is not set from it.
			Services = topic.Services;
		}

		public string Market { get; set; }

		public bool Equals(IFavorite other)
		{
			// Matches any favourite of topic type with the same Id, not just FavoriteTopic
			// instances.
			return other != null && other.Type == FavoriteType.Topic && other.Id == Id;
		}

		public bool Equals(FavoriteTopic other)
		{
			return other != null && other.Id == Id;
		}
	}
}
