using System.Collections.Generic;

namespace PelbeRen.Entities
{
    /// <summary>
    /// Whether an NSS is subscribed to the RPCI report; message carries the service's text.
    /// </summary>
    public class RECISuscrito
    {
        public bool suscrito { get; set; }
        public string message { get; set; }
    }

    /// <summary>
    /// Request body for a new RPCI subscription.
    /// </summary>
    public class RECINuevo
    {
        public string nombre { get; set; }
        public string curp { get; set; }
        public string correo { get; set; }
        public string nss { get; set; }
    }

    /// <summary>
    /// The worker's RPCI report; message is set only when the service could not be reached.
    /// </summary>
    public class RECIReporte
    {
        public string message { get; set; }
        public string nombre { get; set; }
        public string apellidoPaterno { get; set; }
        public string apellidoMaterno { get; set; }
        public string nss { get; set; }
        public string curp { get; set; }
        public DatosOriginacion datosOriginacion { get; set; }
        public List<InformacionLaboral> informacionLaboral { get; set; }
    }

    public class DatosOriginacion
    {
        public string fechaEmisionReporte { get; set; }
        public string mesOrigen { get; set; }
        public string anioOrigen { get; set; }
    }

    public class InformacionLaboral
    {
        public string razonSocial { get; set; }
        public string registroPatronal { get; set; }
        public string entidadFederativa { get; set; }
        public string dias { get; set; }
        public string salarioBase { get; set; }
    }

    /// <summary>
    /// RPCI notification reply; the app reads none of its fields.
    /// </summary>
    public class NotificacionRPCI
    {
    }
}
