/*
 * Holds four strings, Id, Name, Month and Dia, which the constructor sets together as given, with
 * no parsing or checks.
 */
namespace PelbeRen
{
    public class CalendarItem
    {
        public CalendarItem(string id, string name, string month, string dia)
        {
            Id = id;
            Name = name;
            Month = month;
            Dia = dia;
        }

        public string Id { get; set; }
        public string Name { get; set; }
        public string Month { get; set; }
        public string Dia { get; set; }
    }
}
