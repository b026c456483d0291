using Xamarin.Forms;
namespace PelbeRen.CustomControls
{
    public class ChktEntry : Entry
    {
        /// <summary>
        /// Defaults to false and binds one-way, so a bound source sets Valid but changes are not
        /// written back.
        /// </summary>
        public BindableProperty isValid = BindableProperty.Create("Valid",
                                                                           typeof(bool),
                                                                           typeof(ChktEntry),
                                                                           false,
                                                                           BindingMode.OneWay);

        public bool Valid
        {
            get { return (bool)GetValue(isValid); }
            set { SetValue(isValid, value); }
        }
    }
}
