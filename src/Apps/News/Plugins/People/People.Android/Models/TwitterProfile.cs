/*
 * Holds a profile's Twitter data; Followers is shown in shortened form as the card's follower
 * label.
 */
using Newtonsoft.Json;

namespace Plugins.People.Models
{
    public class TwitterProfile
    {
        [JsonProperty(PropertyName = "username")]
        public string Username { get; set; }

        [JsonProperty(PropertyName = "url")]
        public string Url { get; set; }

        [JsonProperty(PropertyName = "followers")]
        public int Followers { get; set; }
    }
}
