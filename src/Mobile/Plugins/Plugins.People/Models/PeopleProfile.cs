/*
 * Describes one person as a PeopleResponse subtype. Names, bio, location, website, birth date and
 * gender are strings, and Twitter, LinkedIn, Google Scholar and Wikipedia each map to a nested
 * object. People is a list of related people held as strings.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Plugins.People.Models
{
    public class PeopleProfile : PeopleResponse
    {
        public PeopleProfile()
        {
            // Sets the inherited Type to "profile", as PeopleCollectionSnapshot sets "collection".
            Type = "profile";
        }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "bio")]
        public string Bio { get; set; }

        [JsonProperty(PropertyName = "location")]
        public string Location { get; set; }

        [JsonProperty(PropertyName = "website")]
        public string Website { get; set; }

        [JsonProperty(PropertyName = "twitter")]
        public TwitterProfile Twitter { get; set; }

        [JsonProperty(PropertyName = "linkedin")]
        public LinkedInProfile LinkedIn { get; set; }

        [JsonProperty(PropertyName = "googleScholar")]
        public GoogleScholarProfile GoogleScholar { get; set; }

        [JsonProperty(PropertyName = "wikipedia")]
        public WikipediaPage Wikipedia { get; set; }

        [JsonProperty(PropertyName = "firstName")]
        public string FirstName { get; set; }

        [JsonProperty(PropertyName = "lastName")]
        public string LastName { get; set; }

        /// <summary>
        /// BirthDate is the one property declared nullable, so readers should expect a missing
        /// birth date.
        /// </summary>
        [JsonProperty(PropertyName = "birthDate")]
        public string? BirthDate { get; set; }

        [JsonProperty(PropertyName = "gender")]
        public string Gender { get; set; }

        [JsonProperty(PropertyName = "people")]
        public List<string> People { get; set; }
    }
}
