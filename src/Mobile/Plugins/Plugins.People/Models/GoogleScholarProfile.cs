/*
 * Maps a Google Scholar JSON object: its url key and an integer citations count.
 */
using Newtonsoft.Json;

namespace Plugins.People.Models
{
    public class GoogleScholarProfile
    {
        [JsonProperty(PropertyName = "url")]
        public string Url { get; set; }

        [JsonProperty(PropertyName = "citations")]
        public int Citations { get; set; }
    }
}
