/*
 * Client for the API's controller/action routes, building each URL as base address + controller +
 * "/" + action and, for Delete and GetOne, appending the parameters joined by "/". Every call
 * makes its own HttpClient with a 10-second timeout and the stored login key as bearer token, so
 * no client state is shared between calls. Network, status and JSON errors are caught: list
 * methods then return an empty list, single-value methods default and bool methods false. Sync
 * sends form-encoded fields, while both Post methods send the object as JSON.
 */
using BrareMex.NetStd.Lockers.MobileApp.Factories;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace BrareMex.NetStd.Lockers.MobileApp.Jobs
{
    public class SyncJob
    {
        /// <summary>
        /// Set once, when the class is first used; later changes to the stored API address do not
        /// reach SyncJob.
        /// </summary>
        public static string syncUrl = ApiJob.ApiUrl;

        public async Task<List<T>> Sync<T>(string controller, string action, Dictionary<string, string>? datas = null)
        {
            List<T> result = new();

            try
            {
                using HttpClient httpClient = await GetClient();
                // A null datas posts an empty form body.
                var content = new FormUrlEncodedContent(datas ?? new Dictionary<string, string>());
                var response = await httpClient.PostAsync(syncUrl + controller + "/" + action, content);
                response.EnsureSuccessStatusCode();
                var resultString = await response.Content.ReadAsStringAsync();
                // The body must be a JSON array of T; the response text is also written to the
                // console.
                result = JsonConvert.DeserializeObject<List<T>>(resultString)!;
                Console.WriteLine(resultString);
            }
            catch (Exception)
            {
                return result;
            }

            return result;
        }

        public async Task<bool> Delete<T>(string controller, string action, params string[] parameters)
        {
            try
            {
                using HttpClient httpClient = await GetClient();
                // For example controller "Locker", action "Delete" and parameter "5" give the base
                // address + "Locker/Delete/5"; with no parameters the URL ends in "/".
                string url = syncUrl + controller + "/" + action + "/" + string.Join("/", parameters);
                var response = await httpClient.DeleteAsync(url);
                response.EnsureSuccessStatusCode();                
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        public async Task<T?> Post<T>(string controller, string action, object? datas = null)
        {
            try
            {
                using HttpClient httpClient = await GetClient();
                // A null datas serializes to the JSON literal null.
                var content = new StringContent(JsonConvert.SerializeObject(datas), Encoding.UTF8, "application/json");
                var response = await httpClient.PostAsync(syncUrl + controller + "/" + action, content);
                response.EnsureSuccessStatusCode();
                var resultString = await response.Content.ReadAsStringAsync();
                T? result = JsonConvert.DeserializeObject<T>(resultString);
                Console.WriteLine(resultString);
                return result;
            }
            catch
            {
                // Network, status and JSON errors all come back as default, which cannot be told
                // apart from a JSON null body.
                return default;
            }
        }

        /// <summary>
        /// Same request as Post&lt;T&gt;, but only the success status is reported and the body is
        /// not read.
        /// </summary>
        public async Task<bool> Post(string controller, string action, object? datas = null)
        {
            try
            {
                using HttpClient httpClient = await GetClient();
                var content = new StringContent(JsonConvert.SerializeObject(datas), Encoding.UTF8, "application/json");
                var response = await httpClient.PostAsync(syncUrl + controller + "/" + action, content);
                response.EnsureSuccessStatusCode();
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// GET counterpart of Sync with no request body; an empty list on any caught failure.
        /// </summary>
        public async Task<List<T>> Get<T>(string controller, string action)
        {
            List<T> result = new();

            try
            {
                using HttpClient httpClient = await GetClient();
                var response = await httpClient.GetAsync(syncUrl + controller + "/" + action);
                response.EnsureSuccessStatusCode();
                var resultString = await response.Content.ReadAsStringAsync();
                result = JsonConvert.DeserializeObject<List<T>>(resultString)!;
                Console.WriteLine(resultString);
            }
            catch (Exception)
            {
                return result;
            }

            return result;
        }

        /// <summary>
        /// The parameters are joined into the path the same way as in Delete.
        /// </summary>
        public async Task<T?> GetOne<T>(string controller, string action, params string[] parameters)
        {
            T? result = default;

            try
            {
                using HttpClient httpClient = await GetClient();
                string url = syncUrl + controller + "/" + action + "/" + string.Join("/", parameters);
                var response = await httpClient.GetAsync(url);
                response.EnsureSuccessStatusCode();
                var resultString = await response.Content.ReadAsStringAsync();
                result = JsonConvert.DeserializeObject<T>(resultString);
                Console.WriteLine(resultString);
            }
            catch
            {
                return result;
            }

            return result;
        }

        public async Task<bool> PostFile(string controller, string action, string filepath)
        {
            // A null or empty path returns false before any request is built.
            if (string.IsNullOrEmpty(filepath))
            {
                return false;
            }

            using MultipartFormDataContent content = new();
            var fileContent = new ByteArrayContent(File.ReadAllBytes(filepath));
            // Both the form-data part name and the file name are the file's name without its
            // directory.
            fileContent.Headers.ContentDisposition = new("form-data")
            {
                Name = Path.GetFileName(filepath),
                FileName = Path.GetFileName(filepath)
            };
            fileContent.Headers.ContentType = new("application/octet-stream");
            content.Add(fileContent);

            using HttpClient client = new();
            client.Timeout = new System.TimeSpan(0, 0, 10);
            // Unlike GetClient, this client also sends the login key in a LoginKey header, with an
            // empty value when none is stored.
            client.DefaultRequestHeaders.Add("LoginKey", await SecureStorageFactory.Get(Constants.SecureStorageLoginKey) ?? string.Empty);
            client.DefaultRequestHeaders.Authorization = new("Bearer", await SecureStorageFactory.Get(Constants.SecureStorageLoginKey));

            try
            {
                var response = await client.PostAsync(syncUrl + controller + "/" + action, content);
                response.EnsureSuccessStatusCode();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// A new client per call with a 10-second timeout, carrying the stored login key as bearer
        /// token; each caller disposes it.
        /// </summary>
        private async Task<HttpClient> GetClient()
        {
            HttpClient httpClient = new()
            {
                Timeout = new System.TimeSpan(0, 0, 10)
            };
            httpClient.DefaultRequestHeaders.Authorization = new("Bearer", await SecureStorageFactory.Get(Constants.SecureStorageLoginKey));
            return httpClient;
        }
    }
}
