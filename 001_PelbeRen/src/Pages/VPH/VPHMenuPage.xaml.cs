/*
 * Menu page whose tap handlers pass a phone link and a PDF web link to the platform launcher, or
 * push the results page onto the navigation stack. The page keeps no state between taps.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.FirebaseAnalytics;
using Xamarin.Essentials;

namespace PelbeRen.Pages.VPH
{
    public partial class VPHMenuPage : ContentPage
    {
        public VPHMenuPage()
        {
            InitializeComponent();
        }

        void LlamarTelefono_Tapped(object sender, EventArgs e)
        {
            // The tel: scheme lets the operating system pick its dialer app for the call.
            Launcher.OpenAsync(new Uri("tel:8005550100"));
        }

        void MakeCall(string number)
        {
            try
            {
                PhoneDialer.Open(number);
            }
            catch (FeatureNotSupportedException)
            {

            }
            catch (Exception)
            {
                // Other error has occurred.
            }
        }

        async void MaterialEducativo_Tapped(object sender, EventArgs e)
        {
            try
            {
                // Any failure to open the link is caught here, so the tap does nothing.
                await Launcher.OpenAsync(new Uri("http://www.salud-digital.example/docs/mujeres/muj-Guia07-folleto-VPH.pdf"));
            }
            catch (Exception)
            {

            }
        }

        async void Resultados_Tapped(object sender, EventArgs e)
        {
            // PushAsync only works when this page sits inside a NavigationPage.
            await Navigation.PushAsync(new ResultadosVPHPage());
        }

    }
}
