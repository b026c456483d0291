/*
 * Shows a date-picking calendar bound to a FechaAgendarCitaViewModel, with "es-MX" culture so its
 * dates use Mexican Spanish formatting.
 */
using System.Globalization;
using PelbeRen.ViewModels.CitaMedica;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelbeRen.Pages.CitaMedica
{
    public partial class FechaCitaPage : ContentPage
    {
        public FechaCitaPage(Classes.AppEnumerators.Acceso acceso)
        {
            InitializeComponent();
            BindingContext = new FechaAgendarCitaViewModel(Navigation,acceso);
            // Sets the back-button text shown on pages pushed after this one.
            NavigationPage.SetBackButtonTitle(this, "Atrás");
            fechaCalendar.Culture = new CultureInfo("es-MX");
        }
    }
}
