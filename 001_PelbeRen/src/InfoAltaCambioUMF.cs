/*
 * Carries one change-of-UMF request across several steps: the address and id fields of CambioUMF,
 * plus display data such as NSS, current and new UMF name and address, the person's names, CURP,
 * fecnac and sexo. All text values are strings; string and String are the same type here.
 */
using System;

namespace PelbeRen
{
    public class InfoAltaCambioUMF
    {
        public string cp { get; set; }
        public string cveColonia { get; set; }
        public string cveMunicipio { get; set; }
        public string cveEstado { get; set; }
        public string numExterior { get; set; }
        public string numInterior { get; set; }
        public string calle { get; set; }
        public String NSS { get; set; }
        public String UMFActualNombre { get; set; }
        public String UMFActualDireccion { get; set; }
        public String PersonaNombre { get; set; }
        public String CURP { get; set; }
        public String correo { get; set; }
        public String idParentesco { get; set; }
        public String idPersona { get; set; }
        public String idAsignacionNSS { get; set; }
        public string idConsultorio { get; set; }
        /// <summary>
        /// The login mode uses the ModoLogin enum, so it accepts only that enum's values, unlike
        /// the string fields around it.
        /// </summary>
        public Classes.AppEnumerators.ModoLogin modoLogin { get; set; }
        /// <summary>
        /// tipoTramite and Tramite are set separately, and nothing here keeps the number and the
        /// text consistent with each other.
        /// </summary>
        public int tipoTramite { get; set; }
        public string Tramite { get; set; }
        public string UMFNuevaClave { get; set; }
        public string UMFNuevaNombre { get; set; }
        public string UMFNuevaDireccion { get; set; }
        public string nombre { get; set; }
        public string primerApellido { get; set; }
        public string segundoApellido { get; set; }
        public string fecnac { get; set; }
        public string sexo { get; set; }
    }
}
