namespace PelbeRen.Entities
{
    /// <summary>
    /// App version check. respuesta starts as an empty DetalleVersion because the connection
    /// failure path writes into it on a new instance.
    /// </summary>
    public class RespuestaVersion
    {
        public DetalleVersion respuesta { get; set; } = new DetalleVersion();
        public bool status { get; set; }
    }

    public class DetalleVersion
    {
        public string codigo { get; set; }
        public string descripcion { get; set; }
    }
}
