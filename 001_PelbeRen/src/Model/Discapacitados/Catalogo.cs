/*
 * Pairs a numeric Id with its Descripcion text.
 */
namespace PelbeRen.Model.Discapacitados
{
    public class Catalogo
    {
        public int Id { get; set; }
        public string Descripcion { get; set; }
    }
}
