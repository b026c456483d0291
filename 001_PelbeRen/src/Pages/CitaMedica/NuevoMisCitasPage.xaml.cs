using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelbeRen.Pages.CitaMedica
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class NuevoMisCitasPage : TabbedPage
    {
        public NuevoMisCitasPage()
        {
            // The tabs come entirely from the XAML: three empty ContentPages titled Tab 1 to Tab
            // 3.
            InitializeComponent();

            //On this page we'll set up the TabbedPage that has the tabs set
            //and the TabbedPage will contain the ContentPages that will contained
            //in each tab. See xaml for how to set up child pages.
        }
    }
}
