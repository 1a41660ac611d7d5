/*
 * Converts between non-negative long values and base-62 strings whose digits run 0–9, then a–z,
 * then A–Z. A static constructor builds the character-to-value table and the powers 62^0 through
 * 62^9 once, and both conversions rely on these tables. Parsing accepts up to ten digits, while
 * formatting accepts only values below 62^9 and so yields at most nine digits.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Shared.Core.Infrastructure.Converters
{
    public static class Base62Converter
    {
        private const long NumberBase62 = 62;
        private const int MaxBase62NumberLength = 10;

        private const string CharacterMap = "0123456789abcdefghijklmnopqrstuvwxyz" + "ABCDEFGHIJKLMNOPQRSTUVWXYZ";

        private static readonly Dictionary<char, int> CharacterValues;
        private static readonly long[] PreComputedPowers;

        static Base62Converter()
        {
            CharacterValues = new Dictionary<char, int>(62);
            PreComputedPowers = new long[MaxBase62NumberLength];

            for (var i = 0; i < NumberBase62; ++i)
            {
                CharacterValues[CharacterMap[i]] = i;
            }

            for (var i = 0; i < MaxBase62NumberLength; ++i)
            {
                PreComputedPowers[i] = (long)Math.Pow(NumberBase62, i);
            }
        }

        public static long ConvertToBase10(string base62Number)
        {
            if (string.IsNullOrWhiteSpace(base62Number))
            {
                throw new ArgumentNullException("base62Number");
            }

            if (base62Number.Length > MaxBase62NumberLength)
            {
                throw new ArgumentException(
                    string.Format(CultureInfo.InvariantCulture, "Number {0} is too large", base62Number),
                    "base62Number");
            }

            var index = base62Number.Length - 1;
            long number = 0;

            for (var i = 0; i < base62Number.Length; ++i)
            {
                // Weights each digit by 62 raised to its distance from the right end, so "1a"
                // gives 1×62 + 10×1 = 72. A character outside the map makes the dictionary lookup
                // throw KeyNotFoundException. Ten digits reach at most 62^10 − 1, which is below
                // long.MaxValue, so the sum cannot overflow.
                number += CharacterValues[base62Number[i]]*PreComputedPowers[index - i];
            }

            return number;
        }

        public static string ConvertToBase62(long base10Number)
        {
            // The limit is 62^9, the largest precomputed power.
            if (base10Number >= PreComputedPowers[MaxBase62NumberLength - 1])
            {
                throw new ArgumentOutOfRangeException("Number is too large.");
            }
            else if (base10Number < 0)
            {
                throw new ArgumentOutOfRangeException("Number is negative");
            }
            else if (base10Number == 0)
            {
                return "0";
#pragma warning disable 162
            }

            var base62Digits = new char[MaxBase62NumberLength];
            var index = MaxBase62NumberLength - 1;

            // Fills the buffer from the right with one remainder per step. For 72 the remainders
            // are 10 ('a') and then 1 ('1'), which leaves index at 7.
            while (base10Number > 0)
            {
                var remainder = base10Number%NumberBase62;
                base62Digits[index] = CharacterMap[(int) remainder];
                base10Number = (base10Number - remainder)/NumberBase62;
                index--;
            }

            // The loop leaves index one slot before the last written digit, so ++index points at
            // the first real digit. For 72 the string starts at slot 8 with length 2, giving "1a".
            return new string(base62Digits, ++index, MaxBase62NumberLength - index);
#pragma warning restore 162
        }
    }
}
