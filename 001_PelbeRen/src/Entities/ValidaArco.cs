/*
 * Holds one person's identity fields, with dates kept as strings, and a nullable int arco; its
 * members are public fields, not properties.
 */
namespace PelbeRen.Entities
{
    public class ValidaArco
    {
        public string? cveCurp;
        public string? nomNombre;
        public string? refApellidoPaterno;
        public string? refApellidoMaterno;
        public string? fecNacimiento;
        public string? numNss;
        public string? desEmail;
        public string? fecBaja;
        public string? fecAlta;
        public int? arco;
    }
}
