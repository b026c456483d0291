using System.Linq;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace PelbeRen.Behaviors
{
    /// <summary>Cuts the entry's text to MaxLength characters.</summary>
    public class MaxLengthValidator : Behavior<Entry>
    {
        public int MaxLength { get; set; }

        protected override void OnAttachedTo(Entry entry) => entry.TextChanged += OnTextChanged;
        protected override void OnDetachingFrom(Entry entry) => entry.TextChanged -= OnTextChanged;

        void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            if (e.NewTextValue != null && e.NewTextValue.Length > MaxLength)
                ((Entry)sender).Text = e.NewTextValue.Substring(0, MaxLength);
        }
    }

    /// <summary>Shows the entry's text in red while it does not match the pattern.</summary>
    public abstract class PatternValidatorBehavior : Behavior<Entry>
    {
        protected abstract bool IsValid(string text);

        protected override void OnAttachedTo(Entry entry) => entry.TextChanged += OnTextChanged;
        protected override void OnDetachingFrom(Entry entry) => entry.TextChanged -= OnTextChanged;

        void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            ((Entry)sender).TextColor = string.IsNullOrEmpty(e.NewTextValue) || IsValid(e.NewTextValue) ? Color.Black : Color.Red;
        }
    }

    /// <summary>A CURP: four letters, birth date yyMMdd, sex, state, three consonants and two characters.</summary>
    public class CURPValidatorBehavior : PatternValidatorBehavior
    {
        protected override bool IsValid(string text) => Regex.IsMatch(text.ToUpper(), @"^[A-Z]{4}\d{6}[HM][A-Z]{5}[A-Z0-9]\d$");
    }

    public class EmailValidatorBehavior : PatternValidatorBehavior
    {
        protected override bool IsValid(string text) => Regex.IsMatch(text, @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
    }

    /// <summary>A postal code: digits only.</summary>
    public class NumberCpValidatorBehavior : PatternValidatorBehavior
    {
        protected override bool IsValid(string text) => text.All(char.IsDigit);
    }
}
