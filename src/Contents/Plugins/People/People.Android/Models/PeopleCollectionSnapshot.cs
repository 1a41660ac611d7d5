/*
 * A people item of type "collection". Title and Excerpt become the card's text, Size fills the
 * people-count label, and TopItems (each another profile or collection) are converted recursively
 * into the card's nested content.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Plugins.People.Models
{
    public class PeopleCollectionSnapshot : PeopleResponse
    {
        [JsonProperty(PropertyName = "title")]
        public string Title { get; set; }

        [JsonProperty(PropertyName = "excerpt")]
        public string Excerpt { get; set; }

        [JsonProperty(PropertyName = "members")]
        public List<string> Members { get; set; }

        [JsonProperty(PropertyName = "featuredPeople")]
        public List<string> FeaturedPeople { get; set; }

        [JsonProperty(PropertyName = "topItems")]
        public List<PeopleResponse> TopItems { get; set; }

        [JsonProperty(PropertyName = "size")]
        public int Size { get; set; }
    }
}
