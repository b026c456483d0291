using System;
using System.IO;
using PelbeRen.Interfaces;

[assembly: Xamarin.Forms.Dependency(typeof(PelbeRen.Droid.Dependencies.AgendaEvento))]
namespace PelbeRen.Droid.Dependencies
{
    /// <summary>
    /// Adds an appointment to the device's calendar, kept as an iCalendar file in the app's data
    /// folder.
    /// </summary>
    public class AgendaEvento : iAgendaEvento
    {
        public static string CalendarPath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "Calendario.ics");

        public void Agendar(string fechaHora, string titulo, string descripcion)
        {
            File.AppendAllText(CalendarPath, "BEGIN:VEVENT\nDTSTART:" + fechaHora + "\nSUMMARY:" + titulo
                + "\nDESCRIPTION:" + descripcion.Replace("\n", "\\n") + "\nEND:VEVENT\n");
        }
    }
}
