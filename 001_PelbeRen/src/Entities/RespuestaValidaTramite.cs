namespace PelbeRen.Entities
{
    /// <summary>
    /// Reply of the clinic-procedure check. Any of the three ids present means the procedure may
    /// go on; idParentesto is spelled as the service sends it.
    /// </summary>
    public class RespuestaValidaTramite
    {
        public string idAsignacionNss { get; set; }
        public string idParentesto { get; set; }
        public string idPersona { get; set; }
        public string description { get; set; }
        public bool status { get; set; }
        public ValidaTramite respuesta { get; set; }
    }

    public class ValidaTramite
    {
        public string mensajeError { get; set; }
        public string codigoError { get; set; }
    }

    /// <summary>
    /// Reply of a clinic assignment or change; a non-empty folio means it was recorded.
    /// </summary>
    public class RespuestaAsignacionUMF
    {
        public string folio { get; set; }
        public string code { get; set; }
        public string description { get; set; }
        public string codigoError { get; set; }
        public string detalleError { get; set; }
        public string errorCode { get; set; }
        public string rasonError { get; set; }
        public bool status { get; set; }
        public AsignacionUMF respuesta { get; set; }
    }

    public class AsignacionUMF
    {
        public string cveError { get; set; }
        public string descripcionError { get; set; }
        public string folio { get; set; }
        public string idParentesco { get; set; }
        public string idPersona { get; set; }
    }
}
