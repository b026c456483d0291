namespace PelbeRen.Entities
{
    /// <summary>
    /// ARCO lookup reply: an empty descripcion means success, and persona then carries the NSS
    /// assignment id.
    /// </summary>
    public class SinDerArco
    {
        public string descripcion { get; set; }
        public PersonaArco persona { get; set; }
    }

    public class PersonaArco
    {
        public string idAsignacionNss { get; set; }
    }
}
