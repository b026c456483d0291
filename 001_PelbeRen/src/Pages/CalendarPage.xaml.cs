/*
 * Compiled XAML page whose constructor only loads its markup, setting no binding context.
 */
using SkiaSharp;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelbeRen.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CalendarPage : ContentPage
	{
		public CalendarPage()
		{
			InitializeComponent();
		}
	}
}
