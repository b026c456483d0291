/*
 * Survey record built by FactoryModelo.ToModel from the census view model; Edad, ClaveEdad and
 * ClaveSexo are derived there, not copied.
 */
using System;
using System.Collections.Generic;

namespace PelbeRen.Model.Discapacitados
{
    public class Encuesta
    {
        public int Id { get; set; }
        public bool EsEncuestaDeOtraPersona { get; set; }
        public string CurpUsuarioSesion { get; set; }
        public string EmailUsuarioSesion { get; set; }
        public string CurpDiscapacitado { get; set; }
        public string EmailDiscapacitado { get; set; }
        public string NombreDiscapacitado { get; set; }
        public string CodigoPostal { get; set; }
        public GrupoFamiliar GrupoFamiliar { get; set; }
        public Renapo Renapo { get; set; }
        public bool EsEncuestaPendiente { get; set; }
        
        public int InstitucionSeleccionada { get; set; }
        public int EscolaridadSeleccionada { get; set; }
        public int ParentescoSeleccionado { get; set; }
        public bool RespuestaLaboraActualmente { get; set; }
        public bool RespuestaHablaOtraLengua { get; set; }
        public bool RespuestaUsaAlgunAparato { get; set; }
        public bool RespuestaDependiente { get; set; }
        public string NSS { get; set; }
        /// <summary>
        /// Left at DateTime.MinValue (year 1) when the view model's date is null, and
        /// GetCalcularEdad then gives age 0 with code 0.
        /// </summary>
        public DateTime FechaNacimiento { get; set; }
        /// <summary>
        /// Edad counts years when ClaveEdad is 3 and months when it is 2.
        /// </summary>
        public short Edad { get; set; }
        public short ClaveEdad { get; set; }
        public short ClaveSexo { get; set; }
        /// <summary>
        /// Stays null when the view model has no questions.
        /// </summary>
        public IEnumerable<EncuestaRespuestas> EncuestaRespuestas { get; set; }
    }
}
