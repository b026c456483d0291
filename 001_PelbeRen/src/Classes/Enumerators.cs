namespace PelbeRen.Classes
{
    /// <summary>
    /// CHKT states: where the patient's notifications stand, in the order of the check-up.
    /// </summary>
    public static class Enumerators
    {
        public enum NotificacionStatusEnum
        {
            StatusInicial, PrimeraVisita, ProgramarCitaLaboratorio, CitaLaboratorio, SegundaVisita, ProgramarCitaMedico, CitaMedico
        }

        public enum PacienteStatusEnum { StatusInicial }
    }
}
