/*
 * Nested plain classes mirror the JSON of the CHKT patient state so that it can be deserialized
 * and stored on the device. Property names follow the JSON names, and dates such as fecNacimiento
 * and fecEnvioCorreo stay as text. NavegacionCHKT reads posicionEnAutomata first and falls back to
 * pantalla to pick the next page.
 */
using System.Collections.Generic;

namespace PelbeRen.Entities
{
    /// <summary>
    /// CHKT patient state as the login and navigation services send it back and forth: the patient,
    /// the screen to show next, its place in the flow and the last questionnaire answered.
    /// </summary>
    public class PacienteChkt
    {
        public string code { get; set; }
        public string businessMessage { get; set; }
        public string reasonPhrase { get; set; }
        public string enviarCorreo { get; set; }
        public PacienteDatos paciente { get; set; }
        /// <summary>
        /// NavegacionCHKT uses pantalla only when viewActual matches none of its screens. A
        /// non-null cuestionario opens the generic questionnaire page, and otherwise a non-null
        /// message opens the result message page.
        /// </summary>
        public Pantalla pantalla { get; set; }
        /// <summary>
        /// viewActual is the text NavegacionCHKT switches on, e.g. "Cuestionario IMC". When it or
        /// any object above it is null, the pantalla fallback is used.
        /// </summary>
        public PosicionEnAutomata posicionEnAutomata { get; set; }
        public cuestionarioContestados cuestionarioContestado { get; set; }

        public class PacienteDatos
        {
            public string numNss { get; set; }
            public string cveCurp { get; set; }
            public string nomNombre { get; set; }
            public string refApellidoPaterno { get; set; }
            public string refApellidoMaterno { get; set; }
            public string fecNacimiento { get; set; }
            public string refSexo { get; set; }
            public string refEmail { get; set; }
            public string fecEnvioCorreo { get; set; }
            /// <summary>
            /// Uses the same record type as cuestionarioContestado, so the patient's history and
            /// the last answered questionnaire share one shape.
            /// </summary>
            public List<cuestionarioContestados> sdCuestionario { get; set; }
        }

        public class Pantalla
        {
            public PantallaCuestionario cuestionario { get; set; }
            public PantallaMensaje message { get; set; }
        }

        public class PantallaCuestionario
        {
            public string nomEncabezado { get; set; }
            public string desTituloWeb { get; set; }
            /// <summary>
            /// Each question carries its own list of answer options.
            /// </summary>
            public List<SdPreguntas> sdPregunta { get; set; }
        }

        public class SdPreguntas
        {
            public string refContenido { get; set; }
            public string refNombreCampo { get; set; }
            public List<SdMultirespuesta> sdMultirespuesta { get; set; }
        }

        public class SdMultirespuesta
        {
            public string refRespuesta { get; set; }
            /// <summary>
            /// refRespuesta is the option text, and refValor is the value kept for that option.
            /// </summary>
            public string refValor { get; set; }
        }

        /// <summary>
        /// The two message texts are Base64-encoded HTML.
        /// </summary>
        public class PantallaMensaje
        {
            public string nomTitulo { get; set; }
            public string desMensajeDerechohabiente { get; set; }
            public string desMensajeNoDerechohabiente { get; set; }
        }

        public class PosicionEnAutomata
        {
            public string viewActual { get; set; }
        }

        public class cuestionarioContestados
        {
            public string nomCuestionario { get; set; }
            public List<SdRespuesta> sdRespuesta { get; set; }
            public string refCalculoDeRiesgo { get; set; }
            public string refCalculoDeRiesgoNumerico { get; set; }
        }

        public class SdRespuesta
        {
            public string refValor { get; set; }
            public string refRespuesta { get; set; }
        }
    }
}
