/*
 * Builds the absolute URL for each REST call the app makes. For each Servicios member, GetRoute
 * picks a helper or an inline expression that joins a base held in a private static string with
 * the caller's parameter text. For the appointment endpoints, CodeData first Base64-encodes that
 * text. GetWebURI then passes the route to AppConstants.Url. All bases are fixed when the type
 * initializes, and nothing here sends a request, escapes a value or checks its format, so callers
 * must pass text already shaped for where it lands: a path segment, a whole query string, or more
 * name=value pairs.
 */
using System;
using System.Text;

namespace PelbeRen.Classes
{
    public class ServiciosRest
    {
        /// <summary>
        /// Members take implicit values counting up from Instalaciones = 0, so inserting or
        /// reordering a member renumbers every later one; anything that stores or compares these
        /// numbers rather than the names would then point at a different service.
        /// </summary>
        public enum Servicios { Instalaciones = 0, Clinicas, NSS, Neighborhoods, StatesNSS, TownsNSS, UMFNSS, UMFs, SetNSS, ValidateUMF, SetUMF, UpdUMF, SendNSSEmail, SendRightEmail, ConsultAvailavility, TokenVigencia, UMFSettlements, Appointment, Validity, Availavility, UMFCvePresupuestal, SendAppointmentEmail, UpdtCitas, CancelarCita, ObtenVersion, GenerarToken, ValidaRegistro, ValidarToken, EnviarMensaje, ObtenVersionStore, ObtenDisponibilidadMP, Imagen, ChktLogin, ChktNavegacion, RECISuscripcion, RECIReporte, ObtenerReporteSC, ObtenerTokenSC, NewObtenerReporteSC, NewObtenerTokenSC, ValidarArco, SinDereArco, BorrarArcolis, ObtenerDatosLocalizacion, ObtenerEncuestaViolencia, ExisteEncuesta, ObtenerUltimoCuestionarioVF, ObtenerPersonaVF, AgregarPersonaVF, ActualizarPersonaVF, IniciarEncuestaVF, EnviarEncuestaVF, FinalizarEncuestaVF, EnviarRespuestasVF, FinalizarGradoViolenciaVF, RegistrarEventoVF, ObtenerNotificacionRPCI, ValidarNSSVPH, ObtenerResultadosVPH, ObtenerDetalleResultadoVPH };

        private static string urlServiciosProd = "https://movil.drarono.gob.mx/";
        private static string urlServiciosQA = "https://172.16.162.62/";
        /// <summary>
        /// Read only by the ternaries in the initializers below. Those run once, when the class
        /// first initializes, and with this set to true every such base resolves to
        /// urlServiciosProd. The results are stored as strings, so writing this field afterwards
        /// would not change them.
        /// </summary>
        private static bool isProd = true;

        /// <summary>
        /// Static initializers run in textual order, so this must stay declared above the fields
        /// that interpolate it. If it were moved below, each of them would read null, which
        /// interpolation renders as empty, and the routes would start at the path with no scheme or
        /// host.
        /// </summary>
        private static string newEndPoint = "https://canalmovil.drarono.gob.mx/";

        /// <summary>
        /// Ends with '/', so the appended parameter becomes the last path segment; the same holds
        /// for every base below that ends in '/'.
        /// </summary>
        private static string getNSS = $"{newEndPoint}apimobile-listablanca/v3/derechohabientes/";
        /// <summary>
        /// Ends with '&amp;', so the caller's parameter continues the query as further name=value
        /// pairs after the fixed operation pair; getTownsNSS, getClinicasCP and getUMFSettlements
        /// work the same way.
        /// </summary>
        private static string getNeighborhoods = $"{newEndPoint}apimobile-catalogos/v3/colonias?tipoOperacion=consultarPorCP&";
        /// <summary>
        /// The query is already complete and has no trailing separator, yet GetStatesNSS still
        /// appends its parameter, which runs straight on from the last value; an empty string
        /// leaves the URL as it is.
        /// </summary>
        private static string getStatesNSS = $"{newEndPoint}apimobile-catalogos/v3/estados?tipoOperacion=consultarTodo";
        private static string getTownsNSS = $"{newEndPoint}apimobile-catalogos/v3/municipios?tipoOperacion=consultarPorEstado&";
        private static string getClinicasCP = $"{newEndPoint}apimobile-catalogos/v3/umfs?tipoOperacion=consultarPorCP&";
        private static string getUMFSettlements = $"{newEndPoint}apimobile-catalogos/v3/umfs?tipoOperacion=consultarParaAltaCambioUmf&";
        /// <summary>
        /// Unlike the catalog queries above, this one has no trailing '&amp;'. A parameter meant as
        /// a separate pair must therefore start with '&amp;', or its text is glued onto the
        /// operation value.
        /// </summary>
        private static string getInstalaciones = $"{newEndPoint}apiMobile/v1/inmuebles/?tipoOperacion=consultarInmueblesXZona";
        /// <summary>
        /// getUMFNSS, setNSS, setUMF and updUMF hold identical text, so those four services map the
        /// same parameter to the same URL.
        /// </summary>
        private static string getUMFNSS = $"{newEndPoint}apimobile-derechohabiente/v3/derechohabientes/";
        private static string setNSS = $"{newEndPoint}apimobile-derechohabiente/v3/derechohabientes/";
        private static string setUMF = $"{newEndPoint}apimobile-derechohabiente/v3/derechohabientes/";
        private static string updUMF = $"{newEndPoint}apimobile-derechohabiente/v3/derechohabientes/";
        private static string validateUMF = $"{newEndPoint}apimobile-tramite/v3/tramites/";
        /// <summary>
        /// These two also end on a complete query value, so any appended text runs straight on from
        /// it.
        /// </summary>
        private static string sendNSSEmail = $"{newEndPoint}apimobile-utilerias/v3/utilerias?tipoOperacion=enviarNSS";
        private static string sendRightsEmail = $"{newEndPoint}apimobile-utilerias/v3/utilerias?tipoOperacion=enviarVigencia";
        private static string consultAvailability = $"{newEndPoint}apimobile-vigencia/v3/derechohabientes/";
        private static string generarToken = $"{newEndPoint}apimobile-token/v3/tokens?tipoOperacion=generar";
        private static string validarToken = $"{newEndPoint}apimobile-token/v3/tokens/";
        private static string validaRegistro = $"{newEndPoint}apimobile-derechohabiente/v3/telefonos/";
        private static string imagen = $"{newEndPoint}apimobile-utilerias/v3/imagenes/";


        /// <summary>
        /// Ends with '?', so the parameter must be the whole query string without its own leading
        /// '?'; getChktLogin and getResultadosVPH are built the same way.
        /// </summary>
        private static string getUMFs = $"{(isProd ? urlServiciosProd : urlServiciosQA)}consultarUMF/Proxy_Services/ConsultarUMFAsignacionRest?";
        /// <summary>
        /// The appointment group that starts here ends every base with '/'. All of them except
        /// getUMFCvePresupuestal2 receive the parameter already Base64-encoded.
        /// </summary>
        private static string getUMFAppointment2 = $"{(isProd ? urlServiciosProd : urlServiciosQA)}OSB_CMD_Rest3/service/agendacita/";
        private static string getUMFValidity2 = $"{(isProd ? urlServiciosProd : urlServiciosQA)}OSB_CMD_Rest3/service/esvigente/";
        private static string getUMFAvailavility2 = $"{(isProd ? urlServiciosProd : urlServiciosQA)}OSB_CMD_Rest3/service/consultadisponibilidad/";
        private static string getUMFCvePresupuestal2 = $"{(isProd ? urlServiciosProd : urlServiciosQA)}OSB_CMD_Rest3/service/presupuestalUnidad/";
        /// <summary>
        /// Built from urlServiciosProd directly instead of the isProd ternary its neighbours use,
        /// so this route stays on the production base whatever isProd holds.
        /// </summary>
        private static string sendAppointmentEmail2 = $"{urlServiciosProd}OSB_CMD_Rest3/service/enviacorreo/";
        private static string getCitas2 = $"{(isProd ? urlServiciosProd : urlServiciosQA)}OSB_CMD_Rest3/service/consultacitas/";
        private static string setCancelarCita2 = $"{(isProd ? urlServiciosProd : urlServiciosQA)}OSB_CMD_Rest3/service/cancelacita/";

        /// <summary>
        /// Ends on a complete query value, so a parameter meant as a separate pair must begin with
        /// '&amp;'.
        /// </summary>
        private static string getDisponibilidadMP = $"{(isProd ? urlServiciosProd : urlServiciosQA)}api-agenda/v1/citas?tipoOperacion=consultaDisponibilidadST";

        /// <summary>
        /// Uses the production base directly, like sendAppointmentEmail2, and is returned with no
        /// parameter.
        /// </summary>
        private static string getVersion = $"{urlServiciosProd}consultarCatalogo/Proxy_Services/ConsultarCatalogoRest?idCatalogo=12&condicional1=AVISO_APPMOVIL&condicional2=VERSION_APPMOVIL";
        private static string getVersionStore = "https://itunes.apple.com/lookup?bundleId=gob.mx.drarono.digital";

        private static string getChktLogin = "https://chktback.drarono.gob.mx/api-login/mschkt-login/v1/login?";
        private static string postChktNavegacion = "https://chktback.drarono.gob.mx/api-navegacion/mschkt-navegacion/v1/navegacion";

        private static string postRECISuscripcion = "https://rpci.drarono.gob.mx/msreci-suscripciones/api/suscripciones/";
        private static string getRECIReporte = "https://rpci.drarono.gob.mx/msreci-reportes/api/reporte/";
        private static string getNotificacionRPCI = "https://rpci.drarono.gob.mx/msreci-reportes/api/reporte/notificaciones/";

        /// <summary>
        /// Fixed endpoints that take no parameter; GetRoute returns them through ObtenerReporteSC
        /// and ObtenerTokenSC.
        /// </summary>
        private static string postReporteSC = "https://msamid-semcotizadas-qa.cloudapps.drarono.gob.mx/msamid-semanascotizadas/v2/certificacion/consultaSemanas";
        private static string postTokenSC = "https://msamid-semcotizadas-qa.cloudapps.drarono.gob.mx/msamid-semanascotizadas/v2/certificacion/autenticacion";

        /// <summary>
        /// Written out in full rather than built from newEndPoint, so changing newEndPoint does not
        /// move these or the Arco bases below.
        /// </summary>
        private static string NewpostTokenSC = "https://canalmovil.drarono.gob.mx/mscmov-semcotizadas/msamid-semanascotizadas/v3/certificacion/getToken";
        private static string NewpostReporteSC = "https://canalmovil.drarono.gob.mx/mscmov-semcotizadas/msamid-semanascotizadas/v3/certificacion/consultaSemanas";


        private static string getValidacionArco = "https://canalmovil.drarono.gob.mx/mscmov-blanca-borrar-arco/v1/amt/obtenerListaBlanca";
        /// <summary>
        /// None of the three Arco bases ends in a separator, so a parameter meant as a path segment
        /// must bring its own leading '/'.
        /// </summary>
        private static string getDerechoArco = "https://canalmovil.drarono.gob.mx/apimobile-listablanca/v3/derechohabientes";
        private static string getBorrarArco = "https://canalmovil.drarono.gob.mx/msv-lista-blanca/v1/amt/eliminarRegistroListaBlanca";

        /// <summary>
        /// The questionnaire bases mix forms: those ending in '/' take the parameter as a path
        /// segment, and the others have it appended directly after their last segment.
        /// </summary>
        private static string getDatosLocalizacion = "https://vfam.drarono.gob.mx/msv-cuestionario/v1/encuesta/deteccion-violencia/obtenerDatosLocCuestionario/";
        private static string getEncuestaViolencia = "https://vfam.drarono.gob.mx/msv-cuestionario/v1/encuesta/grado-violencia";
        private static string getCuestionario = "https://vfam.drarono.gob.mx/msv-cuestionario/v1/encuesta/deteccion-violencia/obtenerCuestionario/"; //ObtenerUltimoCuestionarioVF
        private static string getIniciarEncuestaVF = "https://vfam.drarono.gob.mx/msv-cuestionario/v1/encuesta/deteccion-violencia/iniciarCuestionario/"; // IniciarEncuestaVF
        private static string postEnviarEncuestaVF = "https://vfam.drarono.gob.mx/msv-cuestionario/v1/encuesta/deteccion-violencia/enviarRespuestas"; //EnviarEncuestaVF
        private static string postRegistrarEventoVF = "https://vfam.drarono.gob.mx/msv-cuestionario/v1/usuario/registraEvento/"; //RegistrarEventoVF
        private static string postEnviarRespuestasVF = "https://vfam.drarono.gob.mx/msv-cuestionario/v1/encuesta/grado-violencia/enviarRespuestas"; //EnviarRespuestasVF
        private static string getExisteEncuesta = "https://vfam.drarono.gob.mx/msv-usuario/v1/usuario/existeCuestionario/";
        private static string getPersona = "https://vfam.drarono.gob.mx/msv-usuario/v1/usuario/"; //ObtenerPersonaVF
        private static string postPersonaVF = "https://vfam.drarono.gob.mx/msv-usuario/v1/usuario/alta"; //AgregarPersonaVF 
        private static string putPersonaVF = "https://vfam.drarono.gob.mx/msv-usuario/v1/usuario/agregarContacto";//ActualizarPersonaVF
        private static string getFinalizarEncuestaVF = "https://vfam.drarono.gob.mx/msv-evaluacion-directorio/v1/evaluacion/deteccion-violencia/finalizar"; //FinalizarEncuestaVF
        private static string getFinalizarGradoViolenciaVF = "https://vfam.drarono.gob.mx/msv-evaluacion-directorio/v1/evaluacion/grado-violencia/finalizarV2"; //FinalizarGradoViolenciaVF 


        private static string getValidaNSSVPH = "https://msvph-consulta-apmid-prod.cloudapps.drarono.gob.mx/msvph-consulta/v1/vph/validanss/";
        private static string getResultadosVPH = "https://msvph-consulta-apmid-prod.cloudapps.drarono.gob.mx/msvph-consulta/v1/vph/resultado/historico?";
        private static string getDetalleResultadoVPH = "https://msvph-consulta-apmid-prod.cloudapps.drarono.gob.mx/msvph-consulta/v1/vph/detalleresultado/";

        /// <summary>
        /// Maps a service to its full URL, mostly by appending parameter to a fixed base. The
        /// appointment family below first Base64-encodes it. Cases that return a fixed URL ignore
        /// parameter entirely. An unmapped value returns an empty string, not an exception. With
        /// the services setting (AppConstants.WebApiUri) the URL goes to that base instead.
        /// </summary>
        public static string GetWebURI(Servicios method, string parameter)
        {
            return AppConstants.Url(GetRoute(method, parameter));
        }

        /// <summary>
        /// Dispatches on method with a single switch. Each case either forwards parameter to its
        /// helper, appends it inline, or returns a stored URL, so the same string means something
        /// different for each service. With a null parameter, concatenation treats it as empty and
        /// yields the bare base, except in the cases that reach CodeData.
        /// </summary>
        static string GetRoute(Servicios method, string parameter)
        {
            switch (method)
            {
                case Servicios.Clinicas: return GetClinicasCP(parameter);
                case Servicios.Instalaciones: return GetInstalaciones(parameter);
                case Servicios.Neighborhoods: return GetNeighbornhoods(parameter);
                case Servicios.StatesNSS: return GetStatesNSS(parameter);
                case Servicios.TownsNSS: return GetTownsNSS(parameter);

                case Servicios.UMFNSS: return GetUMFNSS(parameter);
                case Servicios.NSS: return GetNSS(parameter);
                case Servicios.UMFs: return GetUMFs(parameter);
                case Servicios.SetNSS: return SetNSS(parameter);
                case Servicios.ValidateUMF: return ValidateUMF(parameter);
                case Servicios.UpdUMF: return UpdUMF(parameter);
                case Servicios.SendNSSEmail: return SendNSSEmail(parameter);
                case Servicios.SendRightEmail: return SendRightsEmail(parameter);
                case Servicios.ConsultAvailavility: return ConsultAvailability(parameter);
                case Servicios.UMFSettlements: return UMFSettlements(parameter);
                case Servicios.SetUMF: return SetUMF(parameter);
                // Appointment, Availavility, Validity, SendAppointmentEmail, UpdtCitas and
                // CancelarCita go through CodeData, so for them a null parameter throws instead of
                // giving a bare URL. UMFCvePresupuestal, though in the same group, appends the
                // text raw.
                case Servicios.Appointment: return SetAppointments(parameter);
                case Servicios.Availavility: return SetAvailavility(parameter);
                case Servicios.Validity: return SetValidity(parameter);
                case Servicios.UMFCvePresupuestal: return GetUMFCvePresupuestal(parameter);
                case Servicios.SendAppointmentEmail: return SendAppointmenEmail(parameter);
                case Servicios.UpdtCitas: return GetCitas(parameter);
                case Servicios.CancelarCita: return SetCancelarCitas(parameter);
                case Servicios.ObtenVersion: return getVersion;
                case Servicios.ObtenVersionStore: return getVersionStore;
                case Servicios.ObtenDisponibilidadMP: return ObtenDisponibilidadMP(parameter);
                case Servicios.GenerarToken: return generarToken;
                // These three append inline rather than through a helper; the result is the same
                // plain concatenation.
                case Servicios.ValidarToken: return validarToken + parameter;
                case Servicios.ValidaRegistro: return validaRegistro + parameter;
                case Servicios.Imagen: return imagen + parameter;
                case Servicios.ChktLogin: return GetChktLogin(parameter);
                case Servicios.ChktNavegacion: return ChktNavegacion();
                case Servicios.RECISuscripcion: return RECISuscripcion(parameter);
                case Servicios.RECIReporte: return RECIReporte(parameter);
                case Servicios.ObtenerReporteSC: return ObtenerReporteSC();
                case Servicios.ObtenerTokenSC: return ObtenerTokenSC();
                case Servicios.NewObtenerReporteSC: return NewObtenerReporteSC();
                case Servicios.NewObtenerTokenSC: return NewObtenerTokenSC();
                case Servicios.ValidarArco: return ValidarArcoLog(parameter);
                case Servicios.SinDereArco: return DerechoArcoLog(parameter);
                case Servicios.BorrarArcolis: return BorrarArcoLog(parameter);
                case Servicios.ObtenerDatosLocalizacion: return ObtenerDatosLoc(parameter);
                case Servicios.ObtenerEncuestaViolencia: return GetEncuestaViolencia();
                case Servicios.ExisteEncuesta: return GetExisteEncuesta(parameter);
                case Servicios.ObtenerUltimoCuestionarioVF: return GetCuestionarioVF(parameter);
                case Servicios.ObtenerPersonaVF: return GetPersonaVF(parameter);
                case Servicios.AgregarPersonaVF: return PostPersonaVF(parameter);
                case Servicios.ActualizarPersonaVF: return PutPersonaVF(parameter);
                case Servicios.IniciarEncuestaVF: return GetIniciarEncuestaVF(parameter);
                case Servicios.EnviarEncuestaVF: return PostEnviarEncuestaVF(parameter);
                case Servicios.FinalizarEncuestaVF: return GetFinalizarEncuestaVF(parameter);
                case Servicios.EnviarRespuestasVF: return PostEnviarRespuestasVF(parameter);
                case Servicios.FinalizarGradoViolenciaVF: return GetFinalizarGradoViolenciaVF(parameter);
                case Servicios.RegistrarEventoVF: return PostRegistrarEventoVF(parameter);
                case Servicios.ObtenerNotificacionRPCI: return GetNotificacionRPCI(parameter);
                case Servicios.ValidarNSSVPH: return GetValidaNSSVPH(parameter);
                case Servicios.ObtenerResultadosVPH: return GetResultadosVPH(parameter);
                case Servicios.ObtenerDetalleResultadoVPH: return GetDetalleResultadoVPH(parameter);
                // Reached by any value without a case, including an integer cast outside the
                // enum's range, e.g. (Servicios)999.
                default: return "";
            }
        }

        /// <summary>
        /// Encodes field's UTF-8 bytes as standard Base64 with '=' padding: "abc" gives "YWJj" and
        /// "1" gives "MQ==". The output may also contain '+' and '/', and the callers append it to
        /// the URL as is. An empty field gives an empty string, and a null one makes
        /// Encoding.GetBytes throw ArgumentNullException.
        /// </summary>
        public static string CodeData(string field)
        {

            return Convert.ToBase64String(Encoding.UTF8.GetBytes(field));
        }

        /// <summary>
        /// Same pattern as every helper below that takes a parameter: the base followed by the
        /// text, with no escaping and a null parameter treated as empty.
        /// </summary>
        public static string GetInstalaciones(string parameter)
        {
            return getInstalaciones + parameter;
        }

        public static string GetClinicasCP(string parameter)
        {
            return getClinicasCP + parameter;
        }

        public static string GetNSS(string parameter)
        {
            return getNSS + parameter;
        }


        /// <summary>
        /// The base ends with '&amp;', so paramater supplies the remaining query pairs.
        /// </summary>
        public static string GetNeighbornhoods(string paramater)
        {
            return getNeighborhoods + paramater;
        }

        public static string GetStatesNSS(string parameter)
        {
            return getStatesNSS + parameter;
        }

        public static string GetTownsNSS(string parameter)
        {
            return getTownsNSS + parameter;
        }

        public static string GetUMFNSS(string parameter)
        {

            return getUMFNSS + parameter;
        }

        /// <summary>
        /// The base ends with '?', so parameter is the whole query string.
        /// </summary>
        public static string GetUMFs(string parameter)
        {
            return getUMFs + parameter;
        }

        public static string SetNSS(string parameter)
        {
            return setNSS + parameter;
        }

        public static string ValidateUMF(string parameter)
        {
            return validateUMF + parameter;
        }

        public static string UpdUMF(string parameter)
        {
            return updUMF + parameter;
        }

        public static string SendNSSEmail(string parameter)
        {
            return sendNSSEmail + parameter;
        }

        public static string SendRightsEmail(string parameter)
        {
            return sendRightsEmail + parameter;
        }

        public static string ConsultAvailability(string parameter)
        {
            return consultAvailability + parameter;
        }

        public static string SetUMF(string parameter)
        {
            return setUMF + parameter;
        }

        public static string UMFSettlements(string parameter)
        {
            return getUMFSettlements + parameter;
        }

        /// <summary>
        /// Encodes parameter with CodeData and appends it as the last path segment, e.g. "1"
        /// becomes the base followed by "MQ==".
        /// </summary>
        public static string SetAppointments(string parameter)
        {
            string json = getUMFAppointment2+  CodeData(parameter);
            return json;
        }
        public static string SetValidity(string parameter)
        {
            return getUMFValidity2 + CodeData(parameter);
        }
        public static string SetAvailavility(string parameter)
        {
            return getUMFAvailavility2 + CodeData(parameter);
        }
        /// <summary>
        /// Appends the parameter raw, unlike the encoded calls around it.
        /// </summary>
        public static string GetUMFCvePresupuestal(string parameter)
        {
            return getUMFCvePresupuestal2 + parameter;
        }
        /// <summary>
        /// Encodes like its neighbours, but its base always comes from urlServiciosProd.
        /// </summary>
        public static string SendAppointmenEmail(string parameter)
        {
            return sendAppointmentEmail2 + CodeData(parameter);
        }
        /// <summary>
        /// Same encoding step as SetAppointments; only the base differs.
        /// </summary>
        public static string GetCitas(string parameter)
        {
            return getCitas2 + CodeData(parameter);
        }
        public static string SetCancelarCitas(string parameter)
        {
            return setCancelarCita2 + CodeData(parameter);
        }
        /// <summary>
        /// Returns the stored string unchanged; GetRoute returns the same fields directly for
        /// ObtenVersion and ObtenVersionStore.
        /// </summary>
        public static string ObtenVersion()
        {
            return getVersion;
        }
        public static string ObtenVersionStore()
        {
            return getVersionStore;
        }

        public static string ObtenDisponibilidadMP(string parameter)
        {
            return getDisponibilidadMP + parameter;
        }

        /// <summary>
        /// The base ends with '?', so parameters must be the full query string.
        /// </summary>
        public static string GetChktLogin(string parameters)
        {
            return getChktLogin + parameters;
        }

        /// <summary>
        /// Fixed URL; GetRoute calls it without passing its parameter.
        /// </summary>
        public static string ChktNavegacion()
        {
            return postChktNavegacion;
        }
        public static string RECISuscripcion(string parameters)
        {
            return postRECISuscripcion + parameters;
        }

        public static string RECIReporte(string parameters)
        {
            return getRECIReporte + parameters;
        }

        /// <summary>
        /// The four SC getters take no argument and return stored URLs unchanged.
        /// </summary>
        public static string ObtenerReporteSC()
        {
            return postReporteSC;
        }
        public static string ObtenerTokenSC()
        {
            return postTokenSC;
        }
        public static string NewObtenerReporteSC()
        {
            return NewpostReporteSC;
        }
        public static string NewObtenerTokenSC()
        {
            return NewpostTokenSC;
        }

        /// <summary>
        /// The base has no trailing separator, so parameters are appended directly after its last
        /// path segment.
        /// </summary>
        public static string ValidarArcoLog(string parameters)
        {

            return getValidacionArco + parameters;
        }

        public static string DerechoArcoLog(string parameters)
        {
            return getDerechoArco + parameters;
        }
        public static string BorrarArcoLog(string parameters)
        {
            return getBorrarArco + parameters;
        }

        /// <summary>
        /// The base ends with '/', so parameters becomes the last path segment.
        /// </summary>
        public static string ObtenerDatosLoc(string parameters)
        {
            return getDatosLocalizacion + parameters;
        }
        /// <summary>
        /// Fixed URL; the parameter given to GetRoute for ObtenerEncuestaViolencia is not used.
        /// </summary>
        public static string GetEncuestaViolencia()
        {
            return getEncuestaViolencia;
        }

        public static string GetExisteEncuesta(string parameters)
        {
            return getExisteEncuesta + parameters;
        }

        public static string GetCuestionarioVF(string parameter)
        {
            return getCuestionario + parameter;
        }

        public static string GetPersonaVF(string parameter)
        {
            return getPersona + parameter;
        }

        /// <summary>
        /// postPersonaVF and putPersonaVF end without a separator, so any appended text continues
        /// their last segment directly.
        /// </summary>
        public static string PostPersonaVF(string parameter)
        {
            return postPersonaVF + parameter;
        }

        public static string PutPersonaVF(string parameter)
        {
            return putPersonaVF + parameter;
        }
        public static string GetIniciarEncuestaVF(string parameter)
        {
            return getIniciarEncuestaVF + parameter;
        }
        /// <summary>
        /// Same direct concatenation onto a base without a trailing '/'.
        /// </summary>
        public static string PostEnviarEncuestaVF(string parameter)
        {
            return postEnviarEncuestaVF + parameter;
        }
        public static string GetFinalizarEncuestaVF(string parameters)
        {
            return getFinalizarEncuestaVF + parameters;
        }
        public static string PostEnviarRespuestasVF(string parameter)
        {
            return postEnviarRespuestasVF + parameter;
        }

        public static string GetFinalizarGradoViolenciaVF(string parameters)
        {
            return getFinalizarGradoViolenciaVF + parameters;
        }

        public static string PostRegistrarEventoVF(string parameters)
        {
            return postRegistrarEventoVF + parameters;
        }

        /// <summary>
        /// The base ends with '/', so parameters is placed as a path segment.
        /// </summary>
        public static string GetNotificacionRPCI(string parameters)
        {
            return getNotificacionRPCI + parameters;
        }

        public static string GetValidaNSSVPH(string parameters)
        {
            return getValidaNSSVPH + parameters;
        }

        /// <summary>
        /// The base ends with '?', so parameters is the whole query string.
        /// </summary>
        public static string GetResultadosVPH(string parameters)
        {
            return getResultadosVPH + parameters;
        }

        public static string GetDetalleResultadoVPH(string parameters)
        {
            return getDetalleResultadoVPH + parameters;
        }
    }
}
