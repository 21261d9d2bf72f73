using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Text;

namespace PelraVel.Helper
{
    /// <summary>
    /// Calls the app's web service. The base address comes from the PELRAVEL_SERVICE_URL
    /// environment variable (default http://127.0.0.1:5080/), read when the helper is made, and the
    /// caller's path (a Constants value plus its arguments) is appended to it. The calls block, as
    /// their callers are synchronous.
    /// </summary>
    public class ServiceHelper : IDisposable
    {
        public static string DefaultServiceUrl = "http://127.0.0.1:5080/";

        readonly HttpClient _client;

        public ServiceHelper()
        {
            _client = new HttpClient { BaseAddress = new Uri(BaseAddress), Timeout = TimeSpan.FromSeconds(30) };
        }

        /// <summary>
        /// The service's base address as the setting gives it now, ending in "/".
        /// </summary>
        public static string BaseAddress
        {
            get
            {
                string baseUrl = Environment.GetEnvironmentVariable("PELRAVEL_SERVICE_URL");
                if (string.IsNullOrWhiteSpace(baseUrl))
                {
                    baseUrl = DefaultServiceUrl;
                }
                return baseUrl.EndsWith("/") ? baseUrl : baseUrl + "/";
            }
        }

        /// <summary>
        /// GETs the path and returns the reply's body; an empty string when the call fails or the
        /// status is not a success.
        /// </summary>
        public string GetWebServiceJsonResponse(string path)
        {
            try
            {
                // HttpClient awaits with ConfigureAwait(false), so blocking here does not deadlock
                // on a UI thread's synchronization context.
                using (HttpResponseMessage response = _client.GetAsync(path).GetAwaiter().GetResult())
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        return string.Empty;
                    }
                    return response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                }
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// POSTs the JSON to the path and returns the reply as a ResponseResult; on any failure a
        /// result with code -1 and the error as msg.
        /// </summary>
        public ResponseResult PostWebServiceJsonRequest(string path, string json)
        {
            try
            {
                using (StringContent content = new StringContent(json ?? string.Empty, Encoding.UTF8, "application/json"))
                using (HttpResponseMessage response = _client.PostAsync(path, content).GetAwaiter().GetResult())
                {
                    string body = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                    if (!response.IsSuccessStatusCode)
                    {
                        return new ResponseResult { code = -1, msg = "HTTP " + (int)response.StatusCode + " " + response.ReasonPhrase, responsetxt = body };
                    }
                    ResponseResult result = JsonConvert.DeserializeObject<ResponseResult>(body);
                    return result ?? new ResponseResult { code = -1, msg = "Empty reply", responsetxt = body };
                }
            }
            catch (Exception ex)
            {
                return new ResponseResult { code = -1, msg = ex.Message };
            }
        }

        public void Dispose()
        {
            _client.Dispose();
        }
    }
}
