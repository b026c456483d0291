/*
 * idFuncionalidad is nullable, so a missing id stays null instead of 0.
 */
namespace PelbeRen.Model.RevistaCarrusel
{
    public class funcionalidadDto
    {
        public int? idFuncionalidad { get; set; }
        public string nombreFuncionalidad { get; set; }
    }
}
