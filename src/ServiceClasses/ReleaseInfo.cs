namespace Simulator.ServiceClasses
{
    /// <summary>
    /// The update server's record of the newest release.
    /// </summary>
    public class ReleaseInfo
    {
        public string versionNumber { get; set; }
        public string downloadUrl { get; set; }
    }
}
