/*
 * Info payload that GetInfo deserializes. The JSON key for LastActivation contains a space and is
 * parsed by a custom date converter. Color and Effect arrive as plain integers.
 */
using Client.IssueArea.Converters;
using Client.IssueArea.Enums;
using Newtonsoft.Json;
using System;

namespace Client.IssueArea.Models
{
    public class PlatformResponse
    {
        [JsonProperty("state")]
        public PlatformState State { get; set; }

        [JsonProperty("last activation")]
        [JsonConverter(typeof(PlatformDateTimeConverter))]
        public DateTime LastActivation { get; set; }

        [JsonProperty("order_number")]
        public string OrderNumber { get; set; }

        [JsonProperty("text")]
        public string Text { get; set; }

        [JsonProperty("color")]
        public int Color { get; set; }

        [JsonProperty("effect")]
        public int Effect { get; set; }
    }
}
