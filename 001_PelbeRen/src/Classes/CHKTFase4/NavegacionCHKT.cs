using PelbeRen.Entities;
using PelbeRen.Interfaces;
using PelbeRen.Pages;
using PelbeRen.Pages.CHKTFase4;
using Xamarin.Forms;

namespace PelbeRen.Classes.CHKTFase4
{
    /// <summary>
    /// Picks the Fase 4 page for the screen the CHKT automaton is on: the saved
    /// pacienteCHKT.posicionEnAutomata.viewActual, so callers save the server's reply first.
    /// Any other screen that brings a questionnaire is shown by the generic questionnaire page
    /// (e.g. "Pregunta Filtro de Alcoholismo"), any other message by the result message page. With
    /// no screen (the flow finished, or no reply) the user goes back home.
    /// </summary>
    public static class NavegacionCHKT
    {
        public static Page Navegacion()
        {
            PacienteChkt pacienteCHKT = DependencyService.Get<ILocalStorage>().ReadLocalData().pacienteCHKT;

            switch (pacienteCHKT?.posicionEnAutomata?.viewActual)
            {
                case "nss_encontrado": return new DerechohabienteCHKTPage();
                case "Cuestionario Registro": return new CuestionarioRegistroPage();
                case "Cuestionario Salud Mental": return new CuestionarioSaludMentalPage();
                case "Cuestionario Tabaquismo": return new CuestionarioTabaquismoPage();
                case "Cuestionario Alcoholismo": return new CuestionarioAlcoholismoPage();
                case "Cuestionario IMC": return new CuestionarioIMCPage();
                case "Mensaje IMC": return new MensajeIMCPage();
                case "Pregunta Embarazo": return new CuestionarioEmbarazadaPage(false);
                case "Pregunta Embarazo Lactancia": return new CuestionarioEmbarazadaPage(true);
                case "Mensaje Ligas": return new MensajeLigasCHKTPage();
                case "Mensaje Resultado": return new MensajeResultadoPage();
                case "Mensajes Resultado": return new MensajesResultadoPage();
            }

            if (pacienteCHKT?.pantalla?.cuestionario != null)
            {
                return new CuestionarioNutricionPage();
            }
            if (pacienteCHKT?.pantalla?.message != null)
            {
                return new MensajeResultadoPage();
            }
            return new HomePage();
        }
    }
}
