/*
 * Every public call builds a URL from the endpoint constants, optionally with an entity to send,
 * and goes through SendAsync. SendAsync makes one HttpClient per request, sends the entity as JSON
 * and parses a successful, non-blank body into a JToken. The caller binds that token to its Chkt*
 * type with ToObject. The questionnaire calls also read each record's id from the raw token and
 * pass it to setId. The GetMensajeV2* wrappers only fix the order of the name/value pairs that
 * GetMensajeV2 turns into a query string. Nothing is kept between calls, so they can run in any
 * order.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using PelbeRen.Entities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PelbeRen.Classes
{
    /// <summary>
    /// Client of the CHKT back end (patients, questionnaires, cross calculations, messages and
    /// reminders). Every reply is the JSON envelope of the matching Chkt* entity. A failed call
    /// (no connection, timeout, error status) gives null, except where the callers read the
    /// envelope directly: GetPaciente and PostPaciente then answer error = true, and GetPPD, GetCita and the
    /// reminder calls an envelope whose data is null.
    /// </summary>
    public static class ChktServices
    {
        /// <summary>
        /// All endpoints share this one host; the constants below are base paths that the methods
        /// extend with ids and query strings.
        /// </summary>
        private const string Host = "https://chktback.drarono.gob.mx/";
        private const string Pacientes = Host + "api-pacientes/mschkt-pacientes/v1/pacientes";
        private const string Cuestionarios = Host + "api-cuestionarios/mschkt-cuestionarios/v1/";
        private const string Calculos = Host + "api-calculos/mschkt-calculos/v1/pacientes/";
        /// <summary>
        /// Has no version segment, so each message call appends its own "v1/" or "v2/".
        /// </summary>
        private const string Mensajes = Host + "api-mensajes/mschkt-mensajes/";

        #region Pacientes

        public static async Task<ChktPaciente> GetPaciente(string curp, string email)
        {
            JToken json = await GetAsync(Pacientes + "?curp=" + Uri.EscapeDataString(curp ?? "") + "&email=" + Uri.EscapeDataString(email ?? ""));
            // The fallback only covers a failed call. A 2xx body of another shape still binds,
            // with error left false unless the body sets it.
            return json?.ToObject<ChktPaciente>() ?? new ChktPaciente { error = true };
        }

        public static async Task<ChktPaciente> PostPaciente(Paciente paciente)
        {
            JToken json = await SendAsync(HttpMethod.Post, Pacientes, paciente);
            return json?.ToObject<ChktPaciente>() ?? new ChktPaciente { error = true };
        }

        public static async Task<ChktCitaData> GetCita(string pacienteId, string parameters)
        {
            // The caller supplies parameters whole, including the leading "?". It is appended
            // without escaping, as are the ids in the other paths.
            JToken json = await GetAsync(Pacientes + "/" + pacienteId + "/citas" + parameters);
            return json?.ToObject<ChktCitaData>() ?? new ChktCitaData();
        }

        public static async Task<ChktRecordatorioData> PostRecordatorio(string pacienteId, ChktRecordatorio recordatorio)
        {
            JToken json = await SendAsync(HttpMethod.Post, Pacientes + "/" + pacienteId + "/recordatorios", recordatorio);
            return json?.ToObject<ChktRecordatorioData>() ?? new ChktRecordatorioData();
        }

        public static async Task<ChktRecordatorioData> PutRecordatorio(string pacienteId, string recordatorioId, ChktRecordatorio recordatorio)
        {
            JToken json = await SendAsync(HttpMethod.Put, Pacientes + "/" + pacienteId + "/recordatorios/" + recordatorioId, recordatorio);
            return json?.ToObject<ChktRecordatorioData>() ?? new ChktRecordatorioData();
        }

        /// <summary>
        /// Sends the lab appointment date (parameters "?solicitar=0&amp;fecha_atencion=yyyyMMdd").
        /// </summary>
        public static async Task<ChktCsiData> SendDate(string pacienteId, string parameters)
        {
            // Posts an empty JSON object ("{}") because the data travels in parameters. Unlike the
            // calls above, a failure gives null here, not an empty envelope.
            return (await SendAsync(HttpMethod.Post, Pacientes + "/" + pacienteId + "/csi" + parameters, new { }))?.ToObject<ChktCsiData>();
        }

        #endregion

        #region Cuestionarios

        public static async Task<ChktCuestionario> GetCuestionario(string id)
        {
            return (await GetAsync(Cuestionarios + "cuestionarios/" + id))?.ToObject<ChktCuestionario>();
        }

        /// <summary>
        /// The patient's completions of one questionnaire, newest first.
        /// </summary>
        public static async Task<ChktPacienteCuestionarioL> GetPacienteCuestionario(string pacienteId, string cuestionarioId)
        {
            JToken json = await GetAsync(Cuestionarios + "pacientes/" + pacienteId + "/cuestionarios/" + cuestionarioId);
            // ToObject fills the records, then the loop copies ids from the raw JSON by index, so
            // data[i] gets json["data"][i]["id"].
            ChktPacienteCuestionarioL lista = json?.ToObject<ChktPacienteCuestionarioL>();
            // Checking lista.data in the loop condition means a failed call or a null data array
            // runs zero passes.
            for (int i = 0; lista?.data != null && i < lista.data.Length; i++)
            {
                // A null record is skipped by the null-conditional call.
                lista.data[i]?.setId((string)json["data"][i]["id"]);
            }
            return lista;
        }

        public static async Task<ChktPacienteCuestionario> PostPacienteCuestionario(PacienteCuestionario cuestionario)
        {
            JToken json = await SendAsync(HttpMethod.Post, Cuestionarios + "pacientes-cuestionarios", cuestionario);
            ChktPacienteCuestionario respuesta = json?.ToObject<ChktPacienteCuestionario>();
            // Same id copy as in GetPacienteCuestionario, for the single record in data.
            respuesta?.data?.setId((string)json["data"]["id"]);
            return respuesta;
        }

        public static async Task PostResultados(Resultados resultados, string pacienteCuestionarioId)
        {
            // The reply is discarded, so the caller cannot tell whether the results were stored.
            await SendAsync(HttpMethod.Post, Cuestionarios + "pacientes-cuestionarios/" + pacienteCuestionarioId + "/resultados", resultados);
        }

        #endregion

        #region Calculos

        /// <summary>
        /// Sends questionnaire answers (parameters "?name=value&amp;...") to the patient's cross
        /// record; with calcular=1 the risks are computed again. Answers the updated record.
        /// </summary>
        public static async Task<BaseCruce> GetCruceResponses(string pacienteId, string cruceId, string parameters)
        {
            // parameters is appended as given, e.g. "?calcular=1&name=value".
            return (await GetAsync(Calculos + pacienteId + "/cruces/" + cruceId + parameters))?.ToObject<BaseCruce>();
        }

        public static async Task<ChktPPDData> GetPPD(string pacienteId)
        {
            JToken json = await GetAsync(Calculos + pacienteId + "/ppd");
            return json?.ToObject<ChktPPDData>() ?? new ChktPPDData();
        }

        #endregion

        #region Mensajes

        public static async Task<ChktMensaje> GetMensaje(string codigo)
        {
            return (await GetAsync(Mensajes + "v1/mensajes/" + codigo))?.ToObject<ChktMensaje>();
        }

        public static Task<ChktMensaje> GetMensajeV2Diagnosticos(string tipo, string vigencia, string sexo, string diabetes, string hipertension,
            string cancerMama, string cancerProstata, string cancerCR)
        {
            // The pairs are sent in the order listed here. In this wrapper vigencia comes before
            // sexo; the other wrappers put sexo first.
            return GetMensajeV2(tipo, "vigencia", vigencia, "sexo", sexo, "diabetes", diabetes, "hipertension", hipertension,
                "cancer_mama", cancerMama, "cancer_prostata", cancerProstata, "cancer_cr", cancerCR);
        }

        public static Task<ChktMensaje> GetMensajeV2Cuestionarios(string tipo, string sexo, string vigencia, string diabetes, string hipertension,
            string cancerMama, string cancerProstata, string cancerCR)
        {
            return GetMensajeV2(tipo, "sexo", sexo, "vigencia", vigencia, "diabetes", diabetes, "hipertension", hipertension,
                "cancer_mama", cancerMama, "cancer_prostata", cancerProstata, "cancer_cr", cancerCR);
        }

        public static Task<ChktMensaje> GetMensajeV2Riesgos(string tipo, string sexo, string vigencia, string diabetes, string hipertension,
            string cancerMama, string cancerProstata, string riesgoDiabetes, string riesgoHipertension, string riesgoCancerMama,
            string riesgoCancerProstata, string riesgoCancerCR, string cancerCR)
        {
            // Takes the same values as GetMensajeV2SelRiesgos but in another parameter order.
            // Callers must match this signature's positions, or values land under the wrong names.
            return GetMensajeV2(tipo, "sexo", sexo, "vigencia", vigencia, "diabetes", diabetes, "hipertension", hipertension,
                "cancer_mama", cancerMama, "cancer_prostata", cancerProstata, "riesgo_diabetes", riesgoDiabetes,
                "riesgo_hipertension", riesgoHipertension, "riesgo_cancer_mama", riesgoCancerMama,
                "riesgo_cancer_prostata", riesgoCancerProstata, "riesgo_cancer_cr", riesgoCancerCR, "cancer_cr", cancerCR);
        }

        public static Task<ChktMensaje> GetMensajeV2SelRiesgos(string tipo, string sexo, string vigencia, string riesgoDiabetes,
            string riesgoHipertension, string riesgoCancerMama, string riesgoCancerProstata, string diabetes, string hipertension,
            string cancerMama, string cancerProstata, string riesgoCancerCR, string cancerCR)
        {
            return GetMensajeV2(tipo, "sexo", sexo, "vigencia", vigencia, "diabetes", diabetes, "hipertension", hipertension,
                "cancer_mama", cancerMama, "cancer_prostata", cancerProstata, "riesgo_diabetes", riesgoDiabetes,
                "riesgo_hipertension", riesgoHipertension, "riesgo_cancer_mama", riesgoCancerMama,
                "riesgo_cancer_prostata", riesgoCancerProstata, "riesgo_cancer_cr", riesgoCancerCR, "cancer_cr", cancerCR);
        }

        /// <summary>
        /// Message chosen by the server from the kind of message (tipo) and the named values.
        /// </summary>
        private static async Task<ChktMensaje> GetMensajeV2(string tipo, params string[] valores)
        {
            StringBuilder url = new StringBuilder(Mensajes + "v2/mensajes?tipo=" + Uri.EscapeDataString(tipo ?? ""));
            // Walks valores in name/value steps of two. A trailing name with no value is dropped,
            // since i + 1 must be in range. For example, ["sexo","M","vigencia",null] appends
            // "&sexo=M&vigencia=".
            for (int i = 0; i + 1 < valores.Length; i += 2)
            {
                // Only the value is escaped; the name is written as given.
                url.Append("&" + valores[i] + "=" + Uri.EscapeDataString(valores[i + 1] ?? ""));
            }
            return (await GetAsync(url.ToString()))?.ToObject<ChktMensaje>();
        }

        #endregion

        #region Request

        /// <summary>
        /// GET; the parsed body on success, null on an error status or any exception.
        /// </summary>
        private static async Task<JToken> GetAsync(string url)
        {
            // A null entity means the GET carries no body.
            return await SendAsync(HttpMethod.Get, url, null);
        }

        /// <summary>
        /// Sends the entity as JSON (none for GET); the parsed body on success, null on an error
        /// status or any exception.
        /// </summary>
        private static async Task<JToken> SendAsync(HttpMethod verb, string url, object entity)
        {
            try
            {
                // A new client and handler are made for every call and disposed when the using
                // block ends.
                using (var client = new HttpClient(new HttpClientHandler()))
                using (var request = new HttpRequestMessage(verb, AppConstants.Url(url)))
                {
                    // 90000 ms is 90 seconds. On a timeout, SendAsync throws, and the catch below
                    // turns that into null.
                    client.Timeout = TimeSpan.FromMilliseconds(90000);
                    // No "Connection: close" header is sent.
                    client.DefaultRequestHeaders.ConnectionClose = false;
                    if (entity != null)
                    {
                        // Serializes the entity with default settings. The anonymous object passed
                        // by SendDate becomes "{}".
                        request.Content = new StringContent(JsonConvert.SerializeObject(entity), Encoding.UTF8, "application/json");
                    }
                    // ConfigureAwait(false) lets the continuation run off the caller's context.
                    // Callers that update the UI after awaiting these methods continue on their
                    // own context.
                    using (HttpResponseMessage response = await client.SendAsync(request).ConfigureAwait(false))
                    {
                        // The body is read even on an error status. It is still discarded unless
                        // the status is 2xx and the text is not blank, so an empty 2xx reply also
                        // gives null.
                        string content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                        // Dates stay as the text the server sent: the entities keep most of them as strings.
                        return response.IsSuccessStatusCode && !string.IsNullOrWhiteSpace(content)
                            ? JsonConvert.DeserializeObject<JToken>(content, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None })
                            : null;
                    }
                }
            }
            catch (Exception)
            {
                // Any failure gives null: no connection, a timeout or a body that is not valid
                // JSON.
                return null;
            }
        }

        #endregion
    }
}
