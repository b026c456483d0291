/*
 * An Entry with a bool Valid bindable property, false by default and bound one way. The Valid
 * accessors go through the public isValid field, which starts as ValidProperty. Assigning another
 * property to that field makes Valid read and write that property instead.
 */
using Xamarin.Forms;
namespace PelbeRen.CustomControls
{
    public class ChktEntry : Entry
    {
        public static readonly BindableProperty ValidProperty = BindableProperty.Create("Valid",
                                                                           typeof(bool),
                                                                           typeof(ChktEntry),
                                                                           false,
                                                                           BindingMode.OneWay);

        public BindableProperty isValid = ValidProperty;

        public bool Valid
        {
            get { return (bool)GetValue(isValid); }
            set { SetValue(isValid, value); }
        }
    }
}
