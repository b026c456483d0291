/*
 * Shows the time slots for a chosen date, building a ResultadoFechaCitaViewModel from the date
 * string, access value and UMF availability response. Either selection handler forwards to the
 * same HoraCommand.
 */
using System;
using System.Collections.Generic;
using Plugin.FirebaseAnalytics;
using PelbeRen.ViewModels.CitaMedica;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelbeRen.Pages.CitaMedica
{
    public partial class ResultadoFechaCitaPage : ContentPage
    {
        public ResultadoFechaCitaPage(string Fecha, Classes.AppEnumerators.Acceso acceso, Entities.RespuestaAvailabilityUMF disponibilidad)
        {

            InitializeComponent();
            BindingContext = new ResultadoFechaCitaViewModel(Navigation, Fecha, acceso, disponibilidad);
            NavigationPage.SetBackButtonTitle(this, "Atrás");
            this.Appearing += (sender, e) =>
            {

            };
        }

        void SelectedItem(object obj, SelectedItemChangedEventArgs e)
        {
            var vm = BindingContext as ResultadoFechaCitaViewModel;
            // A ListView selection passes one item object as the command parameter.
            vm.HoraCommand.Execute(e.SelectedItem);
        }

        public void CollectionView_SelectionChanged(System.Object sender, Xamarin.Forms.SelectionChangedEventArgs e)
        {
            var vm = BindingContext as ResultadoFechaCitaViewModel;
            // A CollectionView selection passes the whole CurrentSelection list instead, so
            // HoraCommand receives a different parameter shape depending on which control raised
            // it.
            vm.HoraCommand.Execute((IReadOnlyList<object>)e.CurrentSelection);
        }
    }
}
