/*
 * Promotion data mapped from snake_case JSON keys by Newtonsoft; strings default to empty and the
 * prices and percent to zero, so keys absent from the input leave those defaults in place.
 */
using Newtonsoft.Json;

namespace Simulator.DataClasses
{
    public class PromotionInfo
    {
        [JsonProperty("product")] public string Product { get; set; } = "";
        [JsonProperty("coupon")] public string Coupon { get; set; } = "";
        [JsonProperty("new_price")] public double NewPrice { get; set; } = 0d;
        [JsonProperty("old_price")] public double OldPrice { get; set; } = 0d;
        [JsonProperty("percent")] public int Percent { get; set; } = 0;
        [JsonProperty("text")] public string Text { get; set; } = "";
        [JsonProperty("title")] public string Title { get; set; } = "";
        [JsonProperty("url")] public string Url { get; set; } = "";
    }
}
