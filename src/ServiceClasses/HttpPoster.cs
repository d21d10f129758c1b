/*
 * Sends one synchronous POST and reduces the outcome to an HttpResult holding the status code, a
 * success flag and the body text. Error statuses arrive as a WebException. When that exception
 * carries an HTTP response, ReadResponse fills the result just as it does on success, so Success
 * stays true and callers must check StatusCode. Failures with no response set Success to false and
 * leave StatusCode at 0 and Body empty.
 */
using System;
using System.Net;

namespace Simulator.ServiceClasses
{
    public class HttpPoster
    {
        /// <summary>
        /// Success starts as true and is cleared only on the failure paths of PostRequest.
        /// </summary>
        public class HttpResult
        {
            public int StatusCode { get; set; } = 0;
            public bool Success { get; set; } = true;
            public string Body { get; set; } = "";

        }

        public static HttpResult PostRequest(string url, string postData)
        {
            HttpResult result = new HttpResult();

            try
            {
                HttpWebRequest request = WebRequest.CreateHttp(url);
                request.Method = "POST";
                request.ContentType = StringHelpers.DecryptAes("PHKuAZ/ty8enlh2ofuMsGU8FTtWeMOLEz6LgdMv1mL0=");
                // A null or empty postData sends a POST with no body. Disposing the writer closes
                // the request stream, which must happen before GetResponse.
                if (!string.IsNullOrEmpty(postData))
                {
                    using (var streamWriter = new System.IO.StreamWriter(request.GetRequestStream()))
                    {
                        streamWriter.Write(postData);
                    }
                }

                using (HttpWebResponse response = request.GetResponse() as HttpWebResponse)
                {
                    ReadResponse(response, ref result);
                }
            }
            catch (WebException ex)
            {
                // Exception could be thrown if the remote server sends
                // status code 401 (Unauthorized), with an
                // HTML error page describing the problem.  Be sure to 
                // read that data, or you may find that you routinely
                // kill connections before their time.
                if (ex.Response is HttpWebResponse errorResponse)
                    ReadResponse(errorResponse, ref result);
                else
                    result.Success = false;
            }
            catch (Exception)
            {
                result.Success = false;
            }
            return result;
        }

        /// <summary>
        /// Copies the numeric status and reads the whole response body as text into result.
        /// </summary>
        public static void ReadResponse(HttpWebResponse response, ref HttpResult result)
        {
            result.StatusCode = (int)response.StatusCode;

            using (System.IO.Stream responseStream = response.GetResponseStream())
            {
                using (System.IO.StreamReader streamReader = new System.IO.StreamReader(responseStream))
                {
                    result.Body = streamReader.ReadToEnd();
                }
            }
        }
    }
}
