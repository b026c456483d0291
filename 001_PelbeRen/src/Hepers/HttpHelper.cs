/*
 * Generic JSON helpers over HttpClient: each method sends one GET or POST to the full address
 * given, requires a success status, reads the body as a string and deserializes it with
 * Newtonsoft.Json into T or List<T>. On any exception, whether from a bad URI, a non-success
 * status or malformed JSON, the method returns default, which is null for reference types, so
 * callers must check the result.
 */
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Net.Http.Formatting;

namespace PelbeRen.Hepers
{
    public class HttpHelper<T>
    {
        /// <summary>
        /// serviceAddress is used whole as the request URI, so it must be absolute; otherwise new
        /// Uri throws and the method returns default(T).
        /// </summary>
        public async Task<T> GetObjectAsync(String serviceAddress)
        {
            var data = default(T);

            try
            {
                var httpClient = new HttpClient();
                httpClient.BaseAddress = new Uri(serviceAddress);
            
                var response = await httpClient.GetAsync(httpClient.BaseAddress);
            
                // A non-success status throws here, so deserialization is skipped and default is
                // returned.
                response.EnsureSuccessStatusCode();
                 
                var result = response.Content.ReadAsStringAsync().Result;

                data = JsonConvert.DeserializeObject<T>(result);
            }
            catch (Exception e)
            {
                var errorMessage = e.InnerException?.Message;
            }

            return data;
        }

        /// <summary>
        /// Expects the body to be a JSON array; a single JSON object fails to deserialize and the
        /// method returns null.
        /// </summary>
        public async Task<List<T>> GetArrayAsync(String serviceAddress)
        {
            var data = default(List<T>);

            try
            {
                var httpClient = new HttpClient();
                httpClient.BaseAddress = new Uri(serviceAddress);

                var response = await httpClient.GetAsync(httpClient.BaseAddress);

                response.EnsureSuccessStatusCode();

                var result = response.Content.ReadAsStringAsync().Result;

                data = JsonConvert.DeserializeObject<List<T>>(result);
            }
            catch(Exception e)
            {
                var errorMessage = e.InnerException?.Message;
            }

            return data;
        }

        /// <summary>
        /// Sends postObject as JSON through JsonMediaTypeFormatter and reads the reply into the
        /// same type T, so request and response share one shape.
        /// </summary>
        public async Task<T> PostObjectAsync(String serviceAddress, T postObject)
        {
            var responseObject = default(T);

            try
            {
                var client = new HttpClient();
                client.BaseAddress = new Uri(serviceAddress);

                // ConfigureAwait(false) lets the rest of the method resume on a thread-pool thread
                // instead of the caller's context.
                var response = await client.PostAsync(client.BaseAddress, postObject, new JsonMediaTypeFormatter()).ConfigureAwait(false);

                response.EnsureSuccessStatusCode();

                var result = response.Content.ReadAsStringAsync().Result;

                responseObject = JsonConvert.DeserializeObject<T>(result);

            }
            catch (Exception e)
            {
                var errorMessage = e.ToString();
            }

            return responseObject;
        }
    }
}
