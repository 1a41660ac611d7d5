/*
 * JSON shapes for sponsorship data, mapped by Newtonsoft.Json through lower-case property names. A
 * Sponsorships root holds a "value" list, and each entry pairs a sponsor with its messages and
 * with placement and schedule strings. All properties can be set, so JSON fields that are missing
 * stay null after reading.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Shared.Core.Models
{
	public class Sponsor
	{
		[JsonProperty(PropertyName = "name")]
		public string Name { get; set; }

		[JsonProperty(PropertyName = "url")]
		public string Url { get; set; }

		/// <summary>
		/// Two logo URLs are kept, one per theme; choosing between them is left to the reader of
		/// this model.
		/// </summary>
		[JsonProperty(PropertyName = "logoForLightTheme")]
		public string LogoForLightTheme { get; set; }

		[JsonProperty(PropertyName = "logoForDarkTheme")]
		public string LogoForDarkTheme { get; set; }
	}

	public class SponsorMessage
	{
		[JsonProperty(PropertyName = "title")]
		public string Title { get; set; }

		[JsonProperty(PropertyName = "description")]
		public string Description { get; set; }

		[JsonProperty(PropertyName = "url")]
		public string Url { get; set; }

		[JsonProperty(PropertyName = "image")]
		public string Image { get; set; }
	}

	public class Sponsorship
	{
		[JsonProperty(PropertyName = "sponsor")]
		public Sponsor Sponsor { get; set; }

		[JsonProperty(PropertyName = "messages")]
		public List<SponsorMessage> Messages { get; set; }

		[JsonProperty(PropertyName = "placements")]
		public List<string> Placements { get; set; }

		/// <summary>
		/// Schedules are kept as raw strings and are not parsed here.
		/// </summary>
		[JsonProperty(PropertyName = "schedules")]
		public List<string> Schedules { get; set; }
	}

	public class Sponsorships
	{
		[JsonProperty(PropertyName = "value")]
		public List<Sponsorship> Value { get; set; }
	}
}
