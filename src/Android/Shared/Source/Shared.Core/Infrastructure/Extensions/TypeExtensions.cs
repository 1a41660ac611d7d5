using System;

namespace Shared.Core.Infrastructure.Extensions
{
    /// <summary>
    /// Type helpers.
    /// </summary>
    public static class TypeExtensions
    {
        /// <summary>
        /// Gets whether the type derives from a construction of the open generic type, e.g. BaseWelcomeActivity&lt;&gt;.
        /// </summary>
        public static bool IsSubclassOfRawGeneric(this Type type, Type generic)
        {
            for (var current = type?.BaseType; current != null; current = current.BaseType)
            {
                if ((current.IsGenericType ? current.GetGenericTypeDefinition() : current) == generic)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
