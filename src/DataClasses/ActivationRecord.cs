/*
 * Holds one saved activation: the server's licence plus its id and local user details, serialised
 * to snake_case JSON that ActivationManager encrypts into its file.
 */
using Newtonsoft.Json;
using System;

namespace Simulator.DataClasses
{
    public class ActivationRecord
    {

        [JsonProperty(PropertyName = "activation_id")]
        public Guid ActivationId { get; set; } = Guid.Empty;

        [JsonProperty(PropertyName = "activation")]
        public LicenseActivation Activation { get; set; } = new LicenseActivation();

        [JsonProperty(PropertyName = "user_name")]
        public string UserName { get; set; } = "";

        [JsonProperty(PropertyName = "app_data")]
        public string AppData { get; set; } = "";

        [JsonProperty(PropertyName = "cpu_count")]
        public int CpuCount { get; set; } = 0;
    }
}
