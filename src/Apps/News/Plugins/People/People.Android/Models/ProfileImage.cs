/*
 * Holds one image entry of a people item; only the first entry of Images is used, and it yields a
 * thumbnail only when Url is non-blank and both Width and Height are present.
 */
using Newtonsoft.Json;

namespace Plugins.People.Models
{
    public class ProfileImage
    {
        [JsonProperty(PropertyName = "width")]
        public int? Width { get; set; }

        [JsonProperty(PropertyName = "height")]
        public int? Height { get; set; }

        [JsonProperty(PropertyName = "isCached")]
        public bool IsCached { get; set; }

        [JsonProperty(PropertyName = "quality")]
        public int? Quality { get; set; }

        [JsonProperty(PropertyName = "url")]
        public string Url { get; set; }

        [JsonProperty(PropertyName = "title")]
        public string Title { get; set; }

        [JsonProperty(PropertyName = "attribution")]
        public string Attribution { get; set; }
    }
}
