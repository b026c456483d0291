/*
 * Row type for a SQLite table of carousel entries, which SqliteHelpers creates, inserts, lists and
 * clears.
 */
using SQLite;

namespace PelbeRen.Global
{
    public class Magazine_Carousel
    {
        /// <summary>
        /// SQLite assigns Id on insert, so a new row can leave it at 0.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public string url { get; set; }
        public string imgOut { get; set; }
        public int idCarrusel { get; set; }
        public int idImagen { get; set; }
        public string NombredeFuncionalidad { get; set; }
        public string day { get; set; }



    }
}
