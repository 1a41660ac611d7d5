/*
 * Newtonsoft.Json models for the newsletters endpoint, each member bound to its camelCase JSON
 * name. Newsletters is the page envelope: Value holds the items and NextPage the following page
 * number. Newsletter describes one item with its images and provider. NewsletterImage serves both
 * item images and provider logos.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Plugins.Newsletters.Models
{
    public class Newsletter
    {
        [JsonProperty(PropertyName = "path")]
        public string Path { get; set; }

        [JsonProperty(PropertyName = "title")]
        public string Title { get; set; }

        [JsonProperty(PropertyName = "type")]
        public string Type { get; set; }

        [JsonProperty(PropertyName = "sourceUrl")]
        public string SourceUrl { get; set; }

        [JsonProperty(PropertyName = "webUrl")]
        public string WebUrl { get; set; }

        [JsonProperty(PropertyName = "excerpt")]
        public string Excerpt { get; set; }

        /// <summary>
        /// An absent heat value leaves the default of 0.
        /// </summary>
        [JsonProperty(PropertyName = "heat")]
        public int Heat { get; set; }

        /// <summary>
        /// Nullable; when absent, the card gets no published date.
        /// </summary>
        [JsonProperty(PropertyName = "publishedDateTime")]
        public DateTime? PublishedDateTime { get; set; }

        [JsonProperty(PropertyName = "provider")]
        public NewsletterProvider Provider { get; set; }

        [JsonProperty(PropertyName = "images")]
        public List<NewsletterImage> Images { get; set; }

        [JsonProperty(PropertyName = "topics")]
        public List<string> Topics { get; set; }
    }

    public class NewsletterImage
    {
        /// <summary>
        /// Width and Height are nullable; the card stream drops an image unless both are present.
        /// </summary>
        [JsonProperty(PropertyName = "width")]
        public int? Width { get; set; }

        [JsonProperty(PropertyName = "height")]
        public int? Height { get; set; }

        [JsonProperty(PropertyName = "isCached")]
        public bool IsCached { get; set; }

        [JsonProperty(PropertyName = "quality")]
        public int? Quality { get; set; }

        [JsonProperty(PropertyName = "url")]
        public string Url { get; set; }

        [JsonProperty(PropertyName = "title")]
        public string Title { get; set; }

        [JsonProperty(PropertyName = "attribution")]
        public string Attribution { get; set; }
    }

    public class NewsletterProvider
    {
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }

        [JsonProperty(PropertyName = "logo")]
        public NewsletterImage Logo { get; set; }
    }

    /// <summary>
    /// Uses public fields instead of properties; Newtonsoft.Json binds them by the same
    /// JsonProperty names.
    /// </summary>
    public class Newsletters
    {
        [JsonProperty(PropertyName = "title")]
        public string Title;

        [JsonProperty(PropertyName = "path")]
        public string Path;

        [JsonProperty(PropertyName = "page")]
        public int Page;

        [JsonProperty(PropertyName = "value")]
        public List<Newsletter> Value;

        /// <summary>
        /// The card stream stops paging when this is null.
        /// </summary>
        [JsonProperty(PropertyName = "nextPage")]
        public int? NextPage;
    }
}
