/*
 * Builds an IEqualityComparer from delegates so equality can be defined inline.
 */
using System;
using System.Collections.Generic;

namespace Shared.Core.Infrastructure.Comparers
{
    /// <summary>
    /// Fast lambda equality comparer
    /// </summary>
    /// <typeparam name="T">Type</typeparam>
    public class LambdaEqualityComparer<T> : IEqualityComparer<T>
    {
        private readonly Func<T, T, bool> lambdaCompare;
        private readonly Func<T, int> lambdaHash;

        /// <summary>
        /// Without a hash delegate every object hashes to 0, so hash-based collections still give
        /// correct results but must compare each item against the others through the equality
        /// delegate.
        /// </summary>
        public LambdaEqualityComparer(Func<T, T, bool> lambdaComparer)
            : this(lambdaComparer, o => 0)
        {
        }

        /// <summary>
        /// A supplied hash delegate must return equal values for any two objects the equality
        /// delegate treats as equal, or hash lookups will miss matches.
        /// </summary>
        public LambdaEqualityComparer(Func<T, T, bool> lambdaComparer, Func<T, int> lambdaHash)
        {
            ArgumentValidator.ValidateNull(nameof(lambdaComparer), lambdaComparer);
            ArgumentValidator.ValidateNull(nameof(lambdaHash), lambdaHash);

            this.lambdaCompare = lambdaComparer;
            this.lambdaHash = lambdaHash;
        }

        public bool Equals(T first, T second)
        {
            return lambdaCompare.Invoke(first, second);
        }

        public int GetHashCode(T obj)
        {
            return lambdaHash.Invoke(obj);
        }
    }
}
