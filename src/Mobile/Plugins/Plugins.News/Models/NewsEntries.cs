/*
 * Plain data shapes that Newtonsoft.Json fills from a paged news response. The page object carries
 * its title, path, page number, the entries on that page and an optional next page number. Each
 * entry carries its texts, links, timestamps, provider, images, topics and highlight. Every member
 * is tied to a camelCase JSON key by its JsonProperty attribute, so renaming a C# member leaves
 * the wire format unchanged.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Plugins.News.Models
{
    public class NewsEntries
    {
        [JsonProperty(PropertyName = "title")]
        public string Title;
        [JsonProperty(PropertyName = "path")]
        public string Path;
        [JsonProperty(PropertyName = "page")]
        public int Page;
        [JsonProperty(PropertyName = "value")]
        public List<NewsEntry> Value;
        /// <summary>
        /// Nullable, so an absent or null nextPage stays null instead of becoming 0, which would
        /// look like a real page number.
        /// </summary>
        [JsonProperty(PropertyName = "nextPage")]
        public int? NextPage;
    }

    public class NewsEntry {
        [JsonProperty(PropertyName = "title")]
        public string Title { get; set; }
        [JsonProperty(PropertyName = "excerpt")]
        public string Excerpt { get; set; }
        [JsonProperty(PropertyName = "type")]
        public string Type { get; set; }
        [JsonProperty(PropertyName = "heat")]
        public int Heat { get; set; }
        [JsonProperty(PropertyName = "sourceUrl")]
        public string SourceUrl { get; set; }
        [JsonProperty(PropertyName = "webUrl")]
        public string WebUrl { get; set; }
        [JsonProperty(PropertyName = "ampWebUrl")]
        public string AmpWebUrl { get; set; }
        [JsonProperty(PropertyName = "cdnAmpWebUrl")]
        public string CdnAmpWebUrl { get; set; }
        /// <summary>
        /// Both timestamps are nullable, so entries without them deserialize to null rather than to
        /// DateTime.MinValue.
        /// </summary>
        [JsonProperty(PropertyName = "publishedDateTime")]
        public DateTime? PublishedDateTime { get; set; }
        [JsonProperty(PropertyName = "updatedDateTime")]
        public DateTime? UpdatedDateTime { get; set; }
        [JsonProperty(PropertyName = "provider")]
        public NewsProvider Provider { get; set; }
        [JsonProperty(PropertyName = "images")]
        public List<NewsImage> Images { get; set; }
        [JsonProperty(PropertyName = "topics")]
        public List<string> Topics { get; set; }
        [JsonProperty(PropertyName = "highlight")]
        public NewsHighlight Highlight { get; set; }
    }
}
