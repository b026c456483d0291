/*
 * Page whose continue button closes it without animation, then broadcasts a MessagingCenter
 * message for subscribers to act on.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelbeRen.Pages.ViolenciaFamiliar
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IniciarCuestionario2Page : ContentPage
    {
        public IniciarCuestionario2Page()
        {
            InitializeComponent();
        }

        private async void BotonContinuar_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopAsync(false);
            // Sent only after the pop completes; the string is both sender and message name, so
            // subscribers must subscribe with string as the sender type.
            MessagingCenter.Send("mostrar_cuestionario_violencia_familiar2", "mostrar_cuestionario_violencia_familiar2");
        }
    }
}
