/*
 * Models a page of people data read from JSON. PeopleResponses carries the page title, path, page
 * number, item list and optional next page number. Each item in Value goes through
 * PeopleResponseConverter, which uses the item's "type" field to pick PeopleProfile or
 * PeopleCollectionSnapshot, then fills the shared base fields and the subclass fields in one pass.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace Plugins.People.Models
{
    /// <summary>
    /// Putting the converter on the abstract base lets lists typed as PeopleResponse, such as Value
    /// and TopItems, deserialize into concrete subclasses.
    /// </summary>
    [JsonConverter(typeof(PeopleResponseConverter))]
    public abstract class PeopleResponse
    {
        [JsonProperty(PropertyName = "path")]
        public string Path { get; set; }

        [JsonProperty(PropertyName = "type")]
        public string Type { get; set; }

        /// <summary>
        /// The card streams treat a heat of 1000000000 or more as featured content.
        /// </summary>
        [JsonProperty(PropertyName = "heat")]
        public int Heat { get; set; }

        [JsonProperty(PropertyName = "sourceUrl")]
        public string SourceUrl { get; set; }

        [JsonProperty(PropertyName = "webUrl")]
        public string WebUrl { get; set; }

        [JsonProperty(PropertyName = "images")]
        public List<ProfileImage> Images { get; set; }

        [JsonProperty(PropertyName = "topics")]
        public List<string> Topics { get; set; }

        [JsonProperty(PropertyName = "featuredMessage")]
        public string FeaturedMessage { get; set; }

        [JsonProperty(PropertyName = "highlight")]
        public PeopleHighlight Highlight { get; set; }
    }

    internal class PeopleResponseConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            throw new NotImplementedException();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // The whole item is buffered first, so its type can be inspected before any object is
            // created.
            var jObject = JToken.ReadFrom(reader);

            PeopleResponse result;
            var type = jObject["type"].ToString();
            // Only "collection" and "profile" are accepted; any other value throws, so the whole
            // response fails rather than the item being skipped.
            switch (type)
            {
                case "collection":
                    result = new PeopleCollectionSnapshot();
                    break;
                case "profile":
                    result = new PeopleProfile();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // A new reader over the buffered token is needed because ReadFrom has already consumed
            // the original reader.
            serializer.Populate(jObject.CreateReader(), result);

            return result;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotImplementedException();
        }
    }

    public class PeopleResponses
    {
        [JsonProperty(PropertyName = "title")]
        public string Title;

        [JsonProperty(PropertyName = "path")]
        public string Path;

        [JsonProperty(PropertyName = "page")]
        public int Page;

        [JsonProperty(PropertyName = "value")]
        public List<PeopleResponse> Value;

        /// <summary>
        /// Null means there is no later page; the paging card streams stop when they read it.
        /// </summary>
        [JsonProperty(PropertyName = "nextPage")]
        public int? NextPage;
    }
}
