/*
 * JSON shape of a news provider; its name and first image become the card's publisher attribution.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Plugins.News.Models
{
	public class NewsProvider
	{
		[JsonProperty(PropertyName = "name")]
		public string Name { get; set; }

		[JsonProperty(PropertyName = "domain")]
		public string Domain { get; set; }

		[JsonProperty(PropertyName = "images")]
		public List<NewsImage> Images { get; set; }
	}
}
