/*
 * Holds three strings, Servicio, Horario and Telefono, which the constructor assigns in that
 * order.
 */
namespace PelbeRen
{
    public class ServiciosItem
    {
        public ServiciosItem(string servicio, string horario, string telefono)
        {
            Servicio = servicio;
            Horario = horario;
            Telefono = telefono;
        }

        public string Servicio { get; set; }
        public string Horario { get; set; }
        public string Telefono { get; set; }
    }
}
