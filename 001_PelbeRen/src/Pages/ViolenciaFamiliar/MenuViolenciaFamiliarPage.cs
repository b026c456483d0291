using PelbeRen.Classes;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelbeRen.Pages.ViolenciaFamiliar
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuViolenciaFamiliarPage : ContentPage
    {
        public MenuViolenciaFamiliarPage()
        {
            InitializeComponent();
            IniciarEncuestaTapGestures();
        }

        private void IniciarEncuestaTapGestures()
        {
            //Tap en grid
            var tapGestureRecognizerIniciarEncuesta = new TapGestureRecognizer();
            // Popping first returns to the list page, so the central violence page that receives
            // the message can then push the chosen screen. Sending the message before the pop
            // would push onto this menu, and the pop would then remove that screen.
            tapGestureRecognizerIniciarEncuesta.Tapped += async (s, e) =>
            {
                //al regresar -> <- hacer Pop para regresar a la página de la lista
                await Navigation.PopAsync(false);
                //Enviar el mensaje de la opción a la página central de las violencias
                MessagingCenter.Send<string>("violencia_familiar_inciar_encuesta_page", "violencia_familiar_inciar_encuesta_page");
            };
            gridIniciarEncuesta.GestureRecognizers.Add(tapGestureRecognizerIniciarEncuesta);

            //Tap en grid
            var tapGestureRecognizerAsistenciaPorChat = new TapGestureRecognizer();
            tapGestureRecognizerAsistenciaPorChat.Tapped += async (s, e) =>
            {
                // A failure to open the browser is swallowed, so the tap then does nothing and the
                // user sees no error.
                try
                {
                    // Launch the specified URL in the system browser.
                    await Launcher.OpenAsync(new Uri("https://203.0.113.10/Chat_Yo_Decido/"));
                }
                catch (Exception ex)
                {
                    
                }
            };
            gridAsistenciaPorChat.GestureRecognizers.Add(tapGestureRecognizerAsistenciaPorChat);

            //Tap en grid
            var tapGestureRecognizerDirectorioCentrosAyuda = new TapGestureRecognizer();
            // Same order as the survey option: pop first, then send the directory message to the
            // central page.
            tapGestureRecognizerDirectorioCentrosAyuda.Tapped += async (s, e) =>
            {
                //al regresar -> <- hacer Pop para regresar a la página de la lista
                await Navigation.PopAsync(false);
                //Enviar el mensaje de la opción a la página central de las violencias
                MessagingCenter.Send<string>("violencia_familiar_directorio_centros_ayuda", "violencia_familiar_directorio_centros_ayuda");
            };
            gridDirectorioCentrosAyuda.GestureRecognizers.Add(tapGestureRecognizerDirectorioCentrosAyuda);

            //Tap en grid
            var tapGestureRecognizerLlamar911 = new TapGestureRecognizer();
            // The returned task is not awaited, so any failure to open the dialer goes unobserved
            // and the user sees nothing.
            tapGestureRecognizerLlamar911.Tapped += (s, e) =>
            {
                Launcher.OpenAsync(new Uri("tel:911"));
            };
            gridLlamar911.GestureRecognizers.Add(tapGestureRecognizerLlamar911);
        }

        private async void ToolbarItemCerrar_Clicked(object sender, EventArgs e)
        {
            // HomePage2 is pushed before the stack is cleared, so the navigation stack never
            // becomes empty while pages are removed.
            await Navigation.PushAsync(new HomePage2());
            GarbagePageCollector.RemoveAllPages(Navigation);
        }

        /// <summary>
        /// Errors from the dialer, including devices without phone support, are caught and ignored.
        /// </summary>
        private void MakeCall(string number)
        {
            try
            {
                PhoneDialer.Open(number);
            }
            catch (FeatureNotSupportedException ex)
            {
                // Phone Dialer is not supported on this device.
            }
            catch (Exception ex)
            {
                // Other error has occurred.
            }
        }
    }
}
