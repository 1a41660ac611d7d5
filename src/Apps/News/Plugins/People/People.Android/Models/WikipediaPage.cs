/*
 * Maps a profile's "wikipedia" JSON field to the Url property.
 */
using Newtonsoft.Json;

namespace Plugins.People.Models
{
    public class WikipediaPage
    {
        [JsonProperty(PropertyName = "wikipedia")]
        public string Url { get; set; }
    }
}
