/*
 * Holds the single url field of a news video file, mapped from JSON.
 */
using Newtonsoft.Json;

namespace Plugins.News.Models
{
    public class NewsExternalVideoFile
    {
        [JsonProperty(PropertyName = "url")]
        public string Url { get; set; }
    }
}
