/*
 * Holds one page of learning results from JSON: title, path, the page number (0 unless supplied),
 * the items, and NextPage, which stays null when the response names no next page.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Plugins.Learning.Models
{
    public class LearningResources
    {
        [JsonProperty(PropertyName = "title")]
        public string Title;

        [JsonProperty(PropertyName = "path")]
        public string Path;

        [JsonProperty(PropertyName = "page")]
        public int Page = 0;

        [JsonProperty(PropertyName = "value")]
        public List<LearningResource> Value;

        [JsonProperty(PropertyName = "nextPage")]
        public int? NextPage;

    }
}
