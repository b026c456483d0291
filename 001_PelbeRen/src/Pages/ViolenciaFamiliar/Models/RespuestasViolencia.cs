/*
 * Holds four integer answers R1–R4, four strings L1–L4, a message, an image, a display flag and a
 * nullable severity index. PassData.Instance keeps one shared copy that any code can read or
 * replace.
 */
namespace PelbeRen.Pages.ViolenciaFamiliar.Models
{
    public class RespuestasViolencia
    {
        public int R1 { get; set; }
        public int R2 { get; set; }
        public int R3 { get; set; }
        public int R4 { get; set; }
        public string L1 { get; set; }
        public string L2 { get; set; }
        public string L3 { get; set; }
        public string L4 { get; set; }
        public string Mensaje { get; set; }
        public bool MostrarDatos { get; set; }
        public int? IndiceSeveridad { get; set; }
        public string Imagen { get; set; }
    }

    public static class PassData
    {
        public static RespuestasViolencia Instance { get; set; }
    }
}
