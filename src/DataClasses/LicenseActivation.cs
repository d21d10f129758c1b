using Newtonsoft.Json;

namespace Simulator.DataClasses
{
    /// <summary>
    /// The licence server's activation record; it is also kept in the local activation file.
    /// </summary>
    public class LicenseActivation
    {
        /// <summary>
        /// The defaults keep strings non-null when a key is missing, but an explicit JSON null
        /// still sets null.
        /// </summary>
        [JsonProperty(PropertyName = "machine_name")]
        public string MachineName { get; set; } = "";

        [JsonProperty(PropertyName = "device_id")]
        public string DeviceId { get; set; } = "";

        [JsonProperty(PropertyName = "subscription_id")]
        public string SubscriptionId { get; set; } = "";

        [JsonProperty(PropertyName = "license_type")]
        public string LicenseType { get; set; } = "";

        /// <summary>
        /// Unix time in milliseconds; 0 when the licence does not expire.
        /// </summary>
        [JsonProperty(PropertyName = "expires_at")]
        public long ExpiresAt { get; set; }

        /// <summary>
        /// This mirrors ExpiresAt and is left out of JSON so the value is not written twice.
        /// </summary>
        [JsonIgnore]
        public long ExpirationTime => ExpiresAt;

        /// <summary>
        /// Product and Owner start as empty objects, so Product.Name does not throw unless the JSON
        /// holds null for "product".
        /// </summary>
        [JsonProperty(PropertyName = "product")]
        public ProductInfo Product { get; set; } = new ProductInfo();

        [JsonProperty(PropertyName = "owner")]
        public OwnerInfo Owner { get; set; } = new OwnerInfo();

        public class ProductInfo
        {
            [JsonProperty(PropertyName = "name")]
            public string Name { get; set; } = "";

            [JsonProperty(PropertyName = "version")]
            public string Version { get; set; } = "";
        }

        public class OwnerInfo
        {
            [JsonProperty(PropertyName = "name")]
            public string Name { get; set; } = "";
        }
    }
}
