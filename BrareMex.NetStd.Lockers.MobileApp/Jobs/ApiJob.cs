using BrareMex.NetStd.Lockers.MobileApp.Factories;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace BrareMex.NetStd.Lockers.MobileApp.Jobs
{
    public class ApiJob
    {
        public static string ApiUrl
        {
            get
            {
                // Waits synchronously for storage; the read runs on the thread pool, so a caller on
                // the UI thread does not block the context the read's continuation needs.
                string? value = Task.Run(() => SecureStorageFactory.Get(Constants.ApiUrlKey)).Result;
                // An empty or missing stored value falls back to the built-in base URL, so ApiUrl
                // is never empty.
                return string.IsNullOrEmpty(value) ? "https://api.lockers-service.example/Api/" : value!;
            }
        }

        public string GenerateUrl(string route) => ApiUrl + route;

        public async Task<T?> PostAsync<T>(string url, Dictionary<string, string> datas)
        {
            // A null response means the request failed or timed out, and the caller gets
            // default(T).
            using var response = await PostAsync(url, datas);

            if (response is not null)
            {
                var resultString = await response.Content.ReadAsStringAsync();
                T? data = JsonConvert.DeserializeObject<T>(resultString);
                return data;
            }

            return default;
        }

        public async Task<HttpResponseMessage?> PostAsync(string url, Dictionary<string, string> datas)
        {
            // Relative routes get the base prepended; a URL already containing ApiUrl, as from
            // GenerateUrl, is left alone.
            if (!url.Contains(ApiUrl))
            {
                url = ApiUrl + url;
            }

            // A new client with a 10-second timeout per call, disposed when the call returns (the
            // response body is already buffered).
            using HttpClient httpClient = new()
            {
                Timeout = new System.TimeSpan(0, 0, 10)
            };

            // Network errors, timeouts and non-success statuses all come back as null instead of
            // throwing.
            try
            {
                var content = new FormUrlEncodedContent(datas);
                var response = await httpClient.PostAsync(url, content);
                response.EnsureSuccessStatusCode();
                return response;
            }
            catch
            {
                return null;
            }
        }
    }
}
