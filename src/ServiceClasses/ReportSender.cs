/*
 * Sends an error report as JSON to a fixed endpoint through ApiClient. Every exception is
 * swallowed, so callers get no sign of whether the report arrived.
 */
using System;
using System.Windows;
using Newtonsoft.Json;
using Simulator.DataClasses;
using Simulator.Properties;

namespace Simulator.ServiceClasses
{
    public class ReportSender
    {
        public static void SendReport(ErrorReport report)
        {
            try
            {
                ApiClient client = new ApiClient("");

                client.PostData(
                    StringHelpers.DecryptAes(@"hxG5Pak6M/ap11Jrq+7jBFKy2dxYoW2/sRbjzHK7TADMxG0PXnT3fiGmJQbZu3UR0rBmkdoDXkl275KFARXX0Q=="),
                    JsonConvert.SerializeObject(report));
            }
            catch (Exception) { }
        }
    }
}
