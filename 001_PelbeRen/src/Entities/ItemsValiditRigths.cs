/*
 * Data classes for a validity reply. RespuestaValidity carries a nested Validity status, error and
 * validation codes, the holder's personal and unit fields, and a list of Beneficiarios, plus
 * fechaConsulta and recargas. Beneficiarios repeats the personal and unit fields from codigoVal to
 * unidad, without the nested status, the error codes or the two extra values.
 */
using System;
using System.Collections.Generic;

namespace PelbeRen.Entities
{
    public class RespuestaValidity
    {
         /// <summary>
         /// Only the status flag is nested; all other fields sit at the top level.
         /// </summary>
         public Validity? respuesta { get; set; }
        public string? codigoError { get; set; }
        public string? mensajeError { get; set; }
        public string? codigoVal { get; set; }
        public string? mensajeVal { get; set; }
        public string? AgregadoAfiliacion { get; set; }
        public string? AgregadoMedico { get; set; }
        public string? ClavePresupuestal { get; set; }
        public string? Colonia { get; set; }
        public string? ConDerechoInc { get; set; }
        public string? ConDerechoSm { get; set; }
        public string? Consultorio { get; set; }
        public string? Cpid { get; set; }
        public string? Curp { get; set; }
        public string? DhDeleg { get; set; }
        public string? DhIpServer { get; set; }
        public string? DhUMF { get; set; }
        public string? Direccion { get; set; }
        public string? FechaNacimiento { get; set; }
        public string? Idee { get; set; }
        public string? Materno { get; set; }
        public string? Nombre { get; set; }
        public string? Nss { get; set; }
        public string? Paterno { get; set; }
        public string? RegistroPatronal { get; set; }
        public string? Sexo { get; set; }
        public string? Telefono { get; set; }
        public string? TipoPension { get; set; }
        public string? Turno { get; set; }
        public string? VigenteHasta { get; set; }
        public string? IdPersona { get; set; }
        /// <summary>
        /// Nullable list: when it is absent from a payload it stays null, not empty.
        /// </summary>
        public List<Beneficiarios>? beneficiarios { get; set; }
        public string? unidad { get; set; }
        /// <summary>
        /// A non-nullable DateTime, so it is DateTime.MinValue when never set.
        /// </summary>
        public DateTime fechaConsulta { get; set; }
        /// <summary>
        /// Int16 holds -32768 to 32767 and defaults to 0.
        /// </summary>
        public Int16 recargas { get; set; }
    }
    public class Validity
    {
        public bool status { get; set; }
    }
    /// <summary>
    /// Same names and types as the matching RespuestaValidity members, so a beneficiary's data
    /// reads the same way as the holder's.
    /// </summary>
    public class Beneficiarios
    {
        public string? codigoVal { get; set; }
        public string? mensajeVal { get; set; }
        public string? AgregadoAfiliacion { get; set; }
        public string? AgregadoMedico { get; set; }
        public string? ClavePresupuestal { get; set; }
        public string? Colonia { get; set; }
        public string? ConDerechoInc { get; set; }
        public string? ConDerechoSm { get; set; }
        public string? Consultorio { get; set; }
        public string? Cpid { get; set; }
        public string? Curp { get; set; }
        public string? DhDeleg { get; set; }
        public string? DhIpServer { get; set; }
        public string? DhUMF { get; set; }
        public string? Direccion { get; set; }
        public string? FechaNacimiento { get; set; }
        public string? Idee { get; set; }
        public string? Materno { get; set; }
        public string? Nombre { get; set; }
        public string? Nss { get; set; }
        public string? Paterno { get; set; }
        public string? RegistroPatronal { get; set; }
        public string? Sexo { get; set; }
        public string? Telefono { get; set; }
        public string? TipoPension { get; set; }
        public string? Turno { get; set; }
        public string? VigenteHasta { get; set; }
        public string? IdPersona { get; set; }
        public string? unidad { get; set; }
    }
}
