/*
 * JSON models for topics and their services, mapped through lower-case property names, with a
 * Topics root holding the "value" list. TopicService also builds a localized short display name
 * for itself.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Shared.Core.Infrastructure;

namespace Shared.Core.Models
{
	public class Topic
	{
		[JsonProperty(PropertyName = "name")]
		public string Name { get; set; }

		[JsonProperty(PropertyName = "shortname")]
		public string ShortName { get; set; }

		[JsonProperty(PropertyName = "description")]
		public string Description { get; set; }

		[JsonProperty(PropertyName = "id")]
		public string Id { get; set; }

		[JsonProperty(PropertyName = "parent")]
		public string Parent { get; set; }

		[JsonProperty(PropertyName = "images")]
		public List<string> Images { get; set; }

		[JsonProperty(PropertyName = "services")]
		public List<TopicService> Services { get; set; }
	}


	public class TopicService
	{
		[JsonProperty(PropertyName = "name")]
		public string Name { get; set; }

		[JsonProperty(PropertyName = "endpoint")]
		public string Endpoint { get; set; }

		private string displayName;

		public override string ToString()
		{
			// The localized name is looked up once and cached; an empty result is looked up again
			// on the next call. The key is Name plus "_service_short_name", resolved through
			// Locator, so IStrings must be registered there.
			if (string.IsNullOrEmpty(displayName))
			{
				var strings = Locator.Instance.Resolve<Shared.Core.Infrastructure.Localization.IStrings>();
				displayName = strings.GetString(Name + "_service_short_name");
			}

			return displayName;
		}
	}

	public class Topics
	{
		[JsonProperty(PropertyName = "value")]
		public IList<Topic> Value;
	}
}
