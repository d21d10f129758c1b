/*
 * Exercises network-facing code against local loopback ports. It covers activation when nothing
 * answers and the query encoding of ApiClient.GetAsync against an HttpListener. It also checks the
 * contents of an ErrorReport built from a nested exception.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Simulator.DataClasses;
using Simulator.ServiceClasses;
using Xunit;

namespace Simulator.Tests
{
    public class NetworkTests
    {
        /// <summary>
        /// Binding to port 0 lets the system pick a free port; the port is read and then released
        /// for the test to use.
        /// </summary>
        private static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        [Fact]
        public void ActivationWithNoServerToAnswerIsRefusedAndWritesNoLicence()
        {
            Directory.CreateDirectory(TestDatabase.Root);
            ActivationManager.ActivationFilePath = Path.Combine(TestDatabase.Root, Guid.NewGuid().ToString("N") + ".app");
            // The base URL points at a free port where nothing listens, so the request gets no
            // answer.
            ActivationManager.BaseUrl = "http://127.0.0.1:" + FreePort() + "/";

            // The result must be NoResponse, with no licence file written and no activation.
            ActivationResult result = ActivationManager.ActivateAsync("user@example.com", "AAAA-BBBB", "Product", Environment.MachineName).Result;

            Assert.False(result.IsSuccess);
            Assert.Equal(ActivationResult.ActivationResultCode.NoResponse, result.Code);
            Assert.False(File.Exists(ActivationManager.ActivationFilePath));
            Assert.False(ActivationManager.GetInstance().IsActivated);
        }

        [Fact]
        public void GetReachesTheUrlWithAndWithoutQueryValues()
        {
            string prefix = "http://127.0.0.1:" + FreePort() + "/";
            List<string> received = new List<string>();
            using (HttpListener listener = new HttpListener())
            {
                listener.Prefixes.Add(prefix);
                listener.Start();
                // Serves exactly two requests in order, recording each raw URL and replying "OK".
                Task server = Task.Run(() =>
                {
                    for (int i = 0; i < 2; i++)
                    {
                        HttpListenerContext context = listener.GetContext();
                        received.Add(context.Request.RawUrl);
                        using (StreamWriter writer = new StreamWriter(context.Response.OutputStream)) writer.Write("OK");
                    }
                });
                ApiClient client = new ApiClient("");

                // Query values must be URL-encoded: "a&b=c d" becomes "a%26b%3Dc%20d", with the
                // space as %20.
                Assert.Equal("OK", client.GetAsync(prefix + "check", new NameValueCollection { { "d", "1" }, { "e", "a&b=c d" } }).Result);
                // An empty collection must add no "?" to the URL.
                Assert.Equal("OK", client.GetAsync(prefix + "status", new NameValueCollection()).Result);
                // Waits up to ten seconds for the server loop to finish both requests before the
                // listener is disposed.
                Assert.True(server.Wait(TimeSpan.FromSeconds(10)));
            }
            Assert.Equal(new[] { "/check?d=1&e=a%26b%3Dc%20d", "/status" }, received);
        }

        [Fact]
        public void CrashReportCarriesTheMessageTheInnerErrorsAndTheirStacks()
        {
            Exception error;
            try
            {
                // Throwing for real gives both exceptions a stack trace, and the outer one an
                // InnerException.
                try { throw new InvalidOperationException("inner"); }
                catch (Exception inner) { throw new ApplicationException("outer", inner); }
            }
            catch (Exception outer) { error = outer; }

            // The first argument is kept as the report's AddInfo.
            ErrorReport report = new ErrorReport("--file exam.vcex", error);

            Assert.Equal("outer", report.Message);
            Assert.Equal("--file exam.vcex", report.AddInfo);
            // Dump is a JSON array, outermost error first, each entry with a message and a stack;
            // the inner stack names this test method because it was thrown here.
            JArray dump = JArray.Parse(report.Dump);
            Assert.Equal(new[] { "outer", "inner" }, new[] { (string)dump[0]["message"], (string)dump[1]["message"] });
            Assert.Contains(nameof(CrashReportCarriesTheMessageTheInnerErrorsAndTheirStacks), (string)dump[1]["stack"]);
            Assert.False(string.IsNullOrEmpty(report.OperatingSystemName));

            // A file named on the command line and held open by the program still has its size told.
            string file = Path.Combine(TestDatabase.Root, Guid.NewGuid().ToString("N") + ".vcex");
            Directory.CreateDirectory(TestDatabase.Root);
            // Five characters make a five-byte file.
            File.WriteAllText(file, "12345");
            // While the file is held open with FileShare.Read, the report must still be able to
            // read its size, which is 5.
            using (new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read))
                Assert.EndsWith("5", new ErrorReport(file, error).AddInfo);
        }
    }
}
