// Stand-in for Android.Net.Uri of Mono.Android: like Android's, parsing never fails and keeps the string as given.
using System;

namespace Android.Net
{
    public sealed class Uri : Java.Lang.Object
    {
        private readonly string uriString;

        private Uri(string uriString)
        {
            this.uriString = uriString;
        }

        /// <summary>The part before the first ':' (when no '/', '?' or '#' comes first), else null.</summary>
        public string Scheme
        {
            get
            {
                var colon = uriString.IndexOf(':');
                return colon > 0 && uriString.IndexOfAny(new[] { '/', '?', '#' }, 0, colon) < 0 ? uriString.Substring(0, colon) : null;
            }
        }

        /// <summary>The host of a "scheme://host[:port]/..." URI, else null.</summary>
        public string Host
        {
            get
            {
                // The host comes back still percent-encoded, unlike Android's Host, which decodes
                // it.
                var start = uriString.IndexOf("://", StringComparison.Ordinal);
                if (Scheme == null || start != Scheme.Length)
                {
                    return null;
                }

                start += 3;
                var end = uriString.IndexOfAny(new[] { '/', '?', '#' }, start);
                var authority = end < 0 ? uriString.Substring(start) : uriString.Substring(start, end - start);
                authority = authority.Substring(authority.LastIndexOf('@') + 1);
                var colon = authority.LastIndexOf(':');
                return colon < 0 || authority.EndsWith("]", StringComparison.Ordinal) ? authority : authority.Substring(0, colon);
            }
        }

        public static Uri Parse(string uriString) => new Uri(uriString ?? throw new ArgumentNullException(nameof(uriString)));

        public static string Decode(string s) => s == null ? null : System.Uri.UnescapeDataString(s);

        public override string ToString() => uriString;

        public override bool Equals(object obj) => obj is Uri other && other.uriString == uriString;

        public override int GetHashCode() => uriString.GetHashCode();
    }
}
