/*
 * Flat record of a family group member's affiliation data, carried in Encuesta.GrupoFamiliar and
 * copied there from the view model. Every field is a string except codigoError, which is an int,
 * so FechaNacimiento and VigenteHasta need explicit parsing for any date handling.
 */
namespace PelbeRen.Model.Discapacitados
{
    public class GrupoFamiliar
    {
        public string type {get; set;}
        public int codigoError {get; set;}
        public string mensajeError {get; set;}

        public string AgregadoAfiliacion {get; set;}
        public string AgregadoMedico {get; set;}
        public string ClavePresupuestal {get; set;}
        public string Colonia {get; set;}
        public string ConDerechoInc {get; set;}
        public string ConDerechoSm {get; set;}
        public string Consultorio {get; set;}
        public string Cpid {get; set;}
        public string Curp {get; set;}
        public string DhDeleg {get; set;}
        public string DhIpServer {get; set;}
        public string DhUMF {get; set;}
        /// <summary>
        /// Stored as text; Encuesta.FechaNacimiento is parsed from the view model, not taken from
        /// here.
        /// </summary>
        public string FechaNacimiento {get; set;}
        public string Idee {get; set;}
        public string Materno {get; set;}
        public string Nombre {get; set;}
        public string Nss {get; set;}
        public string Paterno {get; set;}
        public string RegistroPatronal {get; set;}
        public string Sexo {get; set;}
        public string Telefono {get; set;}
        public string TipoPension {get; set;}
        public string Turno {get; set;}
        public string VigenteHasta {get; set;}
        public string IdPersona {get; set;}
        public string Unidad { get; set; }
    }
}
