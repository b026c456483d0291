using PelbeRen.ViewModels.InstalacionesDRARONO;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelbeRen.Pages.InstalacionesDRARONO
{
    /// <summary>
    /// Facilities map. acceso names the entry that opened it: "" (map and filter), "CI" (Código
    /// infarto) or "COVID".
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InstalacionesPage : ContentPage
    {
        public InstalacionesPage(string acceso)
        {
            InitializeComponent();
            BindingContext = new InstalacionesPageViewModel(this, Navigation);
        }
    }
}
