using System;

namespace PelbeRen.Entities
{
    /// <summary>
    /// Rights-validity reply; conDerechoSm is "SI" or "NO". fechaConsulta is stamped by the app
    /// so the service is asked at most once a day.
    /// </summary>
    public class RespuestaVigencia
    {
        public string conDerechoSm { get; set; }
        public DateTime fechaConsulta { get; set; }
    }
}
