/*
 * A collection resource: the constructor presets Type to collection, the value
 * LearningResourceConverter uses to pick this class, and adds a size and top items.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Plugins.Learning.Models
{
    public class LearningPath : LearningResource
    {
        public LearningPath()
        {
            Type = "collection";
        }

        [JsonProperty("size")]
        public int Size { get; set; }

        [JsonProperty("topItems")]
        public List<LearningResource> TopItems { get; set; }
    }
}
