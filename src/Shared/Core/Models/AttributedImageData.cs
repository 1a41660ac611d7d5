/*
 * Holds an image URL with an optional caption, alt text, attribution and pixel size, and joins the
 * attribution and caption into one display string. The constructors chain: the URL and cache flag
 * are set first, then the text fields, then the size.
 */
using System.Globalization;
using Shared.Core.Infrastructure.Extensions;

namespace Shared.Core.Models
{
	public class AttributedImageData : IAttributedImageData
	{
		public AttributedImageData()
		{
		}

		public AttributedImageData(string imageUrl, bool isCached)
		{
			Url = imageUrl;
			IsCached = isCached;
		}

		public AttributedImageData(string imageUrl, string caption, string altText, IAttribution attribution, bool isCached)
						: this(imageUrl, isCached)
		{
			// A null caption becomes empty, while alt text and attribution are stored as given and
			// may be null. The two shorter constructors leave Caption unset.
			Caption = caption ?? string.Empty;
			this.AltText = altText;
			this.Attribution = attribution;
		}

		public AttributedImageData(
			string imageUrl,
			string caption,
			string altText,
			IAttribution attribution,
			int width,
			int height,
			bool isCached) : this(imageUrl, caption, altText, attribution, isCached)
		{
			Width = width;
			Height = height;
		}

		public string AltText { get; protected set; }

		public IAttribution Attribution { get; protected set; }

		public string Caption { get; set; }

		public int Height { get; protected set; }

		public bool IsCached { get; set; }

		public IImage Thumbnail { get; protected set; }

		public string Url { get; set; }

		public int Width { get; protected set; }

		public string FullText
		{
			get
			{
				// A null Attribution is treated the same as one whose text is blank.
				var attrPresent = !(Attribution?.FullAttribution ?? string.Empty).IsNullOrWhiteSpace();
				var capPresent = !Caption.IsNullOrWhiteSpace();
				if (!attrPresent && !capPresent)
				{
					return string.Empty;
				}
				else if (attrPresent && !capPresent)
				{
					return Attribution.FullAttribution;
				}
				else if (!attrPresent && capPresent)
				{
					return Caption;
				}

				// When both are present, an attribution of "Ann - Daily" and a caption of "Sunset"
				// give "Ann - Daily - Sunset".
				return string.Format(CultureInfo.InvariantCulture, "{0} - {1}", Attribution.FullAttribution, Caption);
			}
		}
	}
}
