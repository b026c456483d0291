/*
 * Holds email-sending data. DatosCorreoNSS and DatosCorreoVigencia share tipoEnvio, contacto and
 * curp, and the Vigencia variant adds nss. EnvioCorreo nests a CorreoDetalle under respuesta.
 * EnvioCorreoCitaMedica and EnvioCorreoVigencia carry codes, messages or descriptions.
 */
namespace PelbeRen
{
    public class EnvioCorreo
    {
        public CorreoDetalle respuesta { get; set; }
        public bool status { get; set; }
        public string code { get; set; }
        public string description { get; set; }

    }
    public class CorreoDetalle
    {
        public string descripcion { get; set; }
        public string estatus { get; set; }
    }
    public class DatosCorreoNSS
    {
        public string tipoEnvio { get; set; }
        public string contacto { get; set; }
        public string curp { get; set; }
    }
    public class DatosCorreoVigencia
    {
        public string tipoEnvio { get; set; }
        public string contacto { get; set; }
        public string curp { get; set; }
        public string nss { get; set; }
    }
    public class EnvioCorreoCitaMedica
    {
        public string codigo { get; set; }
        public string mensaje { get; set; }
        public bool status { get; set; }
    }
    /// <summary>
    /// Has both codigo/descripcion and code/description, so a reader may need to check both pairs
    /// to find whichever one was filled.
    /// </summary>
    public class EnvioCorreoVigencia
    {
        public string codigo { get; set; }
        public string descripcion { get; set; }
        public string code { get; set; }
        public string description { get; set; }
    }
}
