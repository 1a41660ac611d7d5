/*
 * Shortens an integer for display with K or M suffixes and thousands grouping.
 */
namespace Shared.Core.Infrastructure.Extensions
{
    public static class NumberExtensions
    {
        public static string ToShortString(this int num)
        {
            if (num >= 100000000)
            {
                return (num / 1000000).ToString("#,0M");
            }

            if (num >= 10000000)
            {
                // Values from 10,000,000 to 99,999,999 keep one decimal, so 12,345,678 gives
                // 12.3M. Above that, integer division drops the fraction.
                return (num / 1000000.0).ToString("0.#") + "M";
            }

            if (num >= 100000)
            {
                return (num / 1000).ToString("#,0K");
            }

            if (num >= 10000)
            {
                return (num / 1000.0).ToString("0.#") + "K";
            }

            return num.ToString("#,0");
        }
    }
}
