namespace PelbeRen.Entities
{
    /// <summary>
    /// Contributed-weeks report; reporte is the PDF as Base64 text.
    /// </summary>
    public class SemanasCotizadas
    {
        public int totalSemanas { get; set; }
        public string reporte { get; set; }
        public string mensaje { get; set; }
    }

    /// <summary>
    /// Request body for the contributed-weeks report.
    /// </summary>
    public class EntitySemanasCotizadas
    {
        public string nss { get; set; }
        public string curp { get; set; }
        public string correo { get; set; }
        public bool conDetalle { get; set; }
    }

    public class ResToken
    {
        public string token { get; set; }
    }

    /// <summary>
    /// Reply of both the token request and the report request; clave "00" means the report was
    /// sent.
    /// </summary>
    public class RespuestaSemanas
    {
        public string token { get; set; }
        public string clave { get; set; }
        public string mensaje { get; set; }
    }
}
