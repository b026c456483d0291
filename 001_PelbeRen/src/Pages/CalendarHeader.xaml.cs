/*
 * Declares a DataTemplate whose layout comes from its compiled XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace PelbeRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CalendarHeader : DataTemplate
    {
		public CalendarHeader ()
		{
			// Applies the XAML markup; without this call the template stays unbuilt.
			InitializeComponent ();
        }
	}
}
