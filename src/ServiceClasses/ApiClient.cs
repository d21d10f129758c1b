using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;


namespace Simulator.ServiceClasses {
    public class ApiClient {
        public String ApiKey = null;
        public ApiClient(String _apiKey = "") {
            this.ApiKey = _apiKey.Trim();
        }
        public String PostData(String url, String data) {
            WebRequest webRequest = WebRequest.Create(url);
            webRequest.Method = "POST";
            webRequest.ContentType = StringHelpers.DecryptAes("PHKuAZ/ty8enlh2ofuMsGU8FTtWeMOLEz6LgdMv1mL0=");


            if (!String.IsNullOrEmpty(this.ApiKey))
                webRequest.Headers.Add(HttpRequestHeader.Authorization, StringHelpers.DecryptAes("vKAavqco8fnW4MDvgX0qvH==") + ValueConverter.Utf8ToBase64(this.ApiKey + StringHelpers.DecryptAes("cNUD+N3IGcuJqLqYMpZDQA==")));

            try {
                using (StreamWriter stream = new StreamWriter(webRequest.GetRequestStream())) {
                    stream.Write(data);
                }
            } catch (Exception) {
                return null;
            }

            String WebResponse = "";

            try {
                using (WebResponse response = webRequest.GetResponse()) {
                    using (Stream stream = response.GetResponseStream()) {
                        using (StreamReader fileContent = new StreamReader(stream)) {


                            WebResponse = fileContent.ReadToEnd();
                        }
                    }
                }
            } catch (Exception e) {
                if (e is WebException) {
                    if (((WebException)e).Response is HttpWebResponse) {
                        using (var response = (HttpWebResponse)((WebException)e).Response) {
                            if (response.StatusCode == HttpStatusCode.NotFound) {
                                return "404";
                            }
                        }
                    }
                }
                return null;
            }
            return WebResponse;
        }

        public Task<String> GetAsync(String url, NameValueCollection queryParams = null) {

            return Task.Run<String>(() => {
                try {

                    #region conver queryParams to url
                    if (queryParams != null && queryParams.Count > 0) {
                        System.Text.StringBuilder parametters = new StringBuilder(url);
                        parametters.Append(url.Contains("?") ? "&" : "?");

                        foreach (String key in queryParams.AllKeys) {
                            parametters.Append(key + "=" + Uri.EscapeDataString(queryParams[key]) + "&");
                        }
                        url = parametters.ToString(0, parametters.Length - 1);
                    }
                    #endregion

                    WebRequest webRequest = WebRequest.Create(url);

                    webRequest.Method = "GET";
                    webRequest.ContentType = StringHelpers.DecryptAes("TF/VHR2+S+sLHvbFT878VvWAp1sFo8lLyORq5Mxs9/M4Jp39ZZlfZZNLe7Na4rHk");

                    if (!String.IsNullOrEmpty(this.ApiKey))
                        webRequest.Headers.Add(HttpRequestHeader.Authorization, StringHelpers.DecryptAes("vKAavqco8fnW4MDvgX0qvH==") + ValueConverter.Utf8ToBase64(this.ApiKey + StringHelpers.DecryptAes("cNUD+N3IGcuJqLqYMpZDQA==")));

                    String WebResponse = "";

                    using (WebResponse response = webRequest.GetResponse()) {
                        using (Stream stream = response.GetResponseStream()) {
                            using (StreamReader fileContent = new StreamReader(stream)) {
                                WebResponse = fileContent.ReadToEnd();
                            }
                        }
                    }
                    return WebResponse;
                } catch (Exception e) {
                    Console.Error.WriteLine(e.Message);
                    return null;
                }
                
            });
        }


    }
}
