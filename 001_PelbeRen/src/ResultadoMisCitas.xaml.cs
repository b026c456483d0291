/*
 * Shows one appointment. The constructor binds a MisCitasResultadoViewModel built from the page's
 * Navigation, the MisCitasItem, the titular flag, the login mode and the shared UserDialogs
 * instance. Three tap handlers wired in XAML pass the user's taps on to the view model's
 * CorreoCommand, CalendarCommand and CancelarCommand. These handlers depend on BindingContext
 * still being that view model type.
 */
using System;
using PelbeRen.Classes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelbeRen
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ResultadoMisCitas : ContentPage
    {
        #region CONSTRUCTORS

        public ResultadoMisCitas(MisCitasItem citas, bool titular, AppEnumerators.ModoLogin modo)
        {
            InitializeComponent();
            this.BindingContext = new MisCitasResultadoViewModel(this.Navigation, citas, titular, modo, Acr.UserDialogs.UserDialogs.Instance);

            // Sets the back button text for pages pushed on top of this one.
            NavigationPage.SetBackButtonTitle(this, "Atrás");
            this.Appearing += (object sender, EventArgs e) =>
            {

            };
        }
        #endregion

        /// <summary>
        /// Passes the tap's EventArgs straight to Execute without calling CanExecute first. If
        /// BindingContext has been replaced with another type, the "as" cast yields null and this
        /// line throws.
        /// </summary>
        public void OnTapGestureRecognizerTapped(object obj, EventArgs args)
        {
            (BindingContext as MisCitasResultadoViewModel).CorreoCommand.Execute(args);
        }
        public void OnTapGestureRecognizerTappedCalendar(object obj, EventArgs args)
        {
            (BindingContext as MisCitasResultadoViewModel).CalendarCommand.Execute(args);
        }

        public void OnTapGestureRecognizerTappedCancel(object obj, EventArgs args)
        {
            (BindingContext as MisCitasResultadoViewModel).CancelarCommand.Execute(args);
        }
    }
}
