using Xamarin.Forms;

namespace PelbeRen.Pages.ViolenciaFamiliar
{
    /// <summary>
    /// Makes a view a toggle tile: a tap flips IsToggled. The rows' Clicked handlers clear every
    /// tile first, and this tap recognizer is added after theirs, so the tapped tile ends up on.
    /// </summary>
    public class ToggleBehavior : Behavior<View>
    {
        public static readonly BindableProperty IsToggledProperty = BindableProperty.Create(
            nameof(IsToggled),
            typeof(bool),
            typeof(ToggleBehavior),
            false,
            BindingMode.TwoWay);

        public bool IsToggled
        {
            get => (bool)GetValue(IsToggledProperty);
            set => SetValue(IsToggledProperty, value);
        }

        readonly TapGestureRecognizer tap = new TapGestureRecognizer();

        public ToggleBehavior()
        {
            tap.Tapped += (s, e) => IsToggled = !IsToggled;
        }

        protected override void OnAttachedTo(View bindable)
        {
            base.OnAttachedTo(bindable);
            bindable.GestureRecognizers.Add(tap);
        }

        protected override void OnDetachingFrom(View bindable)
        {
            bindable.GestureRecognizers.Remove(tap);
            base.OnDetachingFrom(bindable);
        }
    }
}
