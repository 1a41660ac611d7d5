/*
 * Describes a favorite by type, name and id, and requires equality checks against other favorites.
 */
using System;

namespace Shared.Core.Models 
{
    public interface IFavorite : IEquatable<IFavorite>
    {
        FavoriteType Type { get; }
        string Name { get; set; }
        string Id { get; set; }
    }
}
