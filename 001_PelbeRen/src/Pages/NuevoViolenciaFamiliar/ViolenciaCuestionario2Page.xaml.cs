using System.Collections.Generic;
using System.Linq;
using PelbeRen.Pages.ViolenciaFamiliar;
using PelbeRen.ViewModels.NuevoViolenciaFamiliar;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelbeRen.Pages.NuevoViolenciaFamiliar
{
    /// <summary>
    /// Second questionnaire: nineteen questions, each answered Nunca, Algunas veces, Varias veces
    /// or Muchas veces. Each question's block carries its IdCuestionario as ClassId and each option
    /// its answer id, so a choice is recorded through the view model's SeleccionarOpcion.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ViolenciaCuestionario2Page : ContentPage
    {
        public ViolenciaCuestionario2Page(List<Encuesta> encuesta)
        {
            InitializeComponent();
            BindingContext = new ViolenciaCuestionario2ViewModel(Navigation, encuesta);
            NavigationPage.SetHasNavigationBar(this, true);
            // The back button is hidden, so leaving this screen goes through Continuar.
            NavigationPage.SetHasBackButton(this, false);
        }

        /// <summary>
        /// A checked option clears the other three of its question and is recorded; unchecking
        /// records nothing.
        /// </summary>
        void Opcion_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            if (!e.Value)
            {
                return;
            }

            var opcion = (CheckBox)sender;
            var pregunta = (StackLayout)opcion.Parent.Parent;

            foreach (var otra in pregunta.Children.OfType<StackLayout>().SelectMany(x => x.Children.OfType<CheckBox>()))
            {
                if (otra != opcion)
                {
                    otra.IsChecked = false;
                }
            }

            if (int.TryParse(pregunta.ClassId, out int idCuestionario))
            {
                var viewModel = (ViolenciaCuestionario2ViewModel)BindingContext;
                int idRespuesta = int.Parse(opcion.ClassId);
                viewModel.SeleccionarOpcion(idCuestionario, viewModel.listRespuestas.First(x => x.Id == idRespuesta).Name, idRespuesta);
            }
        }
    }
}
