/*
 * Resource dictionary whose XAML-declared resources are loaded by InitializeComponent when it is
 * constructed.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelbeRen.Styles
{
    public partial class DarkTheme : ResourceDictionary
    {
        public DarkTheme() => InitializeComponent();
    }
}
