/*
 * JSON shape of a card highlight; the two color strings are copied unchanged into the highlight
 * view model.
 */
using Newtonsoft.Json;

namespace Plugins.News.Models
{
	public class NewsHighlight
	{
		[JsonProperty(PropertyName = "text")]
		public string Text { get; set; }

		[JsonProperty(PropertyName = "backgroundColor")]
		public string BackgroundColor { get; set; }

		[JsonProperty(PropertyName = "textColor")]
		public string TextColor { get; set; }
	}
}
