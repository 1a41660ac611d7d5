// Stand-in for the Java.Util, Java.IO, Java.Net and Java.Security namespaces of Mono.Android, over .NET's
// CultureInfo, TimeZoneInfo, System.IO and SHA-256.
using System;
using System.Globalization;
using System.Linq;

namespace Java.Util
{
    public class Locale : Java.Lang.Object
    {
        private static Locale defaultLocale;

        public Locale(string language, string country = "")
        {
            Language = (language ?? string.Empty).ToLowerInvariant();
            Country = (country ?? string.Empty).ToUpperInvariant();
        }

        public string Language { get; }

        public string Country { get; }

        public static Locale Default
        {
            get => defaultLocale ??= FromCulture(CultureInfo.CurrentCulture);
            set => defaultLocale = value;
        }

        public static Locale[] GetAvailableLocales()
        {
            return CultureInfo.GetCultures(CultureTypes.SpecificCultures).Select(FromCulture).ToArray();
        }

        public override string ToString() => string.IsNullOrEmpty(Country) ? Language : Language + "_" + Country;

        private static Locale FromCulture(CultureInfo culture)
        {
            var parts = culture.Name.Split('-');
            return new Locale(parts[0], parts.Length > 1 ? parts[parts.Length - 1] : string.Empty);
        }
    }

    public class TimeZone : Java.Lang.Object
    {
        public static TimeZone Default => new TimeZone { ID = TimeZoneInfo.Local.Id };

        public string ID { get; private set; }
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string path)
        {
            AbsolutePath = System.IO.Path.GetFullPath(path);
        }

        public string AbsolutePath { get; }

        public string Name => System.IO.Path.GetFileName(AbsolutePath);

        public bool Exists() => System.IO.File.Exists(AbsolutePath) || System.IO.Directory.Exists(AbsolutePath);
    }
}

namespace Java.Net
{
    public class URISyntaxException : Java.Lang.Throwable
    {
        public URISyntaxException(string input, string reason) : base(reason + ": " + input)
        {
        }
    }
}

namespace Java.Security
{
    public class MessageDigest : Java.Lang.Object
    {
        private readonly System.IO.MemoryStream input = new System.IO.MemoryStream();

        /// <summary>
        /// The algorithm name is ignored, so any name gives a digest, while Java throws
        /// NoSuchAlgorithmException for an unknown one.
        /// </summary>
        public static MessageDigest GetInstance(string algorithm) => new MessageDigest();

        public void Update(byte[] bytes) => input.Write(bytes, 0, bytes.Length);
    }
}
