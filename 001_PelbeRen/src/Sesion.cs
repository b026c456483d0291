/*
 * Holds session values: CURP, Correo, NSS, the person's name, a remember flag, current and new
 * phone numbers, and a photo both as a MediaFile and as base64 text. Nothing here keeps those two
 * photo forms in sync.
 */
using Plugin.Media.Abstractions;

namespace PelbeRen
{
    public class Sesion
    {
        public string CURP { get; set; }

        public string Correo { get; set; }

        public string NSS { get; set; }

        public string PersonaNombre { get; set; }

        public bool RecordarSesion { get; set; }

        public string numTel { get; set; }

        public string numTelNew { get; set; }

        public MediaFile fotoCarnet { get; set; }

        public string base64Image { get; set; }
    }
}
