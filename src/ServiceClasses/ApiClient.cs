/*
 * Sends HTTP POST and GET requests and returns the response body as text, or null when the request
 * fails. When a non-empty API key is set, both methods add an Authorization header built the same
 * way: a fixed prefix, then Base64 of the key joined to a fixed suffix. PostData runs
 * synchronously on the caller's thread, while GetAsync first builds a query string and then runs
 * the whole request on the thread pool.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;


namespace Simulator.ServiceClasses {
    public class ApiClient {
        /// <summary>
        /// Holds the key trimmed by the constructor; an empty value means no Authorization header
        /// is sent. The constructor calls Trim directly, so its argument must not be null.
        /// </summary>
        public String ApiKey = null;
        public ApiClient(String apiKey = "") {
            this.ApiKey = apiKey.Trim();
        }
        /// <summary>
        /// Returns null if the body cannot be written or the response fails, except that an HTTP
        /// 404 returns the literal string "404" so callers can tell "not found" apart from other
        /// errors.
        /// </summary>
        public String PostData(String url, String data) {
            WebRequest webRequest = WebRequest.Create(url);
            webRequest.Method = "POST";
            webRequest.ContentType = StringHelpers.DecryptAes("PHKuAZ/ty8enlh2ofuMsGU8FTtWeMOLEz6LgdMv1mL0=");


            if (!String.IsNullOrEmpty(this.ApiKey))
                webRequest.Headers.Add(HttpRequestHeader.Authorization, StringHelpers.DecryptAes("vKLqtgyz7gcY0CPtaF6dkJ==") + ValueConverter.Utf8ToBase64(this.ApiKey + StringHelpers.DecryptAes("cNUX+Y6MFotDsYrSMqMEDR==")));

            try {
                // Disposing the writer flushes and closes the request stream, which must happen
                // before GetResponse is called.
                using (StreamWriter stream = new StreamWriter(webRequest.GetRequestStream())) {
                    stream.Write(data);
                }
            } catch (Exception) {
                return null;
            }

            String responseText = "";

            try {
                using (WebResponse response = webRequest.GetResponse()) {
                    using (Stream stream = response.GetResponseStream()) {
                        using (StreamReader fileContent = new StreamReader(stream)) {


                            responseText = fileContent.ReadToEnd();
                        }
                    }
                }
            } catch (Exception e) {
                // Only a WebException that carries an HttpWebResponse exposes a status code; that
                // response is disposed here, after its status has been read.
                if (e is WebException webException) {
                    if (webException.Response is HttpWebResponse response) {
                        using (response) {
                            if (response.StatusCode == HttpStatusCode.NotFound) {
                                return "404";
                            }
                        }
                    }
                }
                return null;
            }
            return responseText;
        }

        /// <summary>
        /// Keys are appended unescaped and values escaped. For example, "a?x=1" with {y: "b c"}
        /// becomes "a?x=1&amp;y=b%20c&amp;", and the trailing '&amp;' is then trimmed.
        /// </summary>
        public Task<String> GetAsync(String url, NameValueCollection queryParams = null) {

            return Task.Run<String>(() => {
                try {

                    if (queryParams != null && queryParams.Count > 0) {
                        StringBuilder urlBuilder = new StringBuilder(url);
                        urlBuilder.Append(url.Contains("?") ? "&" : "?");

                        foreach (String key in queryParams.AllKeys) {
                            urlBuilder.Append(key + "=" + Uri.EscapeDataString(queryParams[key]) + "&");
                        }
                        // Drops the final '&' that the loop appends after the last pair.
                        url = urlBuilder.ToString(0, urlBuilder.Length - 1);
                    }

                    WebRequest webRequest = WebRequest.Create(url);

                    webRequest.Method = "GET";
                    webRequest.ContentType = StringHelpers.DecryptAes("TF/VHR2+S+sLHvbFT878VvWAp1sFo8lLyORq5Mxs9/M4Jp39ZZlfZZNLe7Na4rHk");

                    if (!String.IsNullOrEmpty(this.ApiKey))
                        webRequest.Headers.Add(HttpRequestHeader.Authorization, StringHelpers.DecryptAes("vKLqtgyz7gcY0CPtaF6dkJ==") + ValueConverter.Utf8ToBase64(this.ApiKey + StringHelpers.DecryptAes("cNUX+Y6MFotDsYrSMqMEDR==")));

                    String responseText = "";

                    using (WebResponse response = webRequest.GetResponse()) {
                        using (Stream stream = response.GetResponseStream()) {
                            using (StreamReader fileContent = new StreamReader(stream)) {
                                responseText = fileContent.ReadToEnd();
                            }
                        }
                    }
                    return responseText;
                } catch (Exception e) {
                    // Any failure, including HTTP error statuses, is logged to stderr and returns
                    // null; unlike PostData, there is no special "404" result.
                    Console.Error.WriteLine(e.Message);
                    return null;
                }
                
            });
        }


    }
}
