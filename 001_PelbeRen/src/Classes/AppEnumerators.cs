namespace PelbeRen.Classes
{
    /// <summary>
    /// The app's shared enumerations: which module a login serves, how a module was entered, the
    /// page state and the clinic operations (their values are the tipoTramite codes).
    /// </summary>
    public static class AppEnumerators
    {
        public enum ModoLogin
        {
            MisCitas, AltaCambioClinica, ObtenConsultaNSS, AgendarCita, ConsultaVigencia, RPCI, CitaDental,
            ViolenciaFamiliar, SemanasCotizadas, NoDerechohabiencia, Carnet, Tramita, MisCitasNSS, AgendarCitaNSS
        }

        public enum Acceso { Normal, estomatologia, CHKT, Carnet, drive }

        public enum PageStateEnum { Processing, Waiting }

        public enum OperationEnum { ActualizarUMF = 36, DSSIFAlta = 44 }
    }
}
