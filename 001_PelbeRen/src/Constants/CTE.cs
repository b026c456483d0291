/*
 * Shared static values: two hex color strings, one of which MenuListView uses as its background,
 * and integer codes from -1 to -4 and from 1 to 6. None are const or readonly, so any code can
 * reassign them at run time.
 */
namespace PelbeRen.Constants
{
    public class CTE
    {
        public static string MAIN_COLOR = "#006857";
        public static string ACCENT_COLOR = "#d9caa7";

        public CTE()
        { }

        public static int SIN_COMBO_SELECCIONADO = -1;
        public static int RESPUESTA_VALIDA = -2;
        public static int RESPUESTA_ERROR = -3;
        public static int SIN_RESPUESTA = -4;

        public static int RESPUESTA_SI = 1;
        public static int RESPUESTA_NO = 2;
        public static int RESPUESTA_NUNCA = 3;
        public static int RESPUESTA_ALGUNAS_VECES = 4;
        public static int RESPUESTA_VARIAS_VECES = 5;
        public static int RESPUESTA_MUCHAS_VECES = 6;
    }
}
