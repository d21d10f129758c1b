namespace Simulator.DataClasses
{
    /// <summary>
    /// A device that already uses the licence key.
    /// </summary>
    public class DeviceInfo
    {
        public string DeviceName { get; set; }
    }
}
