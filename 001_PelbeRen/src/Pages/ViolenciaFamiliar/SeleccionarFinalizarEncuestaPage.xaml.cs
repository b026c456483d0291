/*
 * Page whose own code only closes it: its toolbar close item pops it from the navigation stack.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelbeRen.Pages.ViolenciaFamiliar
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SeleccionarFinalizarEncuestaPage : ContentPage
	{
		public SeleccionarFinalizarEncuestaPage ()
		{
			InitializeComponent ();
		}
		#region Eventos
        private void ToolbarItemCerrar_Clicked(object sender, System.EventArgs e)
        {
			// Passing false pops without animation, and the returned task is not awaited.
			Navigation.PopAsync(false);
        }
        #endregion
    }
}
