namespace PelbeRen.Interfaces
{
    /// <summary>The platform's calendar: adds an appointment as an event.</summary>
    public interface iAgendaEvento
    {
        void Agendar(string fechaHora, string titulo, string descripcion);
    }
}
