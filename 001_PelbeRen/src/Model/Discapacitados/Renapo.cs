/*
 * codigo, descripcion and estatus strings, plus a PersonaRenapo in persona.
 */
namespace PelbeRen.Model.Discapacitados
{
    public class Renapo
    {
        public string codigo {get; set;}
        public string descripcion {get; set;}
        public string estatus {get; set;}
        public PersonaRenapo persona { get; set; }
    }
}
