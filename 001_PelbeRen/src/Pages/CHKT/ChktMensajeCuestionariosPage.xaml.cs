/*
 * Page that passes a home flag and five ChktPacienteCuestionarioL values, in argument order, to a
 * new ChktMensajeCuestionariosPageViewModel along with its Navigation, and binds that view model
 * as its context.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FFImageLoading;
using PelbeRen.Entities;
using PelbeRen.Interfaces;
using PelbeRen.ViewModels.CHKT;

namespace PelbeRen.Pages.CHKT
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChktMensajeCuestionariosPage : ContentPage
    {
       

        public ChktMensajeCuestionariosPage(bool home, ChktPacienteCuestionarioL pcd, ChktPacienteCuestionarioL pch, ChktPacienteCuestionarioL pccm, ChktPacienteCuestionarioL pccp, ChktPacienteCuestionarioL cccr)
        {
			InitializeComponent ();
            BindingContext = new ChktMensajeCuestionariosPageViewModel(Navigation, home, pcd, pch, pccm, pccp, cccr);
           
        }
    } 


    
}
