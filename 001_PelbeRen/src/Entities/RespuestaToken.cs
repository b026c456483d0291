namespace PelbeRen.Entities
{
    /// <summary>
    /// Reply of the SMS code request; both identificador and token present means success.
    /// </summary>
    public class RespuestaToken
    {
        public string identificador { get; set; }
        public string token { get; set; }
        public bool status { get; set; }
    }

    /// <summary>
    /// Request body for the SMS code; the member names are the JSON keys.
    /// </summary>
    public class PeticionToken
    {
        public string identificador { get; set; }
        public string tipoIdentificador { get; set; }
        public string aplicacionOrigen { get; set; }
        public string tipoAplicacion { get; set; }
    }
}
