using Newtonsoft.Json;

namespace Simulator.DataClasses
{
    /// <summary>
    /// JsonProperty fixes the snake_case keys sent, so renaming a C# property does not change the
    /// JSON it produces.
    /// </summary>
    public class ActivationRequest
    {
        public ActivationRequest(string machineName, string email, string productKey, string productName)
        {
            MachineName = machineName;
            Email = email;
            ProductKey = productKey;
            ProductName = productName;
        }

        [JsonProperty(PropertyName = "machine_name")]
        public string MachineName { get; set; }

        [JsonProperty(PropertyName = "email")]
        public string Email { get; set; }

        [JsonProperty(PropertyName = "product_key")]
        public string ProductKey { get; set; }

        [JsonProperty(PropertyName = "product_name")]
        public string ProductName { get; set; }
    }
}
