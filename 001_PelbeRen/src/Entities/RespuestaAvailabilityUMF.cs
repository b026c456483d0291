using System.Collections.Generic;

namespace PelbeRen.Entities
{
    /// <summary>
    /// Free appointment slots; codigoError "0" or an unwrapped body means success.
    /// </summary>
    public class RespuestaAvailabilityUMF
    {
        public string codigoError { get; set; }
        public string mensajeError { get; set; }
        public bool status { get; set; }
        public Availability respuesta { get; set; }
        public List<ItemsAvailability> listaDisponibles { get; set; }
    }

    public class Availability
    {
        public string codigoError { get; set; }
        public string descripcion { get; set; }
    }

    /// <summary>
    /// Reply of booking an appointment; consultorio is the room the booking was given.
    /// </summary>
    public class RespuestaAppointmentUMF
    {
        public string codigoError { get; set; }
        public string mensajeError { get; set; }
        public string consultorio { get; set; }
        public bool status { get; set; }
        public Appointment respuesta { get; set; }
    }

    public class Appointment
    {
        public string codigoError { get; set; }
        public string descripcion { get; set; }
    }
}
