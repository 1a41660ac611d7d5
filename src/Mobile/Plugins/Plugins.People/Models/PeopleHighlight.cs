/*
 * Holds a highlight label for people content: its text, plus background and text colors kept as
 * strings.
 */
using Newtonsoft.Json;

namespace Plugins.People.Models
{
    public class PeopleHighlight
    {
        [JsonProperty(PropertyName = "text")]
        public string Text { get; set; }

        [JsonProperty(PropertyName = "backgroundColor")]
        public string BackgroundColor { get; set; }

        [JsonProperty(PropertyName = "textColor")]
        public string TextColor { get; set; }
    }
}
