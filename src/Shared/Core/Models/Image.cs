/*
 * A mutable image reference with a URL, pixel size and cached flag; the constructor sets only the
 * URL.
 */
using Newtonsoft.Json;

namespace Shared.Core.Models
{
	public class Image : IImage
	{
		public Image(string url)
		{
			Url = url;
		}

		public int Height
		{
			get; set;
		}

		public string Url
		{
			get; set;
		}

		public int Width
		{
			get; set;
		}

		public bool IsCached { get; set; }
	}
}
