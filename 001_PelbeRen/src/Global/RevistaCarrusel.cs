/*
 * Row type for a SQLite table keyed by an auto-incremented Id.
 */
using SQLite;

namespace PelbeRen.Global
{
    public class RevistaCarrusel
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        public string url { get; set; }
        public int idImagen { get; set; }
        public string imgOut { get; set; }

    }
}
