/*
 * Treats two favorites as equal when they share an Id, compared ignoring case, and the same Type;
 * a favorite with a null Id equals only itself.
 */
using System;
using System.Collections.Generic;
using Shared.Core.Models;

namespace Shared.Core.Infrastructure.Comparers
{
    public class FavoriteComparer : IEqualityComparer<IFavorite>
    {
        public static readonly FavoriteComparer Comparer = new FavoriteComparer();

        public bool Equals(IFavorite? x, IFavorite? y)
        {
            if (ReferenceEquals(x, y)) return true;
            if (x is null || y is null) return false;

            if (x.Id is not null && y.Id is not null && string.Equals(x.Id, y.Id, StringComparison.OrdinalIgnoreCase) && x.Type == y.Type)
            {
                return true;
            }

            return false;
        }

        public int GetHashCode(IFavorite obj)
        {
            if (obj?.Id is null) return 0;
            // Only the Id is hashed, with the same case rule, so favorites that compare equal
            // always share a hash.
            return StringComparer.OrdinalIgnoreCase.GetHashCode(obj.Id);
        }
    }
}
