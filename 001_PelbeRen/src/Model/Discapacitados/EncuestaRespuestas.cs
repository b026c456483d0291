/*
 * One answer row; FactoryModelo sets Id to the owning survey's Id.
 */
namespace PelbeRen.Model.Discapacitados
{
    public class EncuestaRespuestas
    {
        public int Id { get; set; }
        public short Pregunta { get; set; }
        public short TipoDificultad { get; set; }
        public short OrigenDificultad { get; set; }
    }
}
