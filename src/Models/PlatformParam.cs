/*
 * JSON body that SetInfo posts, carrying an order number and display text.
 */
using Newtonsoft.Json;

namespace Client.IssueArea.Models
{
    public class PlatformParam
    {
        [JsonProperty("order_number")]
        public string OrderNumber { get; set; }

        [JsonProperty("text")]
        public string Text { get; set; }
    }
}
