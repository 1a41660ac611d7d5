/*
 * Maps a LinkedIn JSON object whose only key read is url.
 */
using Newtonsoft.Json;

namespace Plugins.People.Models
{
    public class LinkedInProfile
    {
        [JsonProperty("url")]
        public string Url { get; set; }
    }
}
