/*
 * Wraps one-shot HTTP calls to a JSON API, typed by T. Each method builds its own handler and
 * client, sends to the given absolute address, and deserializes the response body with
 * Newtonsoft.Json. Any exception is caught, including the one EnsureSuccessStatusCode throws on a
 * non-success status, so callers get default(T) or null instead of an error and must check for it.
 * The class holds no fields, so calls share no state and need no order.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Net.Security;

namespace PelbeRen.Pages.ViolenciaFamiliar
{
	public class HttpHelper<T>
    {


		//----------------------------------GET--------------------------------
		/// <summary>
		/// Get Object for API
		/// </summary>
		/// <param name="serviceAddress"></param>
		/// <returns></returns>
		public async Task<T> GetObjectAsync(string serviceAddress)
        {
            try
            {
                HttpClientHandler handler = new HttpClientHandler();
                HttpClient client = new HttpClient(handler);
                
                // The whole URL becomes the base address, so the request goes to exactly
                // serviceAddress. A relative or malformed string makes the Uri constructor throw,
                // which ends in default(T).
                client.BaseAddress = new Uri(serviceAddress);
                HttpResponseMessage response = await client.GetAsync(client.BaseAddress );
                response.EnsureSuccessStatusCode();

                var result = JsonConvert.DeserializeObject<T>(response.Content.ReadAsStringAsync().Result);
                return result;
            }
            catch (Exception)
            {
                return default(T);
            }
        }

		/// <summary>
		/// Get Object List for API
		/// </summary>
		/// <param name="serviceAddress"></param>
		/// <returns></returns>
		public async Task<List<T>> GetArrayAsync(string serviceAddress)
		{
			try
			{
				HttpClientHandler handler = new HttpClientHandler();
				HttpClient client = new HttpClient(handler);

				client.BaseAddress = new Uri(serviceAddress);
				HttpResponseMessage response = await client.GetAsync(client.BaseAddress);
				response.EnsureSuccessStatusCode();

				var result = JsonConvert.DeserializeObject<List<T>>(response.Content.ReadAsStringAsync().Result);
				return result;
			}
			catch (Exception)
			{
				// Null rather than an empty list lets callers tell a failed request from an API
				// that answered with [].
				return null;
			}
		}



		//----------------------------------POST--------------------------------
		/// <summary>
		/// Send metrics Object
		/// </summary>
		/// <param name="serviceAddress"></param>
		/// <param name="postObject"></param>
		/// <returns></returns>
		public async Task<T> PostObjectAsync(string serviceAddress, T postObject)
        {
            try
            {
				HttpClientHandler handler = new HttpClientHandler();
                var httpClient = new HttpClient(handler);
				httpClient.BaseAddress = new Uri(serviceAddress);
				// JsonMediaTypeFormatter writes postObject as the JSON body. ConfigureAwait(false)
				// lets the rest of this method run off the caller's context.
				HttpResponseMessage response = await httpClient.PostAsync(httpClient.BaseAddress, postObject, new JsonMediaTypeFormatter()).ConfigureAwait(false);
                _ = response.EnsureSuccessStatusCode();
				var result = JsonConvert.DeserializeObject<T>(response.Content.ReadAsStringAsync().Result);
				return result;
            }
            catch (Exception)
			{
				return default(T);
			}
        }

	}
}
