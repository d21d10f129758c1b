using System;

namespace Simulator.ServiceClasses
{
    public static class OsVersion
    {
        /// <summary>
        /// Gives the platform name and version as one text, not a Version object to compare.
        /// </summary>
        public static string GetWindowsVersion()
        {
            return Environment.OSVersion.VersionString;
        }
    }
}
