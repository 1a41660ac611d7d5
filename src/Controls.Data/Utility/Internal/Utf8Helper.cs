#nullable disable

namespace Controls.Data.Utility.Internal
{
    /// <summary>
    /// Helper class to quickly compute an FNV-1a hash of a string.
    /// </summary>
    internal sealed class Utf8Helper
    {
        internal static uint ComputeStringHash(string s)
        {
            // Null hashes to 0; an empty string yields the offset basis 2166136261.
            uint num = 0;
            if (s != null)
            {
                num = 2166136261u;
                for (int i = 0; i < s.Length; i++)
                {
                    // Hashes UTF-16 chars, not UTF-8 bytes; the product wraps modulo 2^32.
                    num = ((uint)s[i] ^ num) * 16777619;
                }
            }

            return num;
        }
    }
}
