/*
 * Shows the magazine carousel, bound to one RevistaViewModel kept in a field so the carousel
 * handler can reach it. When the current item changes, the first selected ModeloRevista goes to
 * the view model's Pdf method.
 */
using PelbeRen.ViewModels.Revista;
using System;
using PelbeRen.Model.Revista;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using ScrollView = Xamarin.Forms.ScrollView;

namespace PelbeRen.Pages.Revista
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RevistaPage : ContentPage
    {
        RevistaViewModel _revistaViewModel;

        public RevistaPage()
        {
            InitializeComponent();

            _revistaViewModel = new RevistaViewModel(Navigation);
            BindingContext = _revistaViewModel;
        }


        void CarouselView_CurrentItemChanged(System.Object sender, Xamarin.Forms.SelectionChangedEventArgs e)
        {
            // An empty selection or an item of another type yields null, so Pdf is not called.
            var item = e.CurrentSelection.Count > 0 ? e.CurrentSelection[0] as ModeloRevista : null;

            if (item != null)
            {
                _revistaViewModel.Pdf(item);
            }
        }

    }
}
