/*
 * Defines the JSON shape of a learning item and the converter that picks its concrete class while
 * reading. The converter buffers each object as a token, reads its type field to choose between
 * LearningPath and the base LearningResource, and then lets the serializer fill the chosen
 * instance from the buffered token. Writing through the converter throws NotSupportedException, so
 * these types are read-only as far as this converter goes.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Plugins.Learning.Models
{
    [JsonConverter(typeof(LearningResourceConverter))]
    public class LearningResource
    {
        [JsonProperty(PropertyName = "path")]
        public string Path { get; set; }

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

        [JsonProperty(PropertyName = "length")]
        public string Length { get; set; }

        [JsonProperty(PropertyName = "price")]
        public string Price { get; set; }

        [JsonProperty(PropertyName = "publishedDateTime")]
        public DateTimeOffset? PublishedDateTime { get; set; }

        [JsonProperty(PropertyName = "updatedDateTime")]
        public DateTimeOffset? UpdatedDateTime { get; set; }

        [JsonProperty(PropertyName = "provider")]
        public LearningProvider Provider { get; set; }

        [JsonProperty(PropertyName = "images")]
        public List<LearningImage> Images { get; set; }

        [JsonProperty(PropertyName = "levels")]
        public List<String> Levels { get; set; }

        [JsonProperty(PropertyName = "topics")]
        public List<String> Topics { get; set; }

        [JsonProperty(PropertyName = "featuredMessage")]
        public string FeaturedMessage { get; set; }
    }


    class LearningResourceConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            // Accepts LearningResource and every subclass, so LearningPath requests are handled
            // here too.
            return typeof(LearningResource).IsAssignableFrom(objectType);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // The whole object is read into a token first because the type field must be known
            // before an instance can be created, and it may appear after other fields.
            JToken jToken = JToken.ReadFrom(reader);
            // A missing type field makes the indexer return null and ToString throw; type
            // collection gives a LearningPath, and any other value, including an empty one, gives
            // a plain LearningResource.
            string type = jToken["type"].ToString();

            LearningResource learningResult;
            switch (type)
            {
                case "collection":
                    learningResult = new LearningPath();
                    break;
                default:
                    learningResult = new LearningResource();
                    break;
            }

            // Populate fills the already chosen instance from a fresh reader over the buffered
            // token; calling Deserialize for LearningResource would route back through the class
            // attribute into this converter.
            serializer.Populate(jToken.CreateReader(), learningResult);

            return learningResult;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}
