/*
 * Queries three remote JSON services through one shared HttpClient: an NSS lookup by curp and
 * correo, a GrupoFamiliar lookup by nss, and a Renapo lookup by curp. GetNSS recognises several
 * reply shapes and reshapes each into one ServicioNSS, marking failures with estatus FAIL and
 * success with an empty estatus. GetGrupoFamiliar first builds a token from the nss, the local
 * time and random digits, Base64-encodes it twice, and places it in the URL path. None of the
 * lookups throws: GetNSS and GetRenapo return a filled-in failure object, while GetGrupoFamiliar
 * returns null.
 */
using PelbeRen.Classes;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using PelbeRen.Model.Discapacitados;
using Newtonsoft.Json;

namespace PelbeRen.DataServices
{
    public class ServicioNSSDataService : IDisposable
    {
        private HttpClient clienteHttp;

        public ServicioNSSDataService()
        {
            var baseUrl = AppConstants.Url("https://api.example/");

            HttpClientHandler clientHandler = new HttpClientHandler();

            clienteHttp = new HttpClient(clientHandler);
            clienteHttp.Timeout = TimeSpan.FromMilliseconds(90000);
            clienteHttp.DefaultRequestHeaders.ConnectionClose = false;
            clienteHttp.BaseAddress = new System.Uri(baseUrl);
            clienteHttp.DefaultRequestHeaders.Accept.Clear();
            clienteHttp.DefaultRequestHeaders.Accept.Add(
                new MediaTypeWithQualityHeaderValue("application/json"));
        }

        public async Task<ServicioNSS> GetNSS(string curp, string correo)
        {
            ServicioNSS respuesta = null;

            try
            {
                // GetAsync, unlike GetStringAsync, does not throw on an error status, so error
                // bodies reach the checks below. A null curp or correo throws on Trim and gives
                // the catch result.
                var str = await (await clienteHttp.GetAsync($"apimobile-listablanca/v3/derechohabientes/" + curp.Trim() + "?tipoOperacion=consultarNssPorCurp&correo=" + correo.Trim()).ConfigureAwait(false)).Content.ReadAsStringAsync().ConfigureAwait(false);

                // Branch order matters: a body containing both FAIL and persona takes this path,
                // even if it also holds code 500 or the no-NSS text.
                if (str.Contains("FAIL") && str.Contains("persona"))
                {
                    var error = JsonConvert.DeserializeObject<ServicioNSSFail>(str);

                    // The failure reply is copied into a ServicioNSS that keeps the person's other
                    // data and blanks nss.
                    respuesta = new ServicioNSS
                    {
                        respuesta = new Respuesta
                        {
                            codigo = error.respuesta.codigo,
                            descripcion = error.respuesta.descripcion,
                            estatus = error.respuesta.estatus,
                            persona = new Persona
                            {
                                fechaNacimiento = error.respuesta.persona.fechaNacimiento,
                                nombre = error.respuesta.persona.nombre,
                                nss = string.Empty,
                                primerApellido = error.respuesta.persona.primerApellido,
                                segundoApellido = error.respuesta.persona.segundoApellido,
                                sexo = error.respuesta.persona.sexo
                            }
                        }
                    };
                }
                else if (str.Contains("code\":500"))
                {
                    // The same body is read twice, once as Respuesta and once as Persona, and only
                    // the Persona copy's code and description are used. A code that
                    // Convert.ToInt32 cannot parse throws into the catch.
                    var error = JsonConvert.DeserializeObject<Respuesta>(str);

                    error.persona = JsonConvert.DeserializeObject<Persona>(str);

                    respuesta = new ServicioNSS
                    {
                        respuesta = new Respuesta
                        {
                            codigo = Convert.ToInt32(error.persona.code),
                            descripcion = error.persona.description,
                            estatus = "FAIL",
                            persona = null
                        }
                    };
                }
                else if (str.Contains("La persona no cuenta con NSS"))
                {
                    // The reply here is the bare inner object, so it is wrapped as the value of
                    // respuesta to fit ServicioNSS.
                    str = "{\"respuesta\":" + str + "}";

                    respuesta = JsonConvert.DeserializeObject<ServicioNSS>(str);
                    respuesta.respuesta.estatus = "FAIL";
                    respuesta.respuesta.descripcion = "La persona no cuenta con NSS";
                }
                else
                {
                    str = "{\"respuesta\":" + str + "}";

                    respuesta = JsonConvert.DeserializeObject<ServicioNSS>(str);
                    // An empty estatus marks success, in contrast to the FAIL set on each failure
                    // path.
                    respuesta.respuesta.estatus = "";
                }
            }
            catch (Exception)
            {
                // Any exception, including a timeout after 90 seconds, ends here with FAIL and a
                // fixed message; codigo and persona stay unset.
                respuesta = new ServicioNSS
                {
                    respuesta = new Respuesta
                    {
                        estatus = "FAIL",
                        descripcion = $"El servicio de consulta de NSS no está disponible"
                    }
                };
            }

            return respuesta;
        }

        public async Task<GrupoFamiliar> GetGrupoFamiliar(string nss)
        {
            // Stays null on any failure because the catch is empty, so callers must check for
            // null.
            GrupoFamiliar grupoFamiliar = null;

            try
            {
                var respuesta = string.Empty;

                var tokenDerechos = GenerarTokenGrupoFamiliar(nss);

                respuesta = await clienteHttp.GetStringAsync("OSB_CMD_Rest3/service/esvigente/" + tokenDerechos);

                grupoFamiliar = JsonConvert.DeserializeObject<GrupoFamiliar>(respuesta);
            }
            catch (Exception)
            {
            }

            return grupoFamiliar;

        }

        /// <summary>
        /// Interleaves the hour, rnSesion, day, rnFactor and month after the nss and the fixed
        /// text. For nss 123 at 09h on day 5 of month 3, with rnSesion 42 and rnFactor 17, that
        /// gives 123V5.0.10942051703. This string is Base64-encoded, followed by the three-digit
        /// folio, wrapped as {Nss:'123', Folio:'…'}, and encoded again.
        /// </summary>
        private string GenerarTokenGrupoFamiliar(string nss)
        {
            string dgServicios = "V5.0.1";

            var rnFolio = GetNumeroAleatorioTresDigitos(999);
            var rnSesion = GetNumeroAleatorioDosDigitos(99);
            var rnFactor = string.Empty;

            do
            {
                // Redraws until rnFactor differs from rnSesion, so the two two-digit fields are
                // never equal.
                rnFactor = GetNumeroAleatorioDosDigitos(99);
            }
            while (rnFactor == rnSesion);

            // Local time, not UTC, so the token depends on the device clock and time zone.
            DateTime dt = DateTime.Now;

            var hhmmddmmText = $"{nss}{dgServicios}{dt.Hour.ToString("00")}{rnSesion}{dt.Day.ToString("00")}{rnFactor}{dt.Month.ToString("00")}";

            var hhmmddmmOperacionBase64 = GenerarBase64(hhmmddmmText);

            var text = "{Nss:'" + nss + "', Folio: '" + $"{hhmmddmmOperacionBase64}{rnFolio}" + "'}";

            return GenerarBase64(text);
        }

        private string GenerarBase64(string input)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(input));
        }

        private string GetNumeroAleatorioTresDigitos(int valorMaximo = 999)
        {
            // GetInt32 excludes its bound, so 999 + 1 gives 0 through 999; D3 pads the result, for
            // example 42 becomes 042.
            var numero = RandomNumberGenerator.GetInt32(valorMaximo + 1);

            return numero.ToString("D3");
        }

        private string GetNumeroAleatorioDosDigitos(int valorMaximo = 99)
        {
            // Gives 0 through 99, padded to two digits, for example 7 becomes 07.
            var numero = RandomNumberGenerator.GetInt32(valorMaximo + 1);

            return numero.ToString("D2");
        }


        public void Dispose()
        {
            if (clienteHttp != null)
                clienteHttp.Dispose();

            GC.SuppressFinalize(this);
        }

        public async Task<Renapo> GetRenapo(string curp)
        {
            Renapo renapo = null;

            try
            {
                var respuesta = string.Empty;

                // A non-success status throws and gives the catch result below.
                respuesta = await clienteHttp.GetStringAsync("api-renapo/v1/curps/" + curp + "?tipoOperacion=consultaDatosCurp");

                renapo = JsonConvert.DeserializeObject<Renapo>(respuesta);
            }
            catch (Exception)
            {
                renapo = new Renapo();
                renapo.descripcion = "";
                // Failure here is marked with lowercase fail, not the FAIL used by GetNSS, so code
                // comparing estatus must match this case.
                renapo.estatus = "fail";
            }

            return renapo;
        }
    }
}
