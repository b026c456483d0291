/*
 * Citas holds a response made of an error code and message, a status flag, a fechaupdt string and
 * a list of MisCitas entries.
 */
using System.Collections.Generic;

namespace PelbeRen
{
    public class Citas
    {
        public string codigoError { get; set; }
        /// <summary>
        /// No initializer, so this stays null until it is assigned; check for null before you
        /// iterate it.
        /// </summary>
        public List<MisCitas> listaDisponibles { get; set; }
        public string mensajeError { get; set; }
        public bool status { get; set; }
        public string fechaupdt { get; set; }
    }

    public class MisCitas
    {
        public string agregadoMed { get; set; }
        public string presupuestal { get; set; }
        public string consultorio { get; set; }
        public string idCIta { get; set; }
        public string curp { get; set; }
        /// <summary>
        /// The appointment date is kept as plain text, so any parsing into a date is left to the
        /// code that reads it.
        /// </summary>
        public string fechaCita { get; set; }
        public string sPac { get; set; }
        public string materno { get; set; }
        public string nombre { get; set; }
        public string paterno { get; set; }
        public string modulo { get; set; }
        public string unidad { get; set; }
    }
}
