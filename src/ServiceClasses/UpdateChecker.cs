/*
 * Asks a release API on a worker thread whether a different application version is published. It
 * returns the ReleaseInfo when the reported versionNumber differs from currentVersion, which
 * includes an older version because only inequality is tested. It returns null when the versions
 * match, when the response is empty, or on any exception.
 */
using Newtonsoft.Json;
using Simulator.DataClasses;
using Simulator.Properties;
using Simulator.ServiceClasses;
using System;
using System.Threading.Tasks;

namespace Simulator.ServiceClasses
{
    public class UpdateChecker
    {
        public static Task<ReleaseInfo> CheckApplicationNewVersion(string apiUrl, string appCode, Version currentVersion)
        {
            return Task.Run(() =>
            {
                try
                {
                    ApiClient client = new ApiClient("");
                    // Result blocks only the Task.Run worker until the GET completes.
                    string pageContents = client.GetAsync(apiUrl + StringHelpers.DecryptAes("t6Lp1wBXMR/5qG8Ac9cYLq/adhVWzF/wBmxky8GSXcE=") +
                        appCode, null).Result;
                    if (!string.IsNullOrEmpty(pageContents))
                    {
                        ApiResponse<ReleaseInfo> response = JsonConvert.DeserializeObject<ApiResponse<ReleaseInfo>>(pageContents);
                        if (response != null)
                        {
                            // A version string that cannot be parsed, or a null Data, throws here,
                            // and the catch below turns that into a null result.
                            Version latestVersion = new Version(response.Data.versionNumber);
                            // Version equality compares every component: "8.1" parses with Build
                            // -1, so it is not equal to 8.1.0 and would be reported as a new
                            // version.
                            if (latestVersion != currentVersion) 
                            {
                                return response.Data;
                            }
                        }
                    }
                }
                catch
                {
                }
                return null;
            });
        }
    }
}
