/*
 * Groups string fields for a person and an address: ids, cp, cveColonia, cveMunicipio, cveEstado,
 * calle, street numbers, correo and idConsultorio.
 */
namespace PelbeRen
{
    public class CambioUMF
    {
        public string idAsignacionNSS { get; set; }
        public string idParentesco { get; set; }
        public string idPersona { get; set; }
        /// <summary>
        /// Because cp is a string, any leading zeros are kept, which a numeric type would drop.
        /// </summary>
        public string cp { get; set; }
        public string cveColonia { get; set; }
        public string cveMunicipio { get; set; }
        public string cveEstado { get; set; }
        public string numExterior { get; set; }
        public string numInterior { get; set; }
        public string calle { get; set; }
        public string correo { get; set; }
        public string idConsultorio { get; set; }
    }
}
