/*
 * Describes a collection of people as a PeopleResponse subtype, with title, excerpt, size, nested
 * top items and string lists of members and featured people.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Plugins.People.Models
{
    public class PeopleCollectionSnapshot : PeopleResponse
    {
        public PeopleCollectionSnapshot()
        {
            // Sets the inherited Type to "collection", as PeopleProfile sets "profile".
            Type = "collection";
        }

        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("excerpt")]
        public string Excerpt { get; set; }

        [JsonProperty("size")]
        public int Size { get; set; }

        /// <summary>
        /// Typed as the base PeopleResponse, so one list can hold profiles and collections.
        /// </summary>
        [JsonProperty("topItems")]
        public List<PeopleResponse> TopItems { get; set; }

        [JsonProperty(PropertyName = "members")]
        public List<string> Members { get; set; }

        [JsonProperty(PropertyName = "featuredPeople")]
        public List<string> FeaturedPeople { get; set; }
    }
}
