// Stand-in for the outside comments-service client (SketchmanStudio.MicroservicesHelper), which
// cannot be had here: only the members the program calls, doing a real HTTP GET.
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace SketchmanStudio
{
    public class MicroservicesHelper
    {
        public class HttpResponseData
        {
            public int code;
            public string content;
        }

        /// <summary>
        /// GETs baseUrl + path; a token, when given, goes in the Authorization header. A failed
        /// request gives code 0 and no content.
        /// </summary>
        public async Task<HttpResponseData> Get(string baseUrl, string path, string token, object query)
        {
            try
            {
                using (HttpClient client = new HttpClient())
                {
                    if (!string.IsNullOrEmpty(token)) client.DefaultRequestHeaders.TryAddWithoutValidation("Authorization", token);
                    using (HttpResponseMessage response = await client.GetAsync(baseUrl + path))
                        return new HttpResponseData { code = (int)response.StatusCode, content = await response.Content.ReadAsStringAsync() };
                }
            }
            catch (Exception)
            {
                return new HttpResponseData { code = 0, content = null };
            }
        }
    }
}
