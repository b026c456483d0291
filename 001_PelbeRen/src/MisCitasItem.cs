/*
 * Holds the display data for one appointment as strings: patient, time, consultorio, UMF, day and
 * month, NSS, ids, name parts, correo and modulo. Everything is assigned once in the constructor,
 * with no checks.
 */
namespace PelbeRen
{
    public class MisCitasItem
    {
        /// <summary>
        /// The parameter order differs from the property order: hora comes before consultorio, and
        /// dia before mes, which is stored in Month. All fifteen parameters are strings, so passing
        /// two of them in the wrong order still compiles and silently swaps values. Named arguments
        /// avoid this.
        /// </summary>
        public MisCitasItem(string paciente, string hora, string consultorio, string umf, string dia, string mes, string nss, string idCita, string cvePresupuestal, string spac, string nombre, string paterno, string materno
            , string correo, string modulo)
        {
            Paciente = paciente;
            Consultorio = consultorio;
            Hora = hora;
            UMF = umf;
            Month = mes;
            Dia = dia;
            NSS = nss;
            IdCita = idCita;
            CvePresupuestal = cvePresupuestal;
            SPac = spac;
            this.Nombre = nombre;
            Paterno = paterno;
            Materno = materno;
            Correo = correo;
            Modulo = modulo;
        }

        public string Paciente { get; set; }
        public string Consultorio { get; set; }
        public string Hora { get; set; }
        public string UMF { get; set; }
        public string Month { get; set; }
        public string Dia { get; set; }
        public string NSS { get; set; }
        public string IdCita { get; set; }
        public string CvePresupuestal { get; set; }
        public string SPac { get; set; }
        public string Nombre { get; set; }
        public string Paterno { get; set; }
        public string Materno { get; set; }

        public string Correo { get; set; }

        public string Modulo { get; set; }
    }
}
