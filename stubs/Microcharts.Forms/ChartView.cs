// Stand-in for Microcharts.Forms (not served by any registry here): only the members the app calls.
// ChartView is a plain view holding its chart; nothing is drawn.
using Xamarin.Forms;

namespace Microcharts.Forms
{
    public class ChartView : View
    {
        public static readonly BindableProperty ChartProperty =
            BindableProperty.Create(nameof(Chart), typeof(Chart), typeof(ChartView));

        public Chart Chart
        {
            get => (Chart)GetValue(ChartProperty);
            set => SetValue(ChartProperty, value);
        }
    }
}
