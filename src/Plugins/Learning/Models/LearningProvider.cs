/*
 * Describes who provides a learning resource: name, domain and images, plus a list of publishers
 * of this same type, so the JSON can nest providers inside providers.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Plugins.Learning.Models
{
    public class LearningProvider
    {
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "domain")]
        public string Domain { get; set; }

        [JsonProperty(PropertyName = "images")]
        public List<LearningImage> Images { get; set; }

        [JsonProperty(PropertyName = "publishers")]
        public List<LearningProvider> Publishers { get; set; }
    }
}
