/*
 * Static gateway between the app's pages and its REST services. Each public method builds a path,
 * a query or a JSON body and passes it with a ServiciosRest.Servicios value to one of the private
 * HTTP helpers. It then turns the returned text into a response entity, and most methods put
 * failures into status flags and message fields instead of throwing. The helpers differ in what
 * text they return for a success, an empty reply or an error: either the body, or
 * HttpResponseMessage.ToString() such as "StatusCode: 204, ReasonPhrase: 'No Content', ...". That
 * is why callers search the text for "No Content" or "StatusCode: 204". No mutable state is
 * shared. Every HttpClient here is built per request with a 90-second timeout.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using PelbeRen.Entities;
using PelbeRen.Entities.infoAppStore;
using Persona = PelbeRen.Model.Discapacitados.Persona;
using PelbeRen.Pages.ViolenciaFamiliar;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Essentials;
using System.Net.Http.Formatting;
using Xamarin.Forms;

namespace PelbeRen.Classes
{
    /// <summary>
    /// Holds only static members and constants, so any page can call it without creating or
    /// initializing anything, and calls do not depend on each other's order.
    /// </summary>
    public class ServiceClient
    {
        #region Metodos Privados

        #region Folio

        /// <summary>
        /// Used only by GetInstalacionesAsync, whose request carries App.CurrentLocationLat and
        /// App.CurrentLocationLong, so this message also points the user at the location setting.
        /// </summary>
        private const string ConnectFailure = "Se presentó un problema al obtener la información, verifica que los servicios de internet y geolocalización en tu dispositivo se encuentran activados.";
        /// <summary>
        /// The general failure text. Most methods write it into their description or message field
        /// when a connection fails or a reply cannot be read.
        /// </summary>
        private const string ConnectFailure2 = "El servidor esta tardando más de lo normal. Intenta más tarde.";
        /// <summary>
        /// A prefix that ends mid-sentence; callers append what was being fetched. For example,
        /// ConnectFailure3 + "colonias" ends in "...la información en colonias".
        /// </summary>
        private const string ConnectFailure3 = "Se presentó un problema al obtener la información en ";

        /// <summary>
        /// Builds the folio sent with ValidityAsync, AppointmentUMFAsync, CitasAsync and
        /// CancelarCitas. It joins nss, "V" + App.version, the hour, a random two-digit number, the
        /// day, the minute and the month. It Base64-encodes that text and then appends a random
        /// three-digit number. Example: nss "12345678901", version "2.1", hour 09, random 42, day
        /// 14, minute 05, month 03 gives "12345678901V2.109421405" + "03", encoded, then something
        /// like "517" added to the end.
        /// </summary>
        static string setFolio(string nss)
        {
            string version = "V" + App.version;
            Random ramdom = new Random();
            // ToString("00") pads to two digits, so hour 9 becomes "09". Each time field therefore
            // takes a fixed width, and the plain folio has a fixed length for a given nss and
            // version.
            string hour = DateTime.Now.Hour.ToString("00");
            string minute;
            string month = DateTime.Now.Month.ToString("00");
            string second;
            string day = DateTime.Now.Day.ToString("00");
            string folio;
            string folio_b64;
            minute = DateTime.Now.Minute.ToString("00");
            // Random.Next excludes its upper bound, so this yields 10 to 98, always two digits.
            // The variable named second holds this random number, not the clock's seconds.
            int numero = ramdom.Next(10, 99);
            second = numero.ToString();
            // Yields 100 to 998, always three digits, so the suffix added after encoding has a
            // fixed length of three characters.
            int numero2 = ramdom.Next(100, 999);
            folio = nss + version + hour + second + day + minute + month;
            // Encodes the UTF-8 bytes of the joined text as Base64, so characters in nss or the
            // version cannot clash with the braces and quotes of the parameter strings built
            // around the folio.
            folio_b64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(folio));
            // The suffix is added after encoding, so it is not part of the Base64 text. Anything
            // that decodes the folio has to drop the last three characters first.
            folio_b64 = folio_b64 + numero2.ToString();
            return folio_b64;
        }
        #endregion

        #region Request

        /// <summary>
        /// GET helper whose return depends on the reply. A 204 gives the status text. Any other 2xx
        /// gives the body. A 404 gives an empty string. Any other error gives the status text.
        /// Exceptions, including a timeout, are not caught, so they reach the calling method's
        /// catch blocks.
        /// </summary>
        private static async Task<string> PerformGetRequestAsync(ServiciosRest.Servicios method, string parameters)
        {
            string content = String.Empty;

            // The caller's parameters string goes to ServiciosRest.GetWebURI unchanged; callers
            // pass either a path segment or a query such as "cp=12345".
            string page = ServiciosRest.GetWebURI(method, parameters);

            var httpClientHandler = new HttpClientHandler();

            using (var client = new HttpClient(httpClientHandler))
            {
                // 90000 ms is 90 seconds. When it runs out, HttpClient cancels the request and
                // throws, and the calling method handles that.
                client.Timeout = TimeSpan.FromMilliseconds(90000);

                client.DefaultRequestHeaders.ConnectionClose = false;

                using (HttpResponseMessage response = await client.GetAsync(page).ConfigureAwait(false))
                using (HttpContent cont = response.Content)
                {
                    // Both reason phrases are handled here. A 204 is a success, so content becomes
                    // text like "StatusCode: 204, ReasonPhrase: 'No Content', ...", which callers
                    // detect with Contains. A 404 is not a success, so content stays empty and
                    // callers see "".
                    if (response.ReasonPhrase == "No Content" || response.ReasonPhrase == "Not Found")
                    {
                        if (response.IsSuccessStatusCode)
                        {
                            content = response.ToString();
                        }
                    }
                    else if (response.IsSuccessStatusCode)
                    {
                        // Any other 2xx reply returns the raw body for the caller to deserialize.
                        content = await cont.ReadAsStringAsync().ConfigureAwait(false);
                    }
                    else
                    {
                        // Other error statuses return the status text. It is not JSON, so a caller
                        // that deserializes it throws and falls into its own catch.
                        content = response.ToString();
                    }
                }
            }

            return content;
        }

        /// <summary>
        /// GET helper that returns the body whatever the status code, so a service's error JSON
        /// reaches the caller's parser too. Any exception, including a timeout, yields null.
        /// Callers such as GetNSSAsync, ValidaToken and ObtenerExisteEncuesta test for that null.
        /// </summary>
        private static async Task<string> GetRequestAsync(ServiciosRest.Servicios method, string parameters)
        {
            try
            {
                var content = String.Empty;

                string page = ServiciosRest.GetWebURI(method, parameters);

                var httpClientHandler = new HttpClientHandler();

                using (var client = new HttpClient(httpClientHandler))
                {
                    client.Timeout = TimeSpan.FromMilliseconds(90000);

                    client.DefaultRequestHeaders.ConnectionClose = false;

                    // ConfigureAwait(true) resumes on the captured context, unlike the
                    // ConfigureAwait(false) used by the other helpers here.
                    using (HttpResponseMessage response = await client.GetAsync(page).ConfigureAwait(true))
                    using (HttpContent cont = response.Content)
                    {
                        content = await cont.ReadAsStringAsync().ConfigureAwait(false);
                    }
                }

                return content;
            }
            catch (Exception)
            {
                // Null rather than an empty string. JsonConvert.DeserializeObject throws
                // ArgumentNullException on null, so callers that skip the null check land in their
                // catch blocks.
                return null;
            }
        }

        /// <summary>
        /// The reverse of the GET helper: a success returns the status text (for example
        /// "StatusCode: 204"), and a failure returns the response body. sendEmail and
        /// sendRightsEmail branch on that difference.
        /// </summary>
        private static async Task<string> PerformPostRequestAsync(ServiciosRest.Servicios method, object entity)
        {
            // Starts empty, but both branches below assign it, so the value returned is always
            // either the status text or the body.
            var content = string.Empty;

            // GetWebURI gets no parameters, and string.Format fills any "{0}" placeholder in the
            // address with nothing. The request data travels only in the JSON body.
            var uri = new Uri(string.Format(ServiciosRest.GetWebURI(method, ""), string.Empty));
            var httpClientHandler = new HttpClientHandler();

            using (var client = new HttpClient(httpClientHandler))
            {
                client.Timeout = TimeSpan.FromMilliseconds(90000);
                client.DefaultRequestHeaders.ConnectionClose = false;
                // Newtonsoft serializes the entity's public members into a UTF-8 JSON body with
                // the application/json content type.
                var stringContent = new StringContent(JsonConvert.SerializeObject(entity), Encoding.UTF8,
                    "application/json");
                using (HttpResponseMessage response = await client.PostAsync(uri, stringContent).ConfigureAwait(false))
                using (HttpContent cont = response.Content)
                {
                    if (response.IsSuccessStatusCode)
                    {
                        content = response.ToString();
                    }
                    else
                    {
                        // On failure the body is returned. sendEmail looks in it for "409" and
                        // then parses it, and sendRightsEmail parses it for code and description.
                        content = await cont.ReadAsStringAsync().ConfigureAwait(false);
                    }
                }
            }

            return content;
        }

        /// <summary>
        /// POST helper with a JSON body. A 204 returns the status text, any other success returns
        /// the body, and a failure returns the status text. RegistroNuevo relies on this split, as
        /// do GenerarToken, ChktNavegacion and AgregarPersonaVF.
        /// </summary>
        private static async Task<string> PostRequestAsync(ServiciosRest.Servicios method, object entity)
        {
            var content = string.Empty;

            var uri = new Uri(string.Format(ServiciosRest.GetWebURI(method, ""), string.Empty));
            var httpClientHandler = new HttpClientHandler();

            using (var client = new HttpClient(httpClientHandler))
            {
                client.Timeout = TimeSpan.FromMilliseconds(90000);
                client.DefaultRequestHeaders.ConnectionClose = false;
                var stringContent = new StringContent(JsonConvert.SerializeObject(entity), Encoding.UTF8,
                    "application/json");
                using (HttpResponseMessage response = await client.PostAsync(uri, stringContent).ConfigureAwait(false))
                using (HttpContent cont = response.Content)
                {
                    if (response.IsSuccessStatusCode)
                    {
                        // "No Content" is the reason phrase inside ToString for a 204. Matching it
                        // avoids reading a body that would be empty.
                        if (response.ToString().Contains("No Content"))
                        {
                            content = response.ToString();
                        }
                        else
                        {
                            content = await cont.ReadAsStringAsync().ConfigureAwait(false);
                        }
                    }
                    else
                    {
                        // A failure yields text like "StatusCode: 406, ReasonPhrase: ...";
                        // RegistroNuevo looks for exactly this prefix to tell a duplicate
                        // subscription from other errors.
                        content = response.ToString();
                    }
                }
            }

            return content;
        }

        /// <summary>
        /// Sends DELETE with a JSON body. HttpClient.DeleteAsync takes no content, so the request
        /// is built as an HttpRequestMessage and sent with SendAsync. A 204 returns the status
        /// text; any other success or a failure returns the body. BorrarRegistro parses that body.
        /// </summary>
        private static async Task<string> PerformDeleteRequestAsync(ServiciosRest.Servicios method, object entity)
        {
            var content = string.Empty;

            // The address comes without parameters, and any "{0}" placeholder is filled with
            // nothing; the entity body carries the data.
            var page = string.Format(ServiciosRest.GetWebURI(method, ""), string.Empty);
            var httpClientHandler = new HttpClientHandler();

            using (var client = new HttpClient(httpClientHandler))
            {
                client.Timeout = TimeSpan.FromMilliseconds(90000);
                client.DefaultRequestHeaders.ConnectionClose = false;

                // create a request
                HttpRequestMessage request = new HttpRequestMessage
                {
                    Method = HttpMethod.Delete,
                    RequestUri = new Uri(page),
                    Content = new StringContent(JsonConvert.SerializeObject(entity), Encoding.UTF8,
                    "application/json")
                };

                // send the request
                var response = await client.SendAsync(request);

                // Only the content is wrapped in using. A failure status is not an exception here,
                // because its body is returned for the caller to parse.
                using (HttpContent cont = response.Content)
                {
                    if (response.IsSuccessStatusCode)
                    {
                        if (response.ToString().Contains("No Content"))
                        {
                            content = response.ToString();
                        }
                        else
                        {
                            content = await cont.ReadAsStringAsync().ConfigureAwait(false);
                        }
                    }
                    else
                    {
                        content = await cont.ReadAsStringAsync().ConfigureAwait(false);
                    }
                }
            }

            return content;
        }

        /// <summary>
        /// PUT helper with an empty JSON body; all data travels in the address built from
        /// parameters. It returns the body on success and an empty string on any error status.
        /// </summary>
        private static async Task<string> PerformPutRequestAsync(ServiciosRest.Servicios method, string parameters)
        {
            var result = string.Empty;
            string page = ServiciosRest.GetWebURI(method, parameters);
            var httpClientHandler = new HttpClientHandler();

            using (var client = new HttpClient(httpClientHandler))
            {
                client.Timeout = TimeSpan.FromMilliseconds(90000);
                client.DefaultRequestHeaders.ConnectionClose = false;
                // An empty string still goes out with the application/json content type, as the
                // POST counterpart below also does.
                var content = new StringContent("", Encoding.UTF8, "application/json");
                using (HttpResponseMessage response = await client.PutAsync(page, content).ConfigureAwait(false))
                using (HttpContent cont = response.Content)
                {
                    if (response.IsSuccessStatusCode)
                    {
                        result = await cont.ReadAsStringAsync().ConfigureAwait(false);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// POST helper that carries its data in the address and sends an empty JSON body. Both
        /// branches read the body, so the caller gets the service's text whatever the status.
        /// ChktLogin and RegistrarEventoVF reach it because they pass a string, which C# binds to
        /// this overload before the object one.
        /// </summary>
        private static async Task<string> PerformPostRequestAsync(ServiciosRest.Servicios method, string parameters)
        {
            var result = string.Empty;
            string page = ServiciosRest.GetWebURI(method, parameters);
            var httpClientHandler = new HttpClientHandler();

            using (var client = new HttpClient(httpClientHandler))
            {
                client.Timeout = TimeSpan.FromMilliseconds(90000);
                client.DefaultRequestHeaders.ConnectionClose = false;

                var content = new StringContent("", Encoding.UTF8, "application/json");
                using (HttpResponseMessage response = await client.PostAsync(page, content).ConfigureAwait(false))
                using (HttpContent cont = response.Content)
                {
                    if (response.IsSuccessStatusCode)
                    {
                        result = await cont.ReadAsStringAsync().ConfigureAwait(false);
                    }
                    else
                    {
                        result = await cont.ReadAsStringAsync().ConfigureAwait(false);
                    }
                }
            }

            return result;
        }
        
        /// <summary>
        /// PATCH helper with a JSON body, with the same return rules as the DELETE helper: a 204
        /// gives the status text, and any other success or a failure gives the body.
        /// ActualizarPersonaVF uses it.
        /// </summary>
        private static async Task<string> PerformPatchRequestAsync(ServiciosRest.Servicios method, object entity)
        {
            var content = string.Empty;

            var uri = new Uri(string.Format(ServiciosRest.GetWebURI(method, ""), string.Empty));
            var httpClientHandler = new HttpClientHandler();

            using (var client = new HttpClient(httpClientHandler))
            {
                client.Timeout = TimeSpan.FromMilliseconds(90000);
                client.DefaultRequestHeaders.ConnectionClose = false;
                var stringContent = new StringContent(JsonConvert.SerializeObject(entity), Encoding.UTF8,
                    "application/json");
                using (HttpResponseMessage response = await client.PatchAsync(uri, stringContent).ConfigureAwait(false))
                using (HttpContent cont = response.Content)
                {
                    if (response.IsSuccessStatusCode)
                    {
                        if (response.ToString().Contains("No Content"))
                        {
                            content = response.ToString();
                        }
                        else
                        {
                            content = await cont.ReadAsStringAsync().ConfigureAwait(false);
                        }
                    }
                    else
                    {
                        content = await cont.ReadAsStringAsync().ConfigureAwait(false);
                    }
                }
            }

                return content;
        }

        private static bool ServerCertificateCustomValidation(HttpRequestMessage requestMessage, X509Certificate2 certificate, X509Chain chain, SslPolicyErrors sslErrors)
        {
            // It is possible to inspect the certificate provided by the server.
            Console.WriteLine($"Requested URI: {requestMessage.RequestUri}");
            Console.WriteLine($"Effective date: {certificate.GetEffectiveDateString()}");
            Console.WriteLine($"Exp date: {certificate.GetExpirationDateString()}");
            Console.WriteLine($"Issuer: {certificate.Issuer}");
            Console.WriteLine($"Subject: {certificate.Subject}");
            // Based on the custom logic it is possible to decide whether the client considers certificate valid or not
            Console.WriteLine($"Errors: {sslErrors}");
            return sslErrors == SslPolicyErrors.None;
        }


        /// <summary>
        /// POST helper that puts parameters into the address and the entity into a JSON body. It
        /// returns the body for any status and null on any exception. AsignarNSS,
        /// AsignacionUMFAsync and ActualizarUMFAsync use it and parse whatever comes back.
        /// </summary>
        private static async Task<string> PerformPostRequestAsync(ServiciosRest.Servicios method, string parameters, object entity)
        {
            try
            {
                var content = string.Empty;

                // Unlike the entity-only helpers, parameters reach GetWebURI here. A call with
                // "ABCD?tipoOperacion=asignarNSS" therefore ends up in the address.
                var uri = new Uri(string.Format(ServiciosRest.GetWebURI(method, parameters), string.Empty));
                using (var client = new HttpClient(new HttpClientHandler()))
                {
                    client.Timeout = TimeSpan.FromMilliseconds(90000);
                    client.DefaultRequestHeaders.ConnectionClose = false;
                    var stringContent = new StringContent(JsonConvert.SerializeObject(entity), Encoding.UTF8,
                        "application/json");
                    using (HttpResponseMessage response = await client.PostAsync(uri, stringContent).ConfigureAwait(false))
                    using (HttpContent cont = response.Content)
                    {
                        if (response.IsSuccessStatusCode)
                        {
                            content = await cont.ReadAsStringAsync().ConfigureAwait(false);
                        }
                        else
                        {
                            content = await cont.ReadAsStringAsync().ConfigureAwait(false);
                        }
                    }
                }

                return content;
            }
            catch (Exception e)
            {
                var message = e.Message;
                // Null from here makes the caller's JsonConvert call throw ArgumentNullException,
                // which sends it into its general catch.
                return null;
            }
        }

        #region Implementar Proxy-Squid

        /// <summary>
        /// Same request and return rules as the three-argument overload above: the body for any
        /// status and null on an exception. ValidateUMFAsync calls it with true as the last
        /// argument.
        /// </summary>
        private static async Task<string> PerformPostRequestAsync(ServiciosRest.Servicios method, string parameters, object entity, bool skipSSL)
        {
            try
            {
                var content = string.Empty;

                var uri = new Uri(string.Format(ServiciosRest.GetWebURI(method, parameters), string.Empty));

                var clientHandler = new HttpClientHandler();

                var client = new HttpClient(clientHandler);
                
                client.Timeout = TimeSpan.FromMilliseconds(90000);
                client.DefaultRequestHeaders.ConnectionClose = false;

                var stringContent = new StringContent(JsonConvert.SerializeObject(entity), Encoding.UTF8,
                    "application/json");

                using (HttpResponseMessage response = await client.PostAsync(uri, stringContent).ConfigureAwait(false))
                using (HttpContent cont = response.Content)
                {
                    if (response.IsSuccessStatusCode)
                    {
                        content = await cont.ReadAsStringAsync().ConfigureAwait(false);
                    }
                    else
                    {
                        content = await cont.ReadAsStringAsync().ConfigureAwait(false);
                    }
                }

                return content;
            }
            catch (Exception e)
            {
                var message = e.Message;
                return null;
            }
        }
        #endregion

        /// <summary>
        /// PUT helper with parameters in the address and the entity as a JSON body. It returns the
        /// body on success and an empty string on any error status.
        /// </summary>
        private static async Task<string> PerformPutRequestAsync(ServiciosRest.Servicios method, string parameters, object entity)
        {
            var result = string.Empty;
            var uri = new Uri(string.Format(ServiciosRest.GetWebURI(method, parameters), string.Empty));
            using (var client = new HttpClient())
            {
                client.Timeout = TimeSpan.FromMilliseconds(90000);
                client.DefaultRequestHeaders.ConnectionClose = false;
                var stringContent = new StringContent(JsonConvert.SerializeObject(entity), Encoding.UTF8, "application/json");
                using (HttpResponseMessage response = await client.PutAsync(uri, stringContent).ConfigureAwait(false))
                using (HttpContent cont = response.Content)
                {
                    if (response.IsSuccessStatusCode)
                    {
                        result = await cont.ReadAsStringAsync().ConfigureAwait(false);
                    }
                }
            }

            return result;
        }



        /// <summary>
        /// GET helper. GetAwaiter().GetResult() waits for the response on the calling thread, and
        /// then the body is read asynchronously. It returns the body only on success and ""
        /// otherwise. If an exception is thrown, its message text is returned in place of a body.
        /// ObtenerImagen uses it.
        /// </summary>
        private static async Task<string> RequestAsync(ServiciosRest.Servicios method, string parameters)
        {


            HttpClient httpClient = new HttpClient();
            string responseResult = string.Empty;
            string uri = ServiciosRest.GetWebURI(method, parameters);
            try
            {
                httpClient.Timeout = TimeSpan.FromMilliseconds(90000);
                httpClient.DefaultRequestHeaders.ConnectionClose = false;
                var response = httpClient.GetAsync(uri).GetAwaiter();
                // GetResult is called on the same awaiter twice; the second call returns the
                // already completed response.
                if (response.GetResult().IsSuccessStatusCode)
                {
                    responseResult = await response.GetResult().Content.ReadAsStringAsync();
                }


                return responseResult;

            }
            catch (Exception e)
            {
                // The caller gets the exception message as if it were a body. ObtenerImagen then
                // fails to parse it and its own catch keeps the default result.
                responseResult = e.Message;
                return responseResult;
            }



        }


        /// <summary>
        /// POST helper with parameters in the address and the entity as JSON. It returns the status
        /// text on success and an empty string on an error status, and never reads the body. If an
        /// exception is thrown, its message is returned. RegistrarImagen looks for "StatusCode:
        /// 204" in it.
        /// </summary>
        private static async Task<string> PostAsync(ServiciosRest.Servicios method, string parameters, object entity)
        {

            HttpClient httpClient = new HttpClient();
            string responseResult = string.Empty;
            string uri = ServiciosRest.GetWebURI(method, parameters);
            try
            {
                httpClient.Timeout = TimeSpan.FromMilliseconds(90000);
                httpClient.DefaultRequestHeaders.ConnectionClose = false;
                var stringContent = new StringContent(JsonConvert.SerializeObject(entity), Encoding.UTF8,
                    "application/json");
                HttpResponseMessage response = null;

                response = await httpClient.PostAsync(uri, stringContent).ConfigureAwait(false);

                // Disposes only the content; the body is not read because success is judged from
                // the status alone.
                using (response.Content)
                {
                    if (response.IsSuccessStatusCode)
                    {
                        responseResult = response.ToString();
                    }
                }

                return responseResult;

            }
            catch (Exception e)
            {
                responseResult = e.Message;
                return responseResult;
            }



        }

        #endregion


        #region Vigencia de Derechos

        /// <summary>
        /// Two-step call. It first posts the NSS form-encoded to the token service and reads a
        /// ResToken. It then posts nss, curp and conDetalle as JSON to the report service, with
        /// that token as a Bearer header, and deserializes the reply. Any failure along the way
        /// returns an empty SemanasCotizadas.
        /// </summary>
        public static async Task<SemanasCotizadas> ObtenerReporteSemanasCotizadas(string nss, string curp, bool reporteDetallado)
        {
            var result = new SemanasCotizadas();

            try
            {

                var parametersReporte = new EntitySemanasCotizadas();
                parametersReporte.nss = nss;
                parametersReporte.curp = curp;
                parametersReporte.conDetalle = reporteDetallado;

                string uriToken = ServiciosRest.GetWebURI(ServiciosRest.Servicios.ObtenerTokenSC, "");
                string pageReporte = ServiciosRest.GetWebURI(ServiciosRest.Servicios.ObtenerReporteSC, "");

                var urlToken = new Uri(string.Format(uriToken, string.Empty));

                String responseResult = String.Empty;
                var httpClientHandler = new HttpClientHandler();

                ResToken tokenResult = new ResToken();

                using ( HttpClient clientToken = new HttpClient(httpClientHandler) )
                {
                    clientToken.Timeout = TimeSpan.FromMilliseconds(90000);
                    clientToken.DefaultRequestHeaders.ConnectionClose = false;
                    // Clear drops any default headers before the fixed extra headers,
                    // cache-control and the JSON Accept header are added.
                    clientToken.DefaultRequestHeaders.Clear();
                    clientToken.DefaultRequestHeaders.Add("postman-token", "1a7968ce-9c4a-8118-c802-3dd007dbb773");
                    clientToken.DefaultRequestHeaders.Add("cache-control", "no-cache");
                    clientToken.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                    // The token request is form-encoded with a single field, so the body reads
                    // "nss=" followed by the value passed in.
                    Dictionary<string, string> urlPostParameters = new Dictionary<string, string>
                    {
                        {"nss", nss}
                    };

                    var content = new FormUrlEncodedContent(urlPostParameters);

                    // The reply is read whatever its status. If it is not ResToken JSON, the parse
                    // throws and the outer catch returns an empty SemanasCotizadas.
                    var responseToken = await clientToken.PostAsync(uriToken, content);
                    String jsonTK = await responseToken.Content.ReadAsStringAsync();
                    Console.WriteLine(jsonTK);
                    // tokenResult.token is used in the next step. If the reply has no token,
                    // Replace throws and the outer catch returns an empty SemanasCotizadas.
                    tokenResult = JsonConvert.DeserializeObject<ResToken>(jsonTK);
                    
                }

                // A second handler and client serve the report call, so the token call's headers
                // are not carried over.
                var httpClientHandler2 = new HttpClientHandler();


                using (HttpClient clientToken = new HttpClient(httpClientHandler2))
                {
                    clientToken.Timeout = TimeSpan.FromMilliseconds(90000);
                    clientToken.DefaultRequestHeaders.ConnectionClose = false;
                    clientToken.DefaultRequestHeaders.Clear();
                    clientToken.DefaultRequestHeaders.Add("postman-token", "a61a76f2-b585-cd5d-1357-d7d75f6a6cb8");
                    clientToken.DefaultRequestHeaders.Add("cache-control", "no-cache");
                    clientToken.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    // The token may already start with "Bearer ", so that prefix is stripped
                    // before the scheme is added. For example, "Bearer abc" becomes "abc", and the
                    // header is then "Bearer abc", not "Bearer Bearer abc".
                    clientToken.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", tokenResult.token.Replace("Bearer ", ""));

                    var uriReporte = new Uri(string.Format(pageReporte, string.Empty));

                    // The report body is the JSON form of EntitySemanasCotizadas: nss, curp and
                    // the conDetalle flag from reporteDetallado.
                    var stringContent = new StringContent(JsonConvert.SerializeObject(parametersReporte), Encoding.UTF8,
                    "application/json");

                    HttpResponseMessage response = await clientToken.PostAsync(pageReporte, stringContent);

                    using (HttpContent cont = response.Content)
                    {

                        if (response.IsSuccessStatusCode)
                        {

                            // A 204 and an error both leave status text in responseResult. That
                            // text is not JSON, so the final parse throws and the catch returns an
                            // empty SemanasCotizadas.
                            if (response.ToString().Contains("No Content"))
                            {
                                responseResult = response.ToString();
                                
                            }else{
                                responseResult = await cont.ReadAsStringAsync().ConfigureAwait(false);
                                    
                            }
                        }
                        else
                        {
                            responseResult = response.ToString();
                            
                        }
                        

                    }
                }

                // Only a 2xx reply with a body yields a filled SemanasCotizadas; every other path
                // ends in one of the catches below.
                return JsonConvert.DeserializeObject<SemanasCotizadas>(responseResult);


            }
            catch (WebException e)
            {
                return new SemanasCotizadas();
            }
            catch (Exception e)
            {
                var message = e.Message;
                return new SemanasCotizadas();
            }
        }

        /// <summary>
        /// Same two-step flow as ObtenerReporteSemanasCotizadas, with three differences. The report
        /// body also carries correo. The token request sends a JSON body instead of a form. The
        /// token goes in a custom "token" header instead of Authorization. Both replies are read as
        /// RespuestaSemanas.
        /// </summary>
        public static async Task<RespuestaSemanas> NewObtenerReporteSemanasCotizadas(string nss, string curp, string correo, bool reporteDetallado)
        {
            var result = new RespuestaSemanas();

            try
            {

                var parametersReporte = new EntitySemanasCotizadas();
                parametersReporte.nss = nss;
                parametersReporte.curp = curp;
                parametersReporte.correo = correo;
                parametersReporte.conDetalle = reporteDetallado;

                // Uses the newer token and report services, so this method and
                // ObtenerReporteSemanasCotizadas can be switched independently.
                string uriToken = ServiciosRest.GetWebURI(ServiciosRest.Servicios.NewObtenerTokenSC, "");
                string pageReporte = ServiciosRest.GetWebURI(ServiciosRest.Servicios.NewObtenerReporteSC, "");

                var urlToken = new Uri(string.Format(uriToken, string.Empty));

                String responseResult = String.Empty;
                var httpClientHandler = new HttpClientHandler();

                RespuestaSemanas tokenResult = new RespuestaSemanas();

                using (HttpClient clientToken = new HttpClient(httpClientHandler))
                {
                    clientToken.Timeout = TimeSpan.FromMilliseconds(90000);
                    clientToken.DefaultRequestHeaders.ConnectionClose = false;
                    clientToken.DefaultRequestHeaders.Clear();
                    clientToken.DefaultRequestHeaders.Add("postman-token", "1a7968ce-9c4a-8118-c802-3dd007dbb773");
                    clientToken.DefaultRequestHeaders.Add("cache-control", "no-cache");
                    clientToken.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                    string uriRetorno = "";
                    var uriPeticion = new Uri(string.Format(uriToken, string.Empty));
                    // JsonConvert.SerializeObject("") produces the two-character JSON string
                    // literal "" (a pair of quotes), so that is the whole body of the token
                    // request.
                    var stringContent = new StringContent(JsonConvert.SerializeObject(uriRetorno), Encoding.UTF8,
                     "application/json");
                    var responseToken = await clientToken.PostAsync(uriToken, stringContent);
                    using (HttpContent cont = responseToken.Content)
                    {
                        if (responseToken.IsSuccessStatusCode)
                        {

                            // Same split as the report call: a 204 or an error leaves status text,
                            // which makes the parse below throw and sends control to the catch.
                            if (responseToken.ToString().Contains("No Content"))
                            {
                                responseResult = responseToken.ToString();
                            }
                            else
                            {
                                responseResult = await cont.ReadAsStringAsync().ConfigureAwait(false);
                            }
                        }
                        else
                        {
                            responseResult = responseToken.ToString();
                        }
                    }
                    // The token reply is read into the same RespuestaSemanas type, and its token
                    // field feeds the header of the next request.
                    tokenResult = JsonConvert.DeserializeObject<RespuestaSemanas>(responseResult);
                }

                var httpClientHandler2 = new HttpClientHandler();


                using (HttpClient clientToken = new HttpClient(httpClientHandler2))
                {
                    clientToken.Timeout = TimeSpan.FromMilliseconds(90000);
                    clientToken.DefaultRequestHeaders.ConnectionClose = false;
                    clientToken.DefaultRequestHeaders.Clear();
                    clientToken.DefaultRequestHeaders.Add("postman-token", "a61a76f2-b585-cd5d-1357-d7d75f6a6cb8");
                    clientToken.DefaultRequestHeaders.Add("cache-control", "no-cache");
                    // The token goes in a header named "token", not in Authorization with a
                    // scheme, unlike the older method above.
                    clientToken.DefaultRequestHeaders.Add("token", tokenResult.token);
                    clientToken.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                    var uriReporte = new Uri(string.Format(pageReporte, string.Empty));

                    var stringContent = new StringContent(JsonConvert.SerializeObject(parametersReporte), Encoding.UTF8,
                    "application/json");

                    HttpResponseMessage response = await clientToken.PostAsync(pageReporte, stringContent);

                    using (HttpContent cont = response.Content)
                    {

                        if (response.IsSuccessStatusCode)
                        {

                            if (response.ToString().Contains("No Content"))
                            {
                                responseResult = response.ToString();
                                
                            }
                            else
                            {
                                responseResult = await cont.ReadAsStringAsync().ConfigureAwait(false);
                            }
                        }
                        else
                        {
                            responseResult = response.ToString();
                        }


                    }
                }

                // As in the older method, only a 2xx reply with a body gives a filled object; the
                // catches return an empty RespuestaSemanas.
                return JsonConvert.DeserializeObject<RespuestaSemanas>(responseResult);


            }
            catch (WebException e)
            {
                return new RespuestaSemanas();
            }
            catch (Exception e)
            {
                var message = e.Message;
                return new RespuestaSemanas();
            }
        }

        #endregion

        #region ARCO

        /// <summary>
        /// Fetches the ValidaArco list for a CURP with a GET on "/" plus the CURP. On an exception
        /// the empty list created at the start is returned. A 404 gives an empty body, which parses
        /// to null, so callers can get null as well as an empty list.
        /// </summary>
        public static async Task<List<ValidaArco>> ObtenervalidacionArco(string curp)
        {
            var result = new List<ValidaArco>();
            try
            {
                // With the bound at 1 the body runs at most once, and an exception gets no second
                // attempt.
                int maxRetry = 1;//MAX RETRY - 1 to avoid multiple calling

                for (int i = 1; i <= maxRetry; i++)
                {
                    string page = string.Format("/{0}", curp);

                    string content = await PerformGetRequestAsync(ServiciosRest.Servicios.ValidarArco, page);

                    result = JsonConvert.DeserializeObject<List<ValidaArco>>(content);
                    break;
                }
            }
            catch (Exception e) 
            {
                 String E = e.Message;
            }

            return result;
        }

        /// <summary>
        /// Asks the SinDereArco service about a CURP and e-mail through GetRequestAsync. If that
        /// helper returns null or a non-JSON body, the parse throws and the catch returns a
        /// SinDerArco whose descripcion is ConnectFailure2.
        /// </summary>
        public static async Task<SinDerArco> DerechoArco(string curp, string correo)
        {
            var result = new SinDerArco();

            try
            {
                int maxRetry = 1;//MAX RETRY - 1 to avoid multiple calling

                for (int i = 1; i <= maxRetry; i++)
                {
                    string page = string.Format("/{0}?tipoOperacion=consultarNssPorCurp&correo={1}", curp, correo);

                    string content = await GetRequestAsync(ServiciosRest.Servicios.SinDereArco, page);

                    result = JsonConvert.DeserializeObject<SinDerArco>(content);
                    break;
                }
            }
            catch (Exception e)
            {
                result =  new SinDerArco();
                result.descripcion = ConnectFailure2;
                var E = e.Message;
            }

            return result;
        }

        /// <summary>
        /// Sends a synchronous DELETE for a CURP with WebRequest, the one request here not made
        /// through HttpClient. It returns the new, empty BorrarArco in every case, so callers learn
        /// nothing from the result about whether the delete succeeded.
        /// </summary>
        public static BorrarArco BorrarArcoLIsta(ServiciosRest.Servicios method, string curp)
        {
            var result = new BorrarArco();
            try
            {
                string page = string.Format("/{0}", curp);
                WebRequest request = WebRequest.Create(ServiciosRest.GetWebURI(method, page));
                request.Method = "DELETE";

                // GetResponse throws WebException for error statuses; the catch below absorbs it,
                // and the response object itself is not read.
                var response = (HttpWebResponse)request.GetResponse();

            }
            catch (Exception e)
            {
                String E = e.Message;
            }

            return result;
        }

        #endregion

        #region colonia, codigo postal, estado y municipio

        /// <summary>
        /// Looks up clinics for a postal code. A body with items gives status true and codigo "0".
        /// A 204 gives status false, codigo "201" and an empty inmuebles list. A body that parses
        /// to null gives status false with the other fields as first set. Exceptions give status
        /// false and ConnectFailure2.
        /// </summary>
        public static async Task<RespuestaUMF> GetUMFCodigoPostal(string codigoPostal)
        {
            var result = new RespuestaUMF();
            result.respuesta = new UMF();
            var lista = new List<ItemsUMF>();
            int maxRetry = 1;//MAX RETRY - 1 to avoid multiple calling

            for (int i = 1; i <= maxRetry; i++)
            {
                try
                {
                   
                    string content = await PerformGetRequestAsync(ServiciosRest.Servicios.Clinicas, string.Format("cp={0}", codigoPostal));
                    // "No Content" comes from the 204 status text that PerformGetRequestAsync
                    // returns in place of a body.
                    if (!content.Contains("No Content"))
                    {

                        lista = JsonConvert.DeserializeObject<List<ItemsUMF>>(content);


                        // An empty body, as a 404 gives, parses to null. That takes this branch,
                        // so respuesta keeps the empty fields from the start.
                        if (lista == null)
                        {
                            result.status = false;

                            break;
                        }


                        result.status = true;
                        result.respuesta.codigo = "0";
                        result.respuesta.descripcion = "";
                        result.respuesta.estatus = "OK";
                        result.respuesta.inmuebles = lista;
                        break;
                    }
                    else
                    {
                        result.status = false;
                        result.respuesta.codigo = "201";
                        result.respuesta.descripcion = "No existen Inmuebles para los criterios indicados.";
                        result.respuesta.estatus = "Fail";
                        result.respuesta.inmuebles = new List<ItemsUMF>();
                    }
                }
                catch (WebException e)
                {
                    if (e.Status == WebExceptionStatus.ConnectFailure)
                    {
                        result.respuesta = new UMF();
                        result.respuesta.codigo = "10051";
                        result.respuesta.descripcion = ConnectFailure2;
                    }
                }
                catch
                {
                    result.status = false;
                    result.respuesta = new UMF();
                    result.respuesta.descripcion = ConnectFailure2;
                }
            }

            return result;
        }

        /// <summary>
        /// Looks up neighborhoods for a postal code. A 204 gives codigo "901" and an empty items
        /// list. A body gives status true with whatever the parse returned. An empty body from a
        /// 404 parses to null, and that null is stored in items with status true.
        /// </summary>
        public static async Task<RespuestaNeighborhoods> GetColoniasAsync(string codigoPostal)
        {
            var result = new RespuestaNeighborhoods();
            result.respuesta = new Neighborhoods();
            var lista = new List<ItemsNeighborhoods>();
            int maxRetry = 1;//MAX RETRY - 1 to avoid multiple calling

            for (int i = 1; i <= maxRetry; i++)
            {
                try
                {
                    string content = await PerformGetRequestAsync(ServiciosRest.Servicios.Neighborhoods, string.Format("cp={0}", codigoPostal));
                    if (!content.Contains("No Content"))
                    {

                        lista = JsonConvert.DeserializeObject<List<ItemsNeighborhoods>>(content);

                        result.respuesta.estatus = "OK";
                        result.status = true;
                        result.respuesta.codigo = "0";
                        result.respuesta.items = lista;
                        break;
                    }
                    else
                    {
                        result.status = false;
                        result.respuesta.codigo = "901";
                        result.respuesta.descripcion = "La Consulta no arroja resultados. Favor de revisar.";
                        result.respuesta.estatus = "Fail";
                        result.respuesta.items = new List<ItemsNeighborhoods>();
                    }
                }
                catch (WebException e)
                {
                    // A connection failure or any other exception both give codigo "10051" and the
                    // message ConnectFailure3 + "colonias".
                    if (e.Status == WebExceptionStatus.ConnectFailure)
                    {
                        result.respuesta = new Neighborhoods();
                        result.respuesta.codigo = "10051";
                        result.respuesta.descripcion = ConnectFailure3 + "colonias";
                    }
                }
                catch
                {
                    result.respuesta = new Neighborhoods();
                    result.respuesta.codigo = "10051";
                    result.respuesta.descripcion = ConnectFailure3 + "colonias";
                }
            }

            return result;
        }

        /// <summary>
        /// Fetches the states list with no parameters. A 204 gives codigo "901" and an empty list.
        /// Exceptions other than a WebException with ConnectFailure status are swallowed, leaving
        /// status false and the empty States set before the loop.
        /// </summary>
        public static async Task<RespuestaStates> GetEstadosAsync()
        {
            var result = new RespuestaStates();
            var lista = new List<ItemsStates>();
            int maxRetry = 1;//MAX RETRY - 1 to avoid multiple calling

            result.respuesta = new States();

            for (int i = 1; i <= maxRetry; i++)
            {
                try
                {

                    string content = await PerformGetRequestAsync(ServiciosRest.Servicios.StatesNSS, "");
                    if (!content.Contains("No Content"))
                    {

                        lista = JsonConvert.DeserializeObject<List<ItemsStates>>(content);
                        result.respuesta.estatus = "OK";
                        result.status = true;
                        result.respuesta.items = lista;
                        break;
                    }
                    else
                    {
                        result.status = false;
                        result.respuesta.codigo = "901";
                        result.respuesta.descripcion = "La Consulta no arroja resultados. Favor de revisar.";
                        result.respuesta.estatus = "Fail";
                        result.respuesta.items = new List<ItemsStates>();
                    }

                }
                catch (WebException e)
                {
                    if (e.Status == WebExceptionStatus.ConnectFailure)
                    {
                        result.respuesta = new States();
                        result.respuesta.codigo = "10051";
                        // The appended text begins with "al", so the full message reads
                        // "...información en al consultar estados.".
                        result.respuesta.descripcion = ConnectFailure3 + "al consultar estados.";
                    }
                }
                catch
                {

                }

            }

            return result;
        }

        /// <summary>
        /// Fetches the municipalities of one state, passing the key as cveEntidad. Outcomes match
        /// GetColoniasAsync. Failures carry ConnectFailure2 instead of the colonias text.
        /// </summary>
        public static async Task<RespuestaTowns> GetMunicipiosAsync(string estadoClave)
        {
            var result = new RespuestaTowns();
            result.respuesta = new Town();
            var lista = new List<ItemsTowns>();
            int maxRetry = 1;//MAX RETRY - 1 to avoid multiple calling

            for (int i = 1; i <= maxRetry; i++)
            {
                try
                {

                    string content = await PerformGetRequestAsync(ServiciosRest.Servicios.TownsNSS, string.Format("cveEntidad={0}", estadoClave));
                    if (!content.Contains("No Content"))
                    {

                        lista = JsonConvert.DeserializeObject<List<ItemsTowns>>(content);
                        result.respuesta.estatus = "OK";
                        result.status = true;
                        result.respuesta.items = lista;
                        break;
                    }
                    else
                    {
                        result.status = false;
                        result.respuesta.codigo = "901";
                        result.respuesta.descripcion = "La Consulta no arroja resultados. Favor de revisar.";
                        result.respuesta.estatus = "Fail";
                        result.respuesta.items = new List<ItemsTowns>();
                    }
                }
                catch (WebException e)
                {
                    if (e.Status == WebExceptionStatus.ConnectFailure)
                    {
                        result.respuesta = new Town();
                        result.respuesta.codigo = "10051";
                        result.respuesta.descripcion = ConnectFailure2;
                    }
                }
                catch
                {
                    result.respuesta = new Town();
                    result.respuesta.codigo = "10051";
                    result.respuesta.descripcion = ConnectFailure2;
                }

            }

            return result;
        }

        #endregion

        #region UMF

        /// <summary>
        /// Reads the clinic assigned to an NSS. A non-empty clave gives status true and codigo "0".
        /// A parsed reply without clave gives codigo "200" and estatus "FAIL". A 204 gives codigo
        /// "201". An empty body parses to null, so reading lista.clave throws, the empty catch
        /// swallows it, and status stays false.
        /// </summary>
        public static async Task<RespuestaUMFActual> GetUMFActualAsync(string NSS)
        {
            var result = new RespuestaUMFActual();
            result.respuesta = new UMFActual();

            var lista = new ItemsUMFActual();
            int maxRetry = 1;//MAX RETRY - 1 to avoid multiple calling

            for (int i = 1; i <= maxRetry; i++)
            {
                try
                {

                    // The NSS is the path segment with a fixed operation query, for example
                    // "12345678901?tipoOperacion=consultarUMFAsignada".
                    string content = await PerformGetRequestAsync(ServiciosRest.Servicios.UMFNSS, string.Format("{0}?tipoOperacion=consultarUMFAsignada", NSS));
                    if (!content.Contains("No Content"))
                    {

                        lista = JsonConvert.DeserializeObject<ItemsUMFActual>(content);
                        // Both null and "" count as no clinic; only a non-empty clave marks
                        // success.
                        if (lista.clave != "" && lista.clave != null)
                        {
                            result.respuesta.estatus = "OK";
                            result.status = true;
                            result.respuesta.codigo = "0";
                            result.respuesta.descripcion = "OK";
                            result.respuesta.inmuebles = lista;
                            break;
                        }
                        else
                        {
                            result.respuesta.estatus = "FAIL";
                            result.status = false;
                            result.respuesta.codigo = "200";
                            result.respuesta.descripcion = "FAIL";
                            result.respuesta.inmuebles = lista;
                            break;
                        }
                    }
                    else
                    {
                        result.status = false;
                        result.respuesta.codigo = "201";
                        result.respuesta.descripcion = "No existen Inmuebles para los criterios indicados.";
                        result.respuesta.estatus = "Fail";
                        result.respuesta.inmuebles = new ItemsUMFActual();
                    }
                }
                catch (WebException e)
                {
                    if (e.Status == WebExceptionStatus.ConnectFailure)
                    {
                        result.respuesta = new UMFActual();
                        result.respuesta.codigo = "10051";
                        result.respuesta.descripcion = ConnectFailure2;
                    }
                }
                catch
                {

                }

            }

            return result;
        }

        /// <summary>
        /// Lists facilities within radius 40 of the device's current coordinates, read from
        /// App.CurrentLocationLat and App.CurrentLocationLong. status becomes true only when the
        /// parsed estatus is "OK". A connection failure sets codigo "10051" with ConnectFailure,
        /// and other exceptions leave respuesta unset.
        /// </summary>
        public static async Task<RespuestaInmueble> GetInstalacionesAsync()
        {
            var result = new RespuestaInmueble();

            int maxRetry = 1;//MAX RETRY - 1 to avoid multiple calling

            for (int i = 1; i <= maxRetry; i++)
            {
                try
                {

                    // The parameter string starts with "&" and carries latitud, longitud and
                    // radio, for example "&latitud=19.4&longitud=-99.1&radio=40".
                    string content = await PerformGetRequestAsync(ServiciosRest.Servicios.Instalaciones, string.Format("&latitud={0}&longitud={1}&radio={2}", App.CurrentLocationLat, App.CurrentLocationLong, 40));
                    result.respuesta = JsonConvert.DeserializeObject<DetalleInmueble>(content);

                    if (result.respuesta.estatus == "OK")
                    {
                        result.status = true;
                    }
                }
                catch (WebException e)
                {
                    if (e.Status == WebExceptionStatus.ConnectFailure)
                    {
                        result.respuesta = new DetalleInmueble();
                        result.respuesta.codigo = "10051";
                        result.respuesta.descripcion = ConnectFailure;
                    }
                }
                catch
                {

                }
            }

            return result;
        }

        #endregion

        #region NSS

        /// <summary>
        /// Looks up the NSS for a CURP and e-mail. The reply comes in one of two shapes. If it has
        /// a persona object, that persona is marked status true. If not, the same JSON is read as a
        /// flat Persona, its description becomes the result's descripcion, and status is false.
        /// </summary>
        public static async Task<ResPersona> GetNSSAsync(string curp, string correo)
        {
            var result = new ResPersona();
            int maxRetry = 1;//MAX RETRY - 1 to avoid multiple calling

            for (int i = 1; i <= maxRetry; i++)
            {
                try
                {

                    string page = string.Format("{0}?tipoOperacion=consultarNssPorCurp&correo={1}", curp, correo);

                    string content = await GetRequestAsync(ServiciosRest.Servicios.NSS, page);

                    // GetRequestAsync returns null on any exception, so null here means the
                    // request itself failed.
                    if (content != null)
                    {

                        result = JsonConvert.DeserializeObject<ResPersona>(content);

                        if (result.persona == null)
                        {
                            // An error reply has no persona wrapper. Reading it as Persona puts
                            // its description field where the page can show it.
                            result.persona = JsonConvert.DeserializeObject<Persona>(content);
                            result.descripcion = result.persona.description;
                            result.persona.status = false;
                        }
                        else
                        {
                            result.persona.status = true;
                        }
                        break;
                    }
                    else
                    {
                        result.persona.status = false;
                        result.descripcion = ConnectFailure2;
                        break;
                    }
                }
                catch (WebException e)
                {
                    if (e.Status == WebExceptionStatus.ConnectFailure)
                    {
                        result = new ResPersona();
                        result.descripcion = ConnectFailure2;
                        result.persona.status = false;
                    }
                }
                catch
                {
                    // A fresh ResPersona with a new Persona whose status is false, so callers can
                    // read persona.status without a null check after an exception.
                    result = new ResPersona();
                    result.descripcion = ConnectFailure2;
                    result.persona = new Persona();
                    result.persona.status = false;
                }

            }

            return result;
        }

        #endregion

        #region Asignacion de Nss

        /// <summary>
        /// Checks whether a CURP and e-mail may start the procedure numbered idTipoTramite. It
        /// posts both as JSON, with the id as the path segment. Any one of idAsignacionNss,
        /// idParentesto or idPersona in the reply means success. When all three are empty,
        /// respuesta carries the service's description as mensajeError.
        /// </summary>
        public static async Task<RespuestaValidaTramite> ValidateUMFAsync(string Curp, string Correo, string idTipoTramite)
        {
            var result = new RespuestaValidaTramite();
            int maxRetry = 1;//MAX RETRY - 1 to avoid multiple calling

            for (int i = 1; i <= maxRetry; i++)
            {
                try
                {

                    string page = string.Format("{0}", idTipoTramite);
                    var newCURP = new DatosValidaTramite();
                    newCURP.correo = Correo;
                    newCURP.curp = Curp;
                    // The four-argument overload returns the body for any status, so an error
                    // reply is parsed here just like a success.
                    string content = await PerformPostRequestAsync(ServiciosRest.Servicios.ValidateUMF, page, newCURP, true);

                    result = JsonConvert.DeserializeObject<RespuestaValidaTramite>(content);

                    // A single non-empty id is enough: a reply with only idPersona also sets
                    // status true and leaves the loop.
                    if (!string.IsNullOrEmpty(result.idAsignacionNss) || !string.IsNullOrEmpty(result.idParentesto) || !string.IsNullOrEmpty(result.idPersona))
                    {
                        result.status = true;
                        break;
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(result.idAsignacionNss) && string.IsNullOrEmpty(result.idParentesto) && string.IsNullOrEmpty(result.idPersona))
                        {
                            // When every id is empty, respuesta is created here because the parsed
                            // reply may not include one, and the service's description becomes the
                            // message.
                            result.respuesta = new Entities.ValidaTramite();
                            result.status = false;
                            result.respuesta.mensajeError = result.description;
                            break;
                        }
                        else
                        {
                            if (string.IsNullOrEmpty(result.idAsignacionNss) || string.IsNullOrEmpty(result.idParentesto) || string.IsNullOrEmpty(result.idPersona))
                            {
                                result.status = false;
                                result.respuesta.mensajeError = "Los datos registrados en el DRARONO asociados a la CURP, presentan alguna inconsistencia, por favor acude a tu subdelegación para obtener tu número de seguridad socual.";
                            }
                        }
                    }
                }
                catch (WebException e)
                {
                    if (e.Status == WebExceptionStatus.ConnectFailure)
                    {
                        result.respuesta = new ValidaTramite();
                        result.respuesta.codigoError = "10051";
                        result.respuesta.mensajeError = ConnectFailure2;
                    }
                }
                catch
                {
                    // Also reached when the helper returned null and the parse threw
                    // ArgumentNullException; mensajeError then takes whatever description result
                    // holds.
                    result.respuesta = new ValidaTramite();
                    result.status = false;
                    result.respuesta.mensajeError = result.description;

                }
            }

            return result;
        }
        /// <summary>
        /// Requests a new NSS for the person described by info. It copies the identity and address
        /// fields into a DatosAsignacionNSS body and posts it to SetNSS. It marks success when the
        /// reply has nssAsignado or mentions "Created" or "No Content"; anything else gives codigo
        /// "404".
        /// </summary>
        public static async Task<NSSServiceResult> AsignarNSS(Persona persona, InfoAltaCambioUMF info)
        {
            var result = new NSSServiceResult();
            result.respuesta = new NSSResponse();

            int maxRetry = 1;

            for (int i = 1; i <= maxRetry; i++)
            {
                try
                {
                    // Several field names change on the way: numExterior becomes numeroExterior,
                    // numInterior becomes numeroInt, fecnac becomes fecNacimiento and
                    // UMFNuevaClave becomes cveUMF.
                    var newNss = new DatosAsignacionNSS();
                    newNss.correo = info.correo;
                    newNss.curp = info.CURP;
                    newNss.cveUMF = info.UMFNuevaClave;
                    newNss.cveColonia = info.cveColonia;
                    newNss.cveEstado = info.cveEstado;
                    newNss.fecNacimiento = info.fecnac;
                    newNss.cveMunicipio = info.cveMunicipio;
                    newNss.nombre = info.nombre;
                    newNss.numeroExterior = info.numExterior;
                    newNss.primerApellido = info.primerApellido;
                    newNss.segundoApellido = info.segundoApellido;
                    newNss.sexo = info.sexo;
                    newNss.calle = info.calle;
                    newNss.numeroInt = info.numInterior;
                    newNss.cp = info.cp;
                    string page = string.Format("{0}?tipoOperacion=asignarNSS", info.CURP);
                    // The three-argument helper returns the body for any status, so the text
                    // checks below search the service's body, not a status line.
                    string content = await PerformPostRequestAsync(ServiciosRest.Servicios.SetNSS, page, newNss);

                    result = JsonConvert.DeserializeObject<NSSServiceResult>(content);

                    // The checks run in this order: an assigned NSS, then "Created" anywhere in
                    // the text, then "No Content", then failure. A body that has both nssAsignado
                    // and "Created" takes the first branch.
                    if (!string.IsNullOrEmpty(result.nssAsignado))
                    {
                        result = JsonConvert.DeserializeObject<NSSServiceResult>(content);

                        result.status = true;
                        result.respuesta.codigo = "0";
                        result.respuesta.descripcion = "OK";
                        result.respuesta.estatus = "OK";
                        break;
                    }
                    else if (content.Contains("Created"))
                    {
                        result = JsonConvert.DeserializeObject<NSSServiceResult>(content);

                        result.status = true;
                        result.respuesta.codigo = "0";
                        result.respuesta.descripcion = "OK";
                        result.respuesta.estatus = "OK";
                        break;
                    }
                    else if (content.Contains("No Content"))
                    {
                        result.status = true;
                        result.respuesta.codigo = "0";
                        result.respuesta.descripcion = "OK";
                        result.respuesta.estatus = "OK";
                        break;
                    }
                    else
                    {
                        // Every reply not recognized above is labelled "404", whatever its real
                        // status was.
                        result.status = false;
                        result.respuesta.codigo = "404";
                        result.respuesta.descripcion = "Se presentó un problema al obtener la información en  la asignación del NSS.";
                        result.respuesta.estatus = "Fail";

                        break;
                    }

                }
                catch (WebException e)
                {
                    if (e.Status == WebExceptionStatus.ConnectFailure)
                    {
                        result.respuesta = new NSSResponse();
                        result.respuesta.codigo = "10051";
                        result.respuesta.descripcion = ConnectFailure2;
                    }
                }
                catch
                {

                }
            }

            return result;
        }

        #endregion
        #region Asignacion de UMF

        /// <summary>
        /// Assigns a clinic to an existing NSS record. It posts a CambioUMF body to SetUMF with
        /// "tipoOperacion=asignarClinica" after the assignment id. A folio in the reply means
        /// success. Otherwise the reply's code and description are copied into every error field of
        /// the result.
        /// </summary>
        public static async Task<RespuestaAsignacionUMF> AsignacionUMFAsync(InfoAltaCambioUMF umf)
        {
            var result = new RespuestaAsignacionUMF();

            int maxRetry = 1;

            for (int i = 1; i <= maxRetry; i++)
            {
                try
                {
                    // The path is the assignment id plus the operation, for example
                    // "987?tipoOperacion=asignarClinica".
                    string page = string.Format("{0}?tipoOperacion=asignarClinica", umf.idAsignacionNSS);

                    var newCURP = new CambioUMF();
                    newCURP.idAsignacionNSS = umf.idAsignacionNSS;
                    newCURP.idParentesco = umf.idParentesco;
                    newCURP.idPersona = umf.idPersona;
                    newCURP.idConsultorio = umf.idConsultorio;
                    newCURP.calle = umf.calle;
                    newCURP.cp = umf.cp;
                    newCURP.cveEstado = umf.cveEstado;
                    newCURP.cveMunicipio = umf.cveMunicipio;
                    newCURP.cveColonia = umf.cveColonia;
                    newCURP.numExterior = umf.numExterior;
                    newCURP.numInterior = umf.numInterior;
                    newCURP.correo = umf.correo;

                    string content = await PerformPostRequestAsync(ServiciosRest.Servicios.SetUMF, page, newCURP);

                    result = JsonConvert.DeserializeObject<RespuestaAsignacionUMF>(content);

                    // A folio is the only success signal. On success all five error fields are set
                    // to "0" or "OK", so a page may check any of them.
                    if (!string.IsNullOrEmpty(result.folio))
                    {
                        result.respuesta = new AsignacionUMF();
                        result.status = true;
                        result.codigoError = "0";
                        result.detalleError = "OK";
                        result.errorCode = "0";
                        result.rasonError = "OK";
                        result.respuesta.cveError = "0";
                        result.respuesta.descripcionError = "OK";
                        result.respuesta.folio = result.folio;
                        result.respuesta.idParentesco = umf.idParentesco;
                        result.respuesta.idPersona = umf.idPersona;
                        break;
                    }
                    else
                    {
                        // The reply is parsed again and respuesta is rebuilt. code and description
                        // are copied into codigoError, errorCode, cveError, detalleError,
                        // rasonError and descripcionError, and the ids are taken from the input.
                        result = JsonConvert.DeserializeObject<RespuestaAsignacionUMF>(content);
                        result.respuesta = new AsignacionUMF();
                        result.status = false;
                        result.codigoError = result.code;
                        result.detalleError = result.description;
                        result.errorCode = result.code;
                        result.rasonError = result.description;
                        result.respuesta.cveError = result.code;
                        result.respuesta.descripcionError = result.description;
                        result.respuesta.folio = "";
                        result.respuesta.idParentesco = umf.idParentesco;
                        result.respuesta.idPersona = umf.idPersona;
                    }

                    // Ends the loop after the failure branch too, so a parsed error reply is never
                    // sent a second time.
                    break;
                }
                catch (WebException e)
                {
                    if (e.Status == WebExceptionStatus.ConnectFailure)
                    {
                        result.respuesta = new AsignacionUMF();
                        result.respuesta.cveError = "10051";
                        result.respuesta.descripcionError = ConnectFailure2;
                    }
                }
                catch
                {
                    // After an exception, cveError and descripcionError take whatever code and
                    // description the result holds at that point, which is the freshly created
                    // object unless a parse already succeeded.
                    result.respuesta = new AsignacionUMF();
                    result.respuesta.cveError = result.code;
                    result.respuesta.descripcionError = result.description;
                }

            }

            return result;
        }

        #endregion

        #region Actualizacion de UMF

        /// <summary>
        /// Same flow and result rules as AsignacionUMFAsync, except that the operation is
        /// "cambiarClinica" and the request goes to the SetNSS service.
        /// </summary>
        public static async Task<RespuestaAsignacionUMF> ActualizarUMFAsync(InfoAltaCambioUMF umf)
        {
            var result = new RespuestaAsignacionUMF();

            int maxRetry = 1;

            for (int i = 1; i <= maxRetry; i++)
            {
                try
                {
                    string page = string.Format("{0}?tipoOperacion=cambiarClinica", umf.idAsignacionNSS);

                    var newCURP = new CambioUMF();
                    newCURP.idAsignacionNSS = umf.idAsignacionNSS;
                    newCURP.idParentesco = umf.idParentesco;
                    newCURP.idPersona = umf.idPersona;
                    newCURP.idConsultorio = umf.idConsultorio;
                    newCURP.calle = umf.calle;
                    newCURP.cp = umf.cp;
                    newCURP.cveEstado = umf.cveEstado;
                    newCURP.cveMunicipio = umf.cveMunicipio;
                    newCURP.cveColonia = umf.cveColonia;
                    newCURP.numExterior = umf.numExterior;
                    newCURP.numInterior = umf.numInterior;
                    newCURP.correo = umf.correo;

                    string content = await PerformPostRequestAsync(ServiciosRest.Servicios.SetNSS, page, newCURP);

                    result = JsonConvert.DeserializeObject<RespuestaAsignacionUMF>(content);

                    if (!string.IsNullOrEmpty(result.folio))
                    {
                        result.respuesta = new AsignacionUMF();
                        result.status = true;
                        result.codigoError = "0";
                        result.detalleError = "OK";
                        result.errorCode = "0";
                        result.rasonError = "OK";
                        result.respuesta.cveError = "0";
                        result.respuesta.descripcionError = "OK";
                        result.respuesta.folio = result.folio;
                        result.respuesta.idParentesco = umf.idParentesco;
                        result.respuesta.idPersona = umf.idPersona;
                        break;
                    }
                    else
                    {
                        result = JsonConvert.DeserializeObject<RespuestaAsignacionUMF>(content);
                        result.respuesta = new AsignacionUMF();
                        result.status = false;
                        result.codigoError = result.code;
                        result.detalleError = result.description;
                        result.errorCode = result.code;
                        result.rasonError = result.description;
                        result.respuesta.cveError = result.code;
                        result.respuesta.descripcionError = result.description;
                        result.respuesta.folio = "";
                        result.respuesta.idParentesco = umf.idParentesco;
                        result.respuesta.idPersona = umf.idPersona;
                    }

                    break;
                }
                catch (WebException e)
                {
                    if (e.Status == WebExceptionStatus.ConnectFailure)
                    {
                        result.respuesta = new AsignacionUMF();
                        result.respuesta.cveError = "10051";
                        result.respuesta.descripcionError = ConnectFailure2;
                    }
                }
                catch
                {
                    result.respuesta = new AsignacionUMF();
                    result.respuesta.cveError = result.code;
                    result.respuesta.descripcionError = result.description;
                }

            }

            return result;
        }

        #endregion

        #region Envio del Nss

        /// <summary>
        /// Asks the service to e-mail the NSS linked to a CURP. The request type sets tipoEnvio to
        /// "1" and uses correo as the contact. A 204 status text means sent. A "409" anywhere in
        /// the reply means a rejected request, whose description is shown. Any other reply or any
        /// exception gives a fixed failure message.
        /// </summary>
        public static async Task<EnvioCorreo> sendEmail(string curp, string correo, string nss)
        {
            var result = new EnvioCorreo();
            result.respuesta = new CorreoDetalle();
            try
            {
                var newCURP = new DatosCorreoNSS();
                newCURP.tipoEnvio = "1";
                newCURP.contacto = correo;
                newCURP.curp = curp;
                // DatosCorreoNSS is not a string, so this binds to the entity overload, whose
                // success text is the status line.
                string content = await PerformPostRequestAsync(ServiciosRest.Servicios.SendNSSEmail, newCURP);

                if (content.Contains("StatusCode: 204"))
                {
                    result.status = true;
                    result.respuesta.estatus = "OK";

                }
                else
                {
                    // The body is searched for "409" as plain text and then parsed as EnvioCorreo.
                    // respuesta is recreated because the parsed reply may lack it.
                    if (content.Contains("409"))
                    {
                        result = JsonConvert.DeserializeObject<EnvioCorreo>(content);
                        result.respuesta = new CorreoDetalle();
                        result.status = false;
                        result.respuesta.estatus = "Fail";
                        // A known service message is replaced with a fixed version of the same
                        // text; any other description is passed through unchanged.
                        if (result.description.Contains("El correo electrï¿½nico que capturï¿½ ya se encuentra registrado en el Instituto relacionado a una CURP distinta a la capturada."))
                        {
                            result.respuesta.descripcion = "El correo electrónico que capturó ya se encuentra registrado en el Instituto relacionado a una CURP distinta a la capturada.";
                        }
                        else
                        {
                            result.respuesta.descripcion = result.description;
                        }
                    }
                    else
                    {

                        result.status = false;
                        result.respuesta.estatus = "Fail";
                        result.respuesta.descripcion = "Se presentó un problema al obtener la información en envio del NSS.";
                    }
                }

            }
            catch (Exception e)
            {
                result.status = false;
                result.respuesta.estatus = "Fail";
                result.respuesta.descripcion = "Se presentó un problema al obtener la información en envio del NSS.";
                var message = e.Message;
            }

            return result;
        }

        /// <summary>
        /// Fetches the rights validity for an NSS and CURP. The NSS is the path segment, followed
        /// by the fixed operation and the curp query. Any exception leaves the empty
        /// RespuestaVigencia created at the start.
        /// </summary>
        public static async Task<RespuestaVigencia> GetVigenciaAsync(string nss, string curp)
        {
            var result = new RespuestaVigencia();

            int maxRetry = 1;//MAX RETRY - 1 to avoid multiple calling

            for (int i = 1; i <= maxRetry; i++)
            {
                try
                {

                    string content = await PerformGetRequestAsync(ServiciosRest.Servicios.ConsultAvailavility, string.Format("{0}?tipoOperacion=consultarVigencia&curp={1}", nss, curp));

                    result = JsonConvert.DeserializeObject<RespuestaVigencia>(content);
                }
                catch
                {
                    i++;
                    continue;
                }

                break;

            }

            return result;
        }

        /// <summary>
        /// Like sendEmail but for the validity document, adding nss to the request. There is no try
        /// block, so a network error or an unparsable error body reaches the caller as an
        /// exception.
        /// </summary>
        public static async Task<EnvioCorreoVigencia> sendRightsEmail(string nss, string correo, string curp)
        {
            var result = new EnvioCorreoVigencia();
            var newCURP = new DatosCorreoVigencia();
            newCURP.tipoEnvio = "1";
            newCURP.contacto = correo;
            newCURP.curp = curp;
            newCURP.nss = nss;
            string content = await PerformPostRequestAsync(ServiciosRest.Servicios.SendRightEmail, newCURP);

            if (content.Contains("StatusCode: 204"))
            {
                // "001" and "OK" mark success for this reply type; callers check codigo.
                result.codigo = "001";
                result.descripcion = "OK";

            }
            else
            {
                // On failure the service's body is parsed, and its code and description are copied
                // into codigo and descripcion so callers read the same fields for both outcomes.
                result = JsonConvert.DeserializeObject<EnvioCorreoVigencia>(content);

                result.codigo = result.code;
                result.descripcion = result.description;
            }

            return result;
        }
        #endregion

        #region
        /// <summary>
        /// Lists the facilities with available shifts for an address and assignment. The reply
        /// comes either as a list of Building or as a UMFSettlement2 wrapping a single building.
        /// The wrapped form is turned into a one-item list. A failure of both parses returns an
        /// empty list.
        /// </summary>
        public static async Task<List<Building>> GetUMFSettlements(string postalCode, string idColony, string idMunicipality, string idEntity, string NSS, string idKinship)
        {
            List<Building> result = new List<Building>();
            UMFSettlement2 ww = new UMFSettlement2();
            int maxRetry = 1;//MAX RETRY - 1 to avoid multiple calling

            for (int i = 1; i <= maxRetry; i++)
            {
                try
                {

                    // Six query values go in order: cp, cveColonia, cveMunicipio, cveEntidad,
                    // idAsignacionNSS (from the NSS argument) and IdParentesco.
                    string content = await PerformGetRequestAsync(ServiciosRest.Servicios.UMFSettlements, string.Format("cp={0}&cveColonia={1}&cveMunicipio={2}&cveEntidad={3}&idAsignacionNSS={4}&IdParentesco={5}", postalCode, idColony, idMunicipality, idEntity, NSS, idKinship));

                    try
                    {
                        // A failed list parse is the signal to try the wrapped single-building
                        // shape below.
                        result = JsonConvert.DeserializeObject<List<Building>>(content);
                    }
                    catch
                    {
                        // The wrapper's fields are renamed as they are copied: name to nombre,
                        // type to tipo and address to direccion; id, key and coordinates keep
                        // their names.
                        Building vv = new Building();
                        ww = JsonConvert.DeserializeObject<UMFSettlement2>(content);
                        vv.id = ww.respuesta.listaBuildings.id;
                        vv.key = ww.respuesta.listaBuildings.key;
                        vv.latitude = ww.respuesta.listaBuildings.latitude;
                        vv.longitude = ww.respuesta.listaBuildings.longitude;
                        vv.nombre = ww.respuesta.listaBuildings.name;
                        vv.tipo = ww.respuesta.listaBuildings.type;
                        vv.direccion = ww.respuesta.listaBuildings.address;
                        vv.turnos = new List<Turno>();

                        // Each Turno2 becomes a Turno with the same five fields. If turnos is null
                        // the loop throws, and the outer catch returns the list as it stands.
                        foreach (Turno2 turnoElem in ww.respuesta.listaBuildings.turnos)
                        {
                            Turno nuevoTurno = new Turno();
                            nuevoTurno.idTurno = turnoElem.idTurno;
                            nuevoTurno.idConsultorio = turnoElem.idConsultorio;
                            nuevoTurno.idUmfConsultorioTurnoMedico = turnoElem.idUmfConsultorioTurnoMedico;
                            nuevoTurno.consultorio = turnoElem.consultorio;
                            nuevoTurno.descripcion = turnoElem.descripcion;
                            vv.turnos.Add(nuevoTurno);
                        }

                        result.Add(vv);
                    }



                    break;

                   
                    
                }
                catch
                {
                    i++;
                    continue;
                }

            }

            return result;
        }

        #endregion

        #region Obtener UMF

        /// <summary>
        /// Lists the family clinics for a postal code. status is true only when the reply has a
        /// respuesta whose estatus is "OK". A connection failure sets codigo "10051".
        /// </summary>
        public static async Task<RespuestaInmueble> GetUMFAssignment(string postalCode)
        {
            var result = new RespuestaInmueble();
            int maxRetry = 1;//MAX RETRY - 1 to avoid multiple calling

            for (int i = 1; i <= maxRetry; i++)
            {
                try
                {
                    string content = await PerformGetRequestAsync(ServiciosRest.Servicios.UMFs, string.Format("cp={0}", postalCode));
                    result = JsonConvert.DeserializeObject<RespuestaInmueble>(content);
                    // Null respuesta is checked first, so a reply without that object gives status
                    // false instead of throwing.
                    if (result.respuesta != null && result.respuesta.estatus == "OK")
                    {
                        result.status = true;
                    }
                    else
                    {
                        result.status = false;
                    }
                }
                catch (WebException e)
                {
                    if (e.Status == WebExceptionStatus.ConnectFailure)
                    {
                        result.respuesta = new DetalleInmueble();
                        result.respuesta.codigo = "10051";
                        result.respuesta.descripcion = ConnectFailure2;
                    }
                }
                catch
                {

                }
            }

            return result;
        }

        #endregion

        #region vigencia de nss
        /// <summary>
        /// Checks NSS validity with a parameter text in object-literal form that carries the NSS
        /// and a fresh folio. status lives on respuesta and is true only when codigoError is "0".
        /// </summary>
        public static async Task<RespuestaValidity> ValidityAsync(string nss)
        {
            var result = new RespuestaValidity();
            int maxRetry = 1;//MAX RETRY - 1 to avoid multiple calling

            for (int i = 1; i <= maxRetry; i++)
            {
                try
                {
                    // Doubled braces are literal braces in string.Format, so nss "123" gives
                    // "{Nss:'123', Folio: '...'}" with the folio from setFolio.
                    string newnss = string.Format("{{Nss:'{0}', Folio: '{1}'}}", nss, setFolio(nss));
                    string content = await PerformGetRequestAsync(ServiciosRest.Servicios.Validity, newnss);
                    result = JsonConvert.DeserializeObject<RespuestaValidity>(content);
                    // respuesta is replaced right after the parse, so anything the reply had there
                    // is dropped; only the top-level codigoError and mensajeError survive.
                    result.respuesta = new Validity();
                    if (result.codigoError != null && result.codigoError == "0")
                    {
                        result.respuesta.status = true;
                        break;
                    }
                    else
                    {
                        result.respuesta.status = false;
                    }
                }
                catch (WebException e)
                {
                    if (e.Status == WebExceptionStatus.ConnectFailure)
                    {
                        result.respuesta = new Validity();
                        result.codigoError = "10051";
                        result.mensajeError = ConnectFailure2;
                    }
                }
                catch (Exception E)
                {
                    var message = E.Message;
                }
            }
            return result;
        }
        #endregion

        #region disponibilidad de UMF, fecha, nss y folio
        /// <summary>
        /// Asks whether a clinic office and shift have slots on a date. status is true only when
        /// codigoError is "0". If the loop ends without a break, the check after it overwrites the
        /// result with status false and ConnectFailure2.
        /// </summary>
        public static async Task<RespuestaAvailabilityUMF> AvailabilityUMFAsync(string cvePresupuestal, string consultorio, string turno, string fecha)
        {
            var result = new RespuestaAvailabilityUMF();
            int maxRetry = 1;//MAX RETRY - 1 to avoid multiple calling
            int i;

            for (i = 1; i <= maxRetry; i++)
            {
                try
                {
                    // fecha is a string, so the date format in the inner placeholder has no effect
                    // and the text goes in as given, for example "14/03/2024".
                    string newnss = string.Format("{{ ClavePresupuestal: '{0}', Consultorio: '{1}', Turno: '{2}', Fecha: '{3}'}}", cvePresupuestal, consultorio, turno, string.Format("{0:dd/MM/yyyy}", fecha));
                    string content = await PerformGetRequestAsync(ServiciosRest.Servicios.Availavility, newnss);
                    result = JsonConvert.DeserializeObject<RespuestaAvailabilityUMF>(content);
                    if (!string.IsNullOrWhiteSpace(result.codigoError) && result.codigoError == "0")
                    {
                        result.status = true;
                        break;
                    }

                    result.status = false;
                    break;
                }
                catch (WebException e)
                {
                    if (e.Status == WebExceptionStatus.ConnectFailure)
                    {
                        result.respuesta = new Availability();
                        result.respuesta.codigoError = "10051";
                        result.respuesta.descripcion = ConnectFailure2;
                    }
                }
                catch
                {

                }
            }

            // A break leaves i at 1, so this runs only after an exception, when the loop ran out
            // and i became 2. It also replaces the "10051" set by the connection-failure branch.
            if (i > maxRetry)
            {
                result.status = false;
                result.respuesta = new Availability();
                result.respuesta.descripcion = ConnectFailure2;
            }

            return result;
        }
        #endregion

        #region Cita Medica
        /// <summary>
        /// Books a medical appointment with a GET whose parameter text lists the clinic key,
        /// office, shift, date, patient, NSS and CURP. The folio is derived from idee, not from
        /// nss. status is true only when codigoError is "0".
        /// </summary>
        public static async Task<RespuestaAppointmentUMF> AppointmentUMFAsync(string  idee, string cvePresupuestal, string iConsRel, string iConsTurn, string dfFecha, string sPac, string nss, string curp)
        {
            var result = new RespuestaAppointmentUMF();
            int maxRetry = 1;//MAX RETRY - 1 to avoid multiple calling

            for (int i = 1; i <= maxRetry; i++)
            {
                try
                {
                    // The placeholders are filled in order; sPac goes in as given and the dfFecha
                    // format has no effect on a string.
                    string newnss = string.Format("{{ ClavePresupuestal: '{0}', iConsRel: '{1}', iConsTurn: '{2}', dfFecha: '{3}', sPac: '{4}', Nss: '{5}',Curp: '{6}', Folio: '{7}'}}",
                        cvePresupuestal,
                        iConsRel, iConsTurn,
                        string.Format("{0:dd/MM/yyyy}", dfFecha), 
                        sPac, nss,
                        curp,
                        setFolio(idee));
                    string content = await PerformGetRequestAsync(ServiciosRest.Servicios.Appointment, newnss);
                    result = JsonConvert.DeserializeObject<RespuestaAppointmentUMF>(content);
                    if (!string.IsNullOrWhiteSpace(result.codigoError) && result.codigoError == "0")
                    {
                        result.status = true;
                        break;
                    }

                    result.status = false;
                }
                catch (WebException e)
                {
                    if (e.Status == WebExceptionStatus.ConnectFailure)
                    {
                        result.respuesta = new Appointment();
                        result.respuesta.codigoError = "10051";
                        result.respuesta.descripcion = ConnectFailure2;
                    }
                }
                catch
                {

                }
            }

            return result;
        }
        #endregion
        #region Cita Medica
        /// <summary>
        /// Fetches clinic data by budget key; the key is the whole parameter. status is true only
        /// when codigoError is "0", and a connection failure gives a fresh result with code
        /// "10051".
        /// </summary>
        public static async Task<RespuestaUMFCvePresupuestal> UMFClavePresupuestal(string cvePresupuestal)
        {
            var result = new RespuestaUMFCvePresupuestal();
            int maxRetry = 1;//MAX RETRY - 1 to avoid multiple calling

            for (int i = 1; i <= maxRetry; i++)
            {
                try
                {
                    string newnss = cvePresupuestal;
                    string content = await PerformGetRequestAsync(ServiciosRest.Servicios.UMFCvePresupuestal, newnss);
                    result = JsonConvert.DeserializeObject<RespuestaUMFCvePresupuestal>(content);
                    if (!string.IsNullOrWhiteSpace(result.codigoError) && result.codigoError == "0")
                    {
                        result.status = true;
                        break;
                    }

                    result.status = false;
                }
                catch (WebException e)
                {
                    if (e.Status == WebExceptionStatus.ConnectFailure)
                    {
                        result = new RespuestaUMFCvePresupuestal();
                        result.codigoError = "10051";
                        result.descError = ConnectFailure2;
                    }
                }
                catch
                {

                }
            }

            return result;
        }
        #endregion

        #region Envio de Correo cita medica
        /// <summary>
        /// Sends the appointment e-mail through a GET whose parameter text carries the id, NSS,
        /// full name, address and four message lines. Success is codigo "0".
        /// </summary>
        public static async Task<EnvioCorreoCitaMedica> sendAppointmenEmail(string id, string NSS, string Nombre, string ApePat, string ApeMat, string Correo, string Mensaje1, string Mensaje2, string Mensaje3, string Mensaje4)
        {
            var result = new EnvioCorreoCitaMedica();
            int maxRetry = 1;//MAX RETRY - 1 to avoid multiple calling

            for (int i = 1; i <= maxRetry; i++)
            {
                try
                {
                    // The full name is built by joining first name and both surnames with single
                    // spaces, for example "Ana López Ruiz".
                    var page = string.Format("{{ Id: '{0}',Nss: '{1}',NombreCompleto: '{2}',Correo: '{3}',Msg1: '{4}',Msg2: '{5}',Msg3: '{6}',Msg4: '{7}'}}", id, NSS, Nombre + " " + ApePat + " " + ApeMat, Correo, Mensaje1, Mensaje2, Mensaje3, Mensaje4);
                    string content = await PerformGetRequestAsync(ServiciosRest.Servicios.SendAppointmentEmail, page);

                    result = JsonConvert.DeserializeObject<EnvioCorreoCitaMedica>(content);
                    if (!string.IsNullOrWhiteSpace(result.codigo) && result.codigo == "0")
                    {
                        result.status = true;

                        break;
                    }

                    result.status = false;
                }
                catch (WebException e)
                {
                    if (e.Status == WebExceptionStatus.ConnectFailure)
                    {
                        result = new EnvioCorreoCitaMedica();
                        result.codigo = "10051";
                        result.mensaje = ConnectFailure2;
                    }
                }
                catch
                {

                }
            }

            return result;
        }
        #endregion

        #region detalles de la cita
        /// <summary>
        /// Fetches appointment details for an NSS and type, with a folio derived from the NSS.
        /// status is true only when codigoError is "0".
        /// </summary>
        public static async Task<Citas> CitasAsync(string nss, string tipo)
        {
            var result = new Citas();
            int maxRetry = 1;//MAX RETRY - 1 to avoid multiple calling

            for (int i = 1; i <= maxRetry; i++)
            {
                try
                {
                    string newnss = string.Format("{{Nss:'{0}',Tipo:'{1}',Folio: '{2}'}}", nss, tipo, setFolio(nss));
                    string content = await PerformGetRequestAsync(ServiciosRest.Servicios.UpdtCitas, newnss);
                    result = JsonConvert.DeserializeObject<Citas>(content);
                    if (result.codigoError != null && result.codigoError == "0")
                    {
                        result.status = true;
                        break;
                    }
                    else
                    {
                        result.status = false;
                    }
                }
                catch (WebException e)
                {
                    if (e.Status == WebExceptionStatus.ConnectFailure)
                    {
                        result = new Citas();
                        result.codigoError = "10051";
                        result.mensajeError = ConnectFailure2;
                    }
                }
                catch
                {

                }
            }

            return result;
        }
        #endregion
        #region eliminar la cita en caso de ser necesario
        /// <summary>
        /// Cancels an appointment by id, clinic key, patient and reason. The folio comes from the
        /// nss argument. status is true only when codigoError is "0".
        /// </summary>
        public static async Task<Citas> CancelarCitas(string IdCita, string ClavePresupuestal, string sPac, string Motivo, string nss)
        {
            var result = new Citas();
            int maxRetry = 1;//MAX RETRY - 1 to avoid multiple calling

            for (int i = 1; i <= maxRetry; i++)
            {
                try
                {
                    string newnss = string.Format("{{ IdCita: '{0}', ClavePresupuestal: '{1}', sPac: '{2}', Motivo: '{3}', Folio: '{4}'}}", IdCita, ClavePresupuestal, sPac, Motivo, setFolio(nss));
                    string content = await PerformGetRequestAsync(ServiciosRest.Servicios.CancelarCita, newnss);
                    result = JsonConvert.DeserializeObject<Citas>(content);
                    if (!string.IsNullOrWhiteSpace(result.codigoError) && result.codigoError == "0")
                    {
                        result.status = true;
                        break;
                    }

                    result.status = false;
                }
                catch (WebException e)
                {
                    if (e.Status == WebExceptionStatus.ConnectFailure)
                    {
                        result = new Citas();
                        result.codigoError = "10051";
                        result.mensajeError = ConnectFailure2;
                    }
                }
                catch
                {

                }
            }

            return result;
        }
        #endregion

        #region Exist
        /// <summary>
        /// Reads the published app version data. Success requires respuesta.codigo to be "0", and
        /// the codigo is read straight from respuesta after parsing.
        /// </summary>
        public static async Task<RespuestaVersion> ObtenerVersion()
        {
            var result = new RespuestaVersion();
            int maxRetry = 1;//MAX RETRY - 1 to avoid multiple calling

            for (int i = 1; i <= maxRetry; i++)
            {
                try
                {
                    string content = await PerformGetRequestAsync(ServiciosRest.Servicios.ObtenVersion, "");
                    result = JsonConvert.DeserializeObject<RespuestaVersion>(content);
                    if (!string.IsNullOrWhiteSpace(result.respuesta.codigo) && result.respuesta.codigo == "0")
                    {
                        result.status = true;
                        break;
                    }

                    result.status = false;
                }
                catch (WebException e)
                {
                    if (e.Status == WebExceptionStatus.ConnectFailure)
                    {
                        result = new RespuestaVersion();
                        result.respuesta.codigo = "10051";
                        result.respuesta.descripcion = ConnectFailure2;
                    }
                }
                catch
                {

                }
            }

            return result;

        }
        #endregion
        #region Token
        /// <summary>
        /// Requests a token by posting DatosPeticion as JSON through PostRequestAsync. status is
        /// true when both identificador and token come back. On a connection failure the message is
        /// stored in the token field and "10051" in identificador.
        /// </summary>
        public static async Task<RespuestaToken> GenerarToken( PeticionToken DatosPeticion)
        {
            var result = new RespuestaToken();
            int maxRetry = 1;//MAX RETRY - 1 to avoid multiple calling

            for (int i = 1; i <= maxRetry; i++)
            {
                try
                {
                    var page = string.Format("identificador={0},tipoIdentificador={1},aplicacionOrigen={2},tipoAplicacion={3}", DatosPeticion.identificador, DatosPeticion.tipoIdentificador, DatosPeticion.aplicacionOrigen, DatosPeticion.tipoAplicacion);
                    // A 204 or an error returns status text, which fails to parse and leaves the
                    // empty result with status false.
                    string content = await PostRequestAsync(ServiciosRest.Servicios.GenerarToken, DatosPeticion);
                    result = JsonConvert.DeserializeObject<RespuestaToken>(content);
                    if (result.identificador != null && result.token != null)
                    {
                        result.status = true;
                        break;
                    }

                    result.status = false;
                }
                catch (WebException e)
                {
                    if (e.Status == WebExceptionStatus.ConnectFailure)
                    {
                        result = new RespuestaToken();
                        result.identificador = "10051";
                        result.token = ConnectFailure2;
                    }
                }
                catch
                {

                }
            }

            return result;

        }
        #endregion

        #region AppPerTe
        /// <summary>
        /// Checks whether a CURP is already registered. A 204 status text means not registered
        /// (status false). A body with curp and numTelefono means registered (status true). Any
        /// other parsed body gives status false. An empty string, as a 404 gives, sets status true.
        /// </summary>
        public static async Task<ValidaResgistro> ValidaResgistro(string curp)
        {
            var result = new ValidaResgistro();
            int maxRetry = 1;//MAX RETRY - 1 to avoid multiple calling

            for (int i = 1; i <= maxRetry; i++)
            {
                try
                {
                    // The CURP is the path segment followed by "?tipoOperacion=validar".
                    string parameters = string.Format("{0}?tipoOperacion=validar", curp);
                    string content = await PerformGetRequestAsync(ServiciosRest.Servicios.ValidaRegistro, parameters);

                    if (content.Contains("StatusCode: 204"))
                    {
                        result.status = false;
                        break;
                    }
                    else if (content != "")
                    {
                        result = JsonConvert.DeserializeObject<ValidaResgistro>(content);
                        if (result.curp != null && result.numTelefono != null)
                        {
                            result.status = true;
                            break;                            
                        }
                        else
                        {
                            result.status = false;
                            break;
                        }

                    }
                    else
                    {
                        result.status = true;
                    }

                }
                catch (WebException e)
                {
                    if (e.Status == WebExceptionStatus.ConnectFailure)
                    {
                        result = new ValidaResgistro();
                        result.codigoError = "10051";
                        result.mensajeError = ConnectFailure2;
                    }
                }
                catch
                {

                }
            }

            return result;

        }

        /// <summary>
        /// Validates a code sent to a phone number for a CURP. An empty or null reply sets code
        /// "204". Otherwise the reply is parsed as ValidaToken, and a connection failure sets code
        /// "10051".
        /// </summary>
        public static async Task<ValidaToken> ValidaToken(string codigo, string curp,string numtel)
        {
            var result = new ValidaToken();
            int maxRetry = 1;//MAX RETRY - 1 to avoid multiple calling

            for (int i = 1; i <= maxRetry; i++)
            {
                try
                {
                    
                    // "+" in the number is written as "%2B". A bare "+" in a query is decoded as a
                    // space, so "+5255..." would otherwise reach the service as " 5255...".
                    string parameters = string.Format("{0}?tipoOperacion=validar&curp={1}&aplicacionOrigen=AMID&tipoAplicacion=MOVIL&identificador={2}&tipoIdentificador=MOVIL", codigo, curp, numtel.Replace("+","%2B"));
                    string content = await GetRequestAsync(ServiciosRest.Servicios.ValidarToken, parameters);

                    // GetRequestAsync gives null on failure and "" for an empty body, and both map
                    // to code "204" here.
                    if (string.IsNullOrEmpty(content))
                    {
                        result.code = "204";
                        break;
                    }

                    result = JsonConvert.DeserializeObject<ValidaToken>(content);

                }
                catch (WebException e)
                {
                    if (e.Status == WebExceptionStatus.ConnectFailure)
                    {
                        result = new ValidaToken();
                        result.code = "10051";
                        result.description = ConnectFailure2;
                    }
                }
                catch
                {

                }
            }

            return result;

        }
        #endregion

        #region InfoAppStore
        /// <summary>
        /// Fetches the store's lookup JSON for the app and returns the version from its results
        /// array. It returns "" when there is no reply, the reply does not parse, or there are no
        /// results. On a connection failure it returns App.version.
        /// </summary>
        public static async Task<string> ObtenerVersionStore()
        {
            var result = new RootObject();
            string resultText = string.Empty;
            string version = "";
            int maxRetry = 1;//MAX RETRY - 1 to avoid multiple calling
            // The lookup address passes through AppConstants.Url before use.
            string page = AppConstants.Url("http://itunes.apple.com/lookup?bundleId=gob.mx.drarono.digital");
            for (int i = 1; i <= maxRetry; i++)
            {
                try
                {
                    string content = string.Empty;

                    using (var client = new HttpClient())
                    {
                        client.Timeout = TimeSpan.FromMilliseconds(90000);
                        client.DefaultRequestHeaders.ConnectionClose = false;

                        using (HttpResponseMessage response = await client.GetAsync(page).ConfigureAwait(false))
                        using (HttpContent cont = response.Content)
                        {
                            // Only "No Content" is handled among the reason phrases. A 404 is not
                            // a success, so resultText stays "" and the parse below throws into
                            // the general catch.
                            if (response.ReasonPhrase == "No Content")
                            {
                                if (response.IsSuccessStatusCode)
                                {
                                    resultText = response.ToString();
                                }
                            }
                            else if (response.IsSuccessStatusCode)
                            {
                                resultText = await cont.ReadAsStringAsync().ConfigureAwait(false);
                            }

                        }
                    }
                    content = resultText;
                    // Each result's version overwrites the last one, so with several results the
                    // final one wins, and with none version stays "".
                    foreach (var device in JObject.Parse(content)["results"])
                    {
                        version = (string)device["version"];
                    }
                    break;

                }
                catch (WebException e)
                {
                    if (e.Status == WebExceptionStatus.ConnectFailure)
                    {
                        //Lo setea versión resux inicial cuando no hay conexión a internet
                        version = App.version;
                    }
                }
                catch (Exception ex)
                {

                }
            }
            return version;
        }
        #endregion

        #region MODULOS DETALLE
        /// <summary>
        /// Fetches module availability for a clinic, date and shift. The service key depends on the
        /// access type. A 204 gives code "204" with a fixed message. An empty reply gives
        /// ConnectFailure2. A bare Availability body gives status true. A body that already has a
        /// respuesta object gives status false.
        /// </summary>
        public static async Task<RespuestaAvailabilityUMF> ObtenerDisponibilidadMP(string cvePresupuestal, string fecha, string consultorio, string turno, string cveServicio, AppEnumerators.Acceso acceso)
        {
            var result = new RespuestaAvailabilityUMF();
            int maxRetry = 1;//MAX RETRY - 1 to avoid multiple calling

            for (int i = 1; i <= maxRetry; i++)
            {
                try
                {
                    var parameters = "";
                    // Access drive sends cveServicio "80,87", and every other access value sends
                    // "207".
                    if (acceso == AppEnumerators.Acceso.drive)
                        parameters = string.Format("&cvePresupuestal={0}&fecha={1}&turno={2}&cveServicio={3}", cvePresupuestal, fecha, turno, "80,87");
                    else
                        parameters = string.Format("&cvePresupuestal={0}&fecha={1}&turno={2}&cveServicio={3}", cvePresupuestal, fecha, turno, "207");
                    string content = await PerformGetRequestAsync(ServiciosRest.Servicios.ObtenDisponibilidadMP, parameters);

                    if (content.Contains("StatusCode: 204"))
                    {
                        result.mensajeError = "No se han encontrado módulos disponibles.";
                        result.respuesta = new Availability();
                        result.respuesta.codigoError = "204";
                        result.respuesta.descripcion = "No se han encontrado módulos disponibles.";
                        break;
                    }

                    // An empty string comes from PerformGetRequestAsync for a 404, which is
                    // reported here as a connection problem.
                    if (content == "")
                    {
                        result.status = false;
                        result.mensajeError = ConnectFailure2;
                        break;
                    }

                    result = JsonConvert.DeserializeObject<RespuestaAvailabilityUMF>(content);

                    // With no respuesta wrapper, the whole body is read again as Availability and
                    // placed into respuesta.
                    if (result.respuesta == null)
                    {
                        result.respuesta = JsonConvert.DeserializeObject<Availability>(content);
                        result.status = true;
                        break;
                    }

                    result.status = false;
                }
                catch (WebException e)
                {
                    if (e.Status == WebExceptionStatus.ConnectFailure)
                    {
                        result = new RespuestaAvailabilityUMF();
                        result.mensajeError = ConnectFailure2;
                    }
                }
                catch
                {

                }
            }
            

            return result;

        }
        #endregion

        #region Foto vigencia
        /// <summary>
        /// Uploads a photo, passed as a string, for a CURP. It returns true only when the helper
        /// reports "StatusCode: 204". Any other status or any exception returns false.
        /// </summary>
        public static async Task<bool> RegistrarImagen(string curp, string imagen)
        {
            bool result = false;
            int maxRetry = 1;//MAX RETRY - 1 to avoid multiple calling

            for (int i = 1; i <= maxRetry; i++)
            {
                try
                {
                    var newFotoVigencia = new NuevaFotoCartilla();
                    newFotoVigencia.cveCurp = curp;
                    newFotoVigencia.imagen = imagen;

                    string parameters = string.Format("{0}?tipoOperacion=registrarImagen", curp);
                    // PostAsync returns the status text on success, "" on an error status and an
                    // exception message on failure, so only a 204 passes the check.
                    string content = await PostAsync(ServiciosRest.Servicios.Imagen, parameters, newFotoVigencia);

                    if (content.Contains("StatusCode: 204"))
                    {
                        result = true;
                        break;
                    }

                    result = false;

                }
                catch (WebException e)
                {
                    if (e.Status == WebExceptionStatus.ConnectFailure)
                    {
                        result = false;
                    }
                }
                catch
                {

                }
            }

            return result;
        }
        /// <summary>
        /// Reads the stored photo for a CURP through RequestAsync. A reply with cvecurp and imagen
        /// gives status true, and a parsed reply missing either gives false. An empty string gives
        /// status true. An exception message makes the parse throw, and the default FotoCarnet is
        /// returned.
        /// </summary>
        public static async Task<FotoCarnet> ObtenerImagen(string curp)
        {
            var result = new FotoCarnet();
            int maxRetry = 1;//MAX RETRY - 1 to avoid multiple calling

            for (int i = 1; i <= maxRetry; i++)
            {
                try
                {
                    string parameters = string.Format("{0}?tipoOperacion=consultarImagen", curp);
                    string content = await RequestAsync(ServiciosRest.Servicios.Imagen, parameters);

                    if (content.Contains("StatusCode: 204"))
                    {
                        result.status = false;
                        break;
                    }
                    else if (content != "")
                    {
                        result = JsonConvert.DeserializeObject<FotoCarnet>(content);
                        if (result.cvecurp != null && result.imagen != null)
                        {
                            result.status = true;
                            break;
                        }
                        else
                        {
                            result.status = false;
                            break;
                        }

                    }
                    else
                    {
                        result.status = true;
                    }
                }
                catch (WebException e)
                {
                    if (e.Status == WebExceptionStatus.ConnectFailure)
                    {
                        result = new FotoCarnet();
                        result.codigoError = "10051";
                        result.mensajeError = ConnectFailure2;
                    }
                }
                catch
                {

                }
            }

            return result;
        }

        #endregion

        #region INSTITUCIONAL
        /// <summary>
        /// Sends the CURP and e-mail as a form-style query on a POST with an empty body and parses
        /// the reply as PacienteChkt. Every exception returns the object created at the start or a
        /// fresh one.
        /// </summary>
        public static async Task<PacienteChkt> ChktLogin(string curp, string correo)
        {
            var result = new PacienteChkt();
            int maxRetry = 1;//MAX RETRY - 1 to avoid multiple calling
            
            for (int i = 1; i <= maxRetry; i++)
            {
                try
                {
                    string parameters = string.Format("curp={0}&email={1}", curp, correo);
                    
                    // parameters is a string, so C# binds this call to the overload that puts it
                    // in the address and sends an empty body, not to the one that serializes an
                    // object.
                    string content = await PerformPostRequestAsync(ServiciosRest.Servicios.ChktLogin, parameters);
                    
                    if (content != null)
                        result = JsonConvert.DeserializeObject<PacienteChkt>(content);

                }
                catch (WebException e)
                {
                    if (e.Status == WebExceptionStatus.ConnectFailure)
                    {
                        result = new PacienteChkt();
                    }
                }
                catch
                {
                   
                }
            }

            return result;
        }
        /// <summary>
        /// Posts the patient data as JSON and parses the reply as PacienteChkt. The outer try
        /// returns a fresh PacienteChkt if anything escapes the inner catches.
        /// </summary>
        public static async Task<PacienteChkt> ChktNavegacion(PacienteChkt datosPaciente)
        {
            try
            {
                var result = new PacienteChkt();
                int maxRetry = 1;//MAX RETRY - 1 to avoid multiple calling

                for (int i = 1; i <= maxRetry; i++)
                {
                    try
                    {
                        // A 204 or an error yields status text, whose parse throws and is
                        // swallowed, so result stays the empty PacienteChkt.
                        string content = await PostRequestAsync(ServiciosRest.Servicios.ChktNavegacion, datosPaciente);

                        if (content != null)
                            result = JsonConvert.DeserializeObject<PacienteChkt>(content);

                        break;
                    }
                    catch (WebException e)
                    {
                        if (e.Status == WebExceptionStatus.ConnectFailure)
                        {
                            result = new PacienteChkt();
                        }
                    }
                    catch
                    {

                    }
                }

                return result;
            }
            catch (Exception) { return new PacienteChkt(); }
        }
        #endregion

        #region VIOLENCIA FAMILIAR
        /// <summary>
        /// Reads the subscription state for an NSS. The caller reads the reply's suscrito and
        /// message fields.
        /// </summary>
        public static async Task<RECISuscrito> ValidaSuscripcion(string nss)
        {
            var result = new RECISuscrito();
            int maxRetry = 1;//MAX RETRY - 1 to avoid multiple calling

            for (int i = 1; i <= maxRetry; i++)
            {
                try
                {
                    // The path is "infoTrabajador/" plus the NSS; InfoTrabajador uses the same
                    // path on the report service.
                    string page = string.Format("infoTrabajador/{0}", nss);

                    string content = await GetRequestAsync(ServiciosRest.Servicios.RECISuscripcion, page);

                    // An empty body parses to null; the callers read the reply's fields.
                    result = JsonConvert.DeserializeObject<RECISuscrito>(content) ?? new RECISuscrito();

                }
                catch (WebException e)
                {
                    if (e.Status == WebExceptionStatus.ConnectFailure)
                    {
                        result = new RECISuscrito();
                        result.message = ConnectFailure2;
                    }
                }
                catch
                {

                }
            }

            return result;
        }

        /// <summary>
        /// Creates a subscription from datosRegistro. The reply is mapped into suscrito and
        /// message, and every exception gives ConnectFailure2.
        /// </summary>
        public static async Task<RECISuscrito> RegistroNuevo(RECINuevo datosRegistro)
        {
            var result = new RECISuscrito();
            try
            {
                string content = await PostRequestAsync(ServiciosRest.Servicios.RECISuscripcion, datosRegistro);

                // This POST helper returns the body on success and the status text on failure, so
                // text without "StatusCode:" is the reply parsed for suscrito/message. A 406 means
                // the NSS already has an active subscription.
                if (content.Contains("StatusCode:") == false)
                {
                    result = JsonConvert.DeserializeObject<RECISuscrito>(content);
                }
                else
                {
                    if (content.Contains("StatusCode: 406"))
                    {
                        result = new RECISuscrito();
                        result.message = "El NSS indicado ya cuenta con una suscripción activa";
                    }
                    else if (content.Contains("StatusCode: 2"))
                    {
                        // Any other 2xx status text counts as subscribed, for example "StatusCode:
                        // 204, ReasonPhrase: 'No Content'".
                        result = new RECISuscrito();
                        result.suscrito = true;
                    }
                    else
                    {
                        result = new RECISuscrito();
                        result.message = ConnectFailure2;
                    }
                }
            }
            catch (Exception e)
            {
                result = new RECISuscrito();
                result.message = ConnectFailure2;
            }

            return result;
        }

        /// <summary>
        /// Deletes the subscription for an NSS by sending a DELETE whose JSON body is {"nss":
        /// "..."}. The returned body is parsed as RECISuscrito. Only a WebException with
        /// ConnectFailure status is caught, so any other exception reaches the caller.
        /// </summary>
        public static async Task<RECISuscrito> BorrarRegistro(string nss)
        {
            var result = new RECISuscrito();
            try
            {
                var datos = new Datos();
                datos.nss = nss;
                // Datos is the nested type at the end of this class; its one public field becomes
                // the whole JSON body.
                var content = await PerformDeleteRequestAsync(ServiciosRest.Servicios.RECISuscripcion, datos);

                result = JsonConvert.DeserializeObject<RECISuscrito>(content);

            }
            catch (WebException e)
            {
                if (e.Status == WebExceptionStatus.ConnectFailure)
                {
                    result = new RECISuscrito();
                    result.message = ConnectFailure2;
                }
            }

            return result;
        }

        /// <summary>
        /// Reads the report data for an NSS from "infoTrabajador/" plus the NSS. A connection
        /// failure sets message to ConnectFailure2, and other exceptions leave the empty
        /// RECIReporte.
        /// </summary>
        public static async Task<RECIReporte> InfoTrabajador(string nss)
        {
            var result = new RECIReporte();
            int maxRetry = 1;//MAX RETRY - 1 to avoid multiple calling

            for (int i = 1; i <= maxRetry; i++)
            {
                try
                {
                    string page = string.Format("infoTrabajador/{0}", nss);

                    string content = await GetRequestAsync(ServiciosRest.Servicios.RECIReporte, page);

                    result = JsonConvert.DeserializeObject<RECIReporte>(content);

                }
                catch (WebException e)
                {
                    if (e.Status == WebExceptionStatus.ConnectFailure)
                    {
                        result = new RECIReporte();
                        result.message = ConnectFailure2;
                    }
                }
                catch
                {

                }
            }

            return result;
        }
        /// <summary>
        /// Downloads the report file as text from "pdf/" plus the NSS and returns it after removing
        /// three fixed substrings. Any failure returns "".
        /// </summary>
        public static async Task<string> DescargarPDFRPCI(string nss)
        {
            var result = string.Empty;
            int maxRetry = 1;//MAX RETRY - 1 to avoid multiple calling

            for (int i = 1; i <= maxRetry; i++)
            {
                try
                {
                    string page = string.Format("pdf/{0}", nss);

                    string content = await GetRequestAsync(ServiciosRest.Servicios.RECIReporte, page);

                    // The three substrings are removed in order, wherever each occurs in the text.
                    content = content.Replace("%PDF-1.5", "");
                    content = content.Replace("%����", "");
                    content = content.Replace("3 0 obj", "");

                    result = content;

                }
                catch (WebException e)
                {
                    // With the loop bound at 1, continue ends the loop, and result stays "".
                    continue;
                }
                catch
                {

                }
            }

            return result;
        }

        /// <summary>
        /// Asks the service to e-mail the report for an NSS. Only a reply containing "StatusCode:
        /// 500" or an exception sets message to ConnectFailure2. Every other reply, including
        /// another error status, counts as sent.
        /// </summary>
        public static async Task<RECIReporte> EnviarCorreoRPCI(string nss)
        {
            var result = new RECIReporte();
            try
            {
                string page = string.Format("correo/{0}", nss);

                string content = await PerformGetRequestAsync(ServiciosRest.Servicios.RECIReporte, page);

                if (content.Contains("StatusCode: 500") == false)
                {
                    result = new RECIReporte();
                }
                else
                {
                    result = new RECIReporte();
                    result.message = ConnectFailure2;

                }
            }
            catch (Exception e)
            {
                result = new RECIReporte();
                result.message = ConnectFailure2;
            }

            return result;
        }

        /// <summary>
        /// Reads location data for a CURP, passed as the whole parameter. A connection failure
        /// gives an empty DatosLocalizacion, and other exceptions leave the one created at the
        /// start.
        /// </summary>
        public static async Task<DatosLocalizacion> ObtenerDatosLocalizacion(string CURP)
        {
            var result = new DatosLocalizacion();
            int maxRetry = 1;//MAX RETRY - 1 to avoid multiple calling

            for (int i = 1; i <= maxRetry; i++)
            {
                try
                {
                    var page = CURP;

                    string content = await PerformGetRequestAsync(ServiciosRest.Servicios.ObtenerDatosLocalizacion, page);

                    result = JsonConvert.DeserializeObject<DatosLocalizacion>(content);

                }
                catch (WebException e)
                {
                    if (e.Status == WebExceptionStatus.ConnectFailure)
                    {
                        result = new DatosLocalizacion();
                    }
                }
                catch
                {

                }
            }

            return result;
        }


        /// <summary>
        /// Fetches the survey questions. Only a WebException with ConnectFailure status is caught.
        /// Other exceptions, such as the ArgumentNullException from parsing a null reply, reach the
        /// caller.
        /// </summary>
        public static async Task<List<Encuesta>> ObtenerEncuestaViolencia()
        {
            var result = new List<Encuesta>();
            try
            {                
                string content = await GetRequestAsync(ServiciosRest.Servicios.ObtenerEncuestaViolencia, "");
              
                result = JsonConvert.DeserializeObject<List<Encuesta>>(content);

            }
            catch (WebException e)
            {
                if (e.Status == WebExceptionStatus.ConnectFailure)
                {
                    result = new List<Encuesta>();
                }
            }

            return result;
        }

        /// <summary>
        /// Returns true only when the reply body is exactly "true"; a null, any other text or an
        /// exception gives false.
        /// </summary>
        public static async Task<bool> ObtenerExisteEncuesta(string curp)
        {
            try
            {                
                string content = await GetRequestAsync(ServiciosRest.Servicios.ExisteEncuesta, curp);

                if (content != null)
				{
                    if (content == "true")
                    {
                        return true;
                    }
				}
				
                return false;
            }
            catch (Exception Ex)
            {
                var message = Ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Reads the last questionnaire for a CURP. Any exception, including a null reply from
        /// GetRequestAsync, returns an empty InfoViolencia.
        /// </summary>
        public static async Task<InfoViolencia> ObtenerUltimoCuestionarioVF(string CURP)
        {
            try
            {         
                var result = new InfoViolencia();
                string content = await GetRequestAsync(ServiciosRest.Servicios.ObtenerUltimoCuestionarioVF, CURP);

                result = JsonConvert.DeserializeObject<InfoViolencia>(content);
                return result;

            }
            catch (Exception e)
            {
                var message = e.Message;
                return new InfoViolencia();
            }
        }

        /// <summary>
        /// Reads the person record for a CURP. Every failure returns an empty PersonaVF.
        /// </summary>
        public static async Task<PersonaVF> ObtenerPersonaVF(string CURP)
        {
            try
            {
                var result = new PersonaVF();
                string content = await GetRequestAsync(ServiciosRest.Servicios.ObtenerPersonaVF, CURP);

                result = JsonConvert.DeserializeObject<PersonaVF>(content);
                return result;

            }
            catch (Exception e)
            {
                var message = e.Message;
                return new PersonaVF();
            }
        }

        /// <summary>
        /// Creates the person record by posting it as JSON. A 204 or an error gives status text,
        /// whose parse throws, so the caller gets an empty PersonaVF.
        /// </summary>
        public static async Task<PersonaVF> AgregarPersonaVF(PersonaVF personaVF)
        {
            try
            {
                var result = new PersonaVF();
                string content = await PostRequestAsync(ServiciosRest.Servicios.AgregarPersonaVF, personaVF);

                result = JsonConvert.DeserializeObject<PersonaVF>(content);
                return result;

            }
            catch (Exception e)
            {
                var message = e.Message;
                return new PersonaVF();
            }
        }

        /// <summary>
        /// Updates the person record with PATCH. An error body that is valid JSON is parsed into a
        /// PersonaVF; anything else returns an empty one.
        /// </summary>
        public static async Task<PersonaVF> ActualizarPersonaVF(PersonaVF personaVF)
        {
            try
            {
                var result = new PersonaVF();
                string content = await PerformPatchRequestAsync(ServiciosRest.Servicios.ActualizarPersonaVF, personaVF);

                result = JsonConvert.DeserializeObject<PersonaVF>(content);
                return result;

            }
            catch (Exception e)
            {
                var message = e.Message;
                return new PersonaVF();
            }
        }

        /// <summary>
        /// Starts a questionnaire for a CURP and returns its InfoViolencia; every failure returns
        /// an empty object.
        /// </summary>
        public static async Task<InfoViolencia> IniciarEncuestaVF(string CURP)
        {
            try
            {
                var result = new InfoViolencia();
                string content = await GetRequestAsync(ServiciosRest.Servicios.IniciarEncuestaVF, CURP);

                result = JsonConvert.DeserializeObject<InfoViolencia>(content);
                return result;

            }
            catch (Exception e)
            {
                var message = e.Message;
                return new InfoViolencia();
            }
        }

        /// <summary>
        /// Only a success returns; an error status or a failed request throws, so the caller does
        /// not go on as if the answers were saved.
        /// </summary>
        public static async Task EnviarEncuestaVF(RespuestasCuestionario respuestasCuestionario)
        {
            try
            {
                // The answers object is not a string, so this binds to the entity overload, whose
                // success text starts with "StatusCode: 2".
                string content = await PerformPostRequestAsync(ServiciosRest.Servicios.EnviarEncuestaVF, respuestasCuestionario);

                // A success comes back as the status text, a failure as the service's body.
                if (content.StartsWith("StatusCode: 2"))
                    return;

                // Any failure body is parsed and discarded, and a non-JSON body throws into the
                // catch. Either way control reaches the throw after the try.
                var result = JsonConvert.DeserializeObject(content);

            }
            catch (Exception e)
            {
                var message = e.Message;
            }

            // Reached after every non-success reply and after every caught exception, so callers
            // always see an HttpRequestException when the answers were not stored.
            throw new HttpRequestException("Las respuestas no se registraron.");
        }

        /// <summary>
        /// Fetches the result of a finished questionnaire by id. It returns the parsed
        /// InfoViolencia, or null when the request fails or the service reports an internal error.
        /// </summary>
        public static async Task<InfoViolencia> FinalizarEncuestaVF(int? idRegistroCuestionario)
        {
            try
            {
                // The id becomes a leading-slash segment: 57 gives "/57", and a null id gives "/".
                var parameters = string.Format("/{0}", idRegistroCuestionario);
                var respuesta = new InfoViolencia();
                string content = "";
                int intentos = 0;
                // Repeats the request with no delay while the result is not yet available. A null
                // body or the internal-error text ends it with null.
                while (intentos <= 0)
                {
                    content = await GetRequestAsync(ServiciosRest.Servicios.FinalizarEncuestaVF, parameters);

                    if (content == null || content.Contains("Ocurrío un error interno al procesar los datos"))
                    {
                        return null;
                    }

                    // A reply saying the result is not ready leaves intentos at 0, so the loop
                    // sends the request again at once.
                    if (content!= null && !content.Contains("Ocurrío un error interno al procesar los datos") && !content.Contains("No se puede obtener el resultado de la encuesta idRegistroCuestionario"))
                    {
                        respuesta = JsonConvert.DeserializeObject<InfoViolencia>(content);
                        intentos = 1;
                    }


                     
                }
                // Only a parsed reply sets intentos to 1 and ends the loop, so respuesta here is
                // always the parsed result.
                return respuesta;
            }
            catch (Exception e)
            {
                var message = e.Message;
                var response = new InfoViolencia();
                return null;
            }
        }

        /// <summary>
        /// As EnviarEncuestaVF: only a success returns.
        /// </summary>
        public static async Task EnviarRespuestasVF(CuestionarioGradoViolencia respuestasCuestionario)
        {
            try
            {

                // Same rule as EnviarEncuestaVF: only a status text starting with "StatusCode: 2"
                // returns, and every other path ends in the throw.
                string content = await PerformPostRequestAsync(ServiciosRest.Servicios.EnviarRespuestasVF, respuestasCuestionario);

                if (content.StartsWith("StatusCode: 2"))
                    return;

                var result = JsonConvert.DeserializeObject(content);               
               

            }
            catch (Exception e)
            {
                var message = e.Message;
            }

            throw new HttpRequestException("Las respuestas no se registraron.");
        }

        /// <summary>
        /// Like FinalizarEncuestaVF but for the violence-level result, and it returns an empty
        /// ResultadoViolencia instead of null when the request fails or the service reports an
        /// internal error.
        /// </summary>
        public static async Task<ResultadoViolencia> FinalizarGradoViolenciaVF(int? idRegistroCuestionario)
        {
            try
            {
                var parameters = string.Format("/{0}", idRegistroCuestionario);
                var respuesta = new ResultadoViolencia();
                string content = "";
                int intentos = 0;
                // Loops with no delay while the service reports that the result is not yet
                // available; a parsed reply sets intentos to 1.
                while (intentos <= 0)
                {
                    content = await GetRequestAsync(ServiciosRest.Servicios.FinalizarGradoViolenciaVF, parameters);

                    if (content == null || content.Contains("Ocurrió un error interno al procesar los datos"))
                    {
                        return new ResultadoViolencia();
                    }

                    // A null content or the internal-error text ends the loop with an empty result.
                    if (!content.Contains("Ocurrió un error interno al procesar los datos") && !content.Contains("No se puede obtener el resultado de la encuesta idRegistroCuestionario"))
                    {
                        respuesta = JsonConvert.DeserializeObject<ResultadoViolencia>(content);
                        intentos = 1;
                    }

                }
                return respuesta;

            }
            catch (Exception e)
            {
                var message = e.Message;
                return new ResultadoViolencia();
            }
        }

        /// <summary>
        /// async void, so callers cannot await it or see its errors. It is a fire-and-forget log of
        /// an event for a CURP, and every exception is caught inside.
        /// </summary>
        public static async void RegistrarEventoVF(string curp, String evento)
        {
            try
            {
                // The CURP is the path segment and the event a query value, for example
                // "ABCD?evento=inicio".
                var parameters = string.Format("{0}?evento={1}",curp,evento);
                // parameters is a string, so the overload with the empty body is chosen, and the
                // event travels only in the address.
                string content = await PerformPostRequestAsync(ServiciosRest.Servicios.RegistrarEventoVF, parameters);

                var result = JsonConvert.DeserializeObject(content);

            }
            catch (Exception e)
            {
                var message = e.Message;
            }
        }

        /// <summary>
        /// Reads the notification for an NSS. Every failure returns an empty NotificacionRPCI.
        /// </summary>
        public static async Task<NotificacionRPCI> ObtenerNotificacionRPCI(string nss)
        {
            try
            {
                var result = new NotificacionRPCI();
                string content = await GetRequestAsync(ServiciosRest.Servicios.ObtenerNotificacionRPCI, nss);

                result = JsonConvert.DeserializeObject<NotificacionRPCI>(content);
                return result;

            }
            catch (Exception e)
            {
                var message = e.Message;
                return new NotificacionRPCI();
            }
        }



        #endregion

        #region VPH
        /// <summary>
        /// Checks an NSS with the VPH service. On any exception it returns resultado 1 with
        /// ConnectFailure2 in resultadoStr.
        /// </summary>
        public static async Task<ValidacionVPH> ValidaNSSVPH(string nss)
        {
            try
            {
                var result = new ValidacionVPH();
                string content = await GetRequestAsync(ServiciosRest.Servicios.ValidarNSSVPH, nss);

                result = JsonConvert.DeserializeObject<ValidacionVPH>(content);
                return result;

            }
            catch (Exception e)
            {
                var message = e.Message;

				return new ValidacionVPH() { resultado = 1, resultadoStr = ConnectFailure2 };
            }
        }
        /// <summary>
        /// Lists the VPH results for an NSS, sent as "refNss=" plus the value. Every failure
        /// returns an empty list.
        /// </summary>
        public static async Task<List<VPHResultados>> ObtenerResultadosVPH(string nss)
        {
            try
            {
                var result = new List<VPHResultados>();
                string parameters = string.Format("refNss={0}", nss);
                string content = await GetRequestAsync(ServiciosRest.Servicios.ObtenerResultadosVPH, parameters);
                result = JsonConvert.DeserializeObject<List<VPHResultados>>(content);
                return result;

            }
            catch (Exception e)
            {
                var message = e.Message;
                return new List<VPHResultados>();
            }
        }
        /// <summary>
        /// Reads the detail of one VPH result by its folio, passed as the whole parameter. Every
        /// failure returns an empty VPHDetalleResultado.
        /// </summary>
        public static async Task<VPHDetalleResultado> ObtenerDetalleResultado(string folio)
        {
            try
            {
                var result = new VPHDetalleResultado();

                string content = await GetRequestAsync(ServiciosRest.Servicios.ObtenerDetalleResultadoVPH, folio);
                result = JsonConvert.DeserializeObject<VPHDetalleResultado>(content);
                return result;

            }
            catch (Exception e)
            {
                var message = e.Message;
                return new VPHDetalleResultado();
            }
        }
        #endregion
        #endregion
        #region Modelos

        /// <summary>
        /// Request body for BorrarRegistro. Newtonsoft serializes its public field, so the DELETE
        /// body is {"nss": "..."}.
        /// </summary>
        public class Datos
        {
            public string nss;
        }
        #endregion
    }
}
