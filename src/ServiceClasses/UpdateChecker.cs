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
        public static Task<ReleaseInfo> checkApplicationNewVersion(string lsActParam, string AppNameCode, Version SourceVersion)
        {
            // Runs on a pool thread because the GET is waited on with .Result.
            return Task.Run(() =>
            {
                try
                {
                    ApiClient _oHttpClient = new ApiClient("");
                    string pageContents = _oHttpClient.GetAsync(lsActParam + StringHelpers.DecryptAes("t6Lp1wBXMR/5qG8Ac9cYLq/adhVWzF/wBmxky8GSXcE=") +
                        AppNameCode, null).Result;
                    if (!string.IsNullOrEmpty(pageContents))
                    {
                        ApiResponse<ReleaseInfo> oResp = JsonConvert.DeserializeObject<ApiResponse<ReleaseInfo>>(pageContents);
                        if (oResp != null)
                        {
                            // Throws on a malformed or missing version string; the empty catch
                            // turns that into null.
                            Version oVersion = new Version(oResp.Data.versionNumber);
                            // Any difference counts, so an older server version is also reported
                            // as new.
                            if (oVersion != SourceVersion) 
                            {
                                return oResp.Data;
                            }
                        }
                    }
                }
                catch
                {
                }
                // Null means no update, and also covers every network or parse failure.
                return null;
            });
        }
    }
}
