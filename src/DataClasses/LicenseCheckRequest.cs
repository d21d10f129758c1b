using System;

namespace Simulator.DataClasses
{
    public class LicenseCheckRequest
    {
        /// <summary>
        /// With no JsonProperty attributes, these serialize under their C# names.
        /// </summary>
        public Guid ActivationId { get; set; }
        public string HardwareId { get; set; }
        public string DeviceName { get; set; }
        public string Subscription { get; set; }
        public string Platform { get; set; }
    }
}
