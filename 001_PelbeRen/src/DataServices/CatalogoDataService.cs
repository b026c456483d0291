/*
 * Fetches the Instituciones, Escolaridades and Parentescos catalogs from a JSON web API through
 * one HttpClient, which is built in the constructor and released by Dispose. Each method sends a
 * GET on a path relative to the base address, deserializes the body into a ListadoModeloResponse
 * of Catalogo, and returns its Lista. All three follow one rule: a missing or empty list, an
 * unreadable body, or any exception gives a new empty list. Callers therefore never receive null,
 * and they cannot tell a failure from an empty catalog.
 */
using PelbeRen.Classes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using PelbeRen.Model.Discapacitados;
using Newtonsoft.Json;

namespace PelbeRen.DataServices
{
    public class CatalogoDataService : IDisposable
    {
        /// <summary>
        /// Created once per service instance and reused by every request until Dispose.
        /// </summary>
        private HttpClient clienteHttp;

        public CatalogoDataService()
        {
            var baseUrl = AppConstants.Url("https://api.example/");

            HttpClientHandler clientHandler = new HttpClientHandler();

            clienteHttp = new HttpClient(clientHandler);
            // 90000 ms is a 90-second limit per request; a longer wait throws, and each method's
            // catch turns that into an empty list.
            clienteHttp.Timeout = TimeSpan.FromMilliseconds(90000);
            // false keeps the connection open between requests instead of asking the server to
            // close it.
            clienteHttp.DefaultRequestHeaders.ConnectionClose = false;
            clienteHttp.BaseAddress = new System.Uri(baseUrl);
            // Clearing first leaves application/json as the only Accept value.
            clienteHttp.DefaultRequestHeaders.Accept.Clear();
            clienteHttp.DefaultRequestHeaders.Accept.Add(
                new MediaTypeWithQualityHeaderValue("application/json"));
        }

        public async Task<IEnumerable<Catalogo>> GetCatalogoInstituciones()
        {
            IEnumerable<Catalogo> lista = null;

            try
            {
                var str = await clienteHttp.GetStringAsync("Instituciones/api/catalogos/get-instituciones");

                // If the body deserializes to null, reading Lista below throws, and the catch
                // still yields an empty list.
                var respuesta = JsonConvert.DeserializeObject<ListadoModeloResponse<Catalogo>>(str);

                // Count() enumerates the sequence; when it is non-empty, the deserialized instance
                // itself is returned.
                if (respuesta.Lista != null && respuesta.Lista.Count() > 0)
                {
                    lista = respuesta.Lista;
                }
                else
                {
                    lista = new List<Catalogo>();
                }
            }
            catch (Exception)
            {
                lista = new List<Catalogo>();
            }

            return lista;
        }

        public async Task<IEnumerable<Catalogo>> GetCatalogoEscolaridades()
        {
            IEnumerable<Catalogo> lista = null;

            try
            {
                var str = await clienteHttp.GetStringAsync("Escolaridad/api/catalogos/get-escolaridades");

                var respuesta = JsonConvert.DeserializeObject<ListadoModeloResponse<Catalogo>>(str);

                if (respuesta.Lista != null && respuesta.Lista.Count() > 0)
                {
                    lista = respuesta.Lista;
                }
                else
                {
                    lista = new List<Catalogo>();
                }
            }
            catch (Exception)
            {
                lista = new List<Catalogo>();
            }

            return lista;
        }

        public async Task<IEnumerable<Catalogo>> GetCatalogoParentescos()
        {
            IEnumerable<Catalogo> lista = null;

            try
            {
                var str = await clienteHttp.GetStringAsync("Parentescos/api/catalogos/get-parentescos");

                var respuesta = JsonConvert.DeserializeObject<ListadoModeloResponse<Catalogo>>(str);

                if (respuesta.Lista != null && respuesta.Lista.Count() > 0)
                {
                    lista = respuesta.Lista;
                }
                else
                {
                    lista = new List<Catalogo>();
                }
            }
            catch (Exception)
            {
                lista = new List<Catalogo>();
            }

            return lista;
        }

        public void Dispose()
        {
            if (clienteHttp != null)
                clienteHttp.Dispose();

            GC.SuppressFinalize(this);
        }
    }
}
