using Android.Graphics;
using System.Collections.Generic;

namespace Shared.Android.Infrastructure.Extensions
{
	public static class AndroidColorExtensions
	{
		/// <summary>
		/// The FromHtml method in android can be quite expensive.  This will cache off the colors for
		/// faster lookup in a dictionary.
		/// </summary>
		private static Dictionary<string, Color> cachedColors = new Dictionary<string, Color>();
		/// <summary>
		/// Each distinct string is parsed once, and the lock serialises access to the shared
		/// dictionary. Strings that differ only in case or spacing get separate entries.
		/// </summary>
		public static Color ToAndroidColor(this string colorString)
		{
			lock (cachedColors)
			{
				if (!cachedColors.TryGetValue(colorString, out var color))
				{
					// An unparsable string throws here, and nothing is cached for it.
					color = Color.ParseColor(colorString);
					cachedColors[colorString] = color;
				}
				return color;
			}
		}
	}
}
