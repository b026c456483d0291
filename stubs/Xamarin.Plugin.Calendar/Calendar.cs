// Stand-in for Xamarin.Plugin.Calendar (not served by any registry here): only the members the app
// uses (CalendarPage.xaml, the header template CalendarHeader.xaml, FechaCitaPage). Calendar is a
// plain view holding the selected date and the month it shows; nothing is drawn.
using System;
using System.Globalization;
using System.Windows.Input;
using Xamarin.Forms;

namespace Xamarin.Plugin.Calendar.Controls
{
    public class Calendar : View
    {
        /// <summary>
        /// In this stub MinimumDate and MaximumDate are only stored and are never compared with
        /// SelectedDate or the month shown, whereas the plugin's calendar disables days outside
        /// that range.
        /// </summary>
        public static readonly BindableProperty MinimumDateProperty =
            BindableProperty.Create(nameof(MinimumDate), typeof(DateTime), typeof(Calendar), DateTime.MinValue);

        public static readonly BindableProperty MaximumDateProperty =
            BindableProperty.Create(nameof(MaximumDate), typeof(DateTime), typeof(Calendar), DateTime.MaxValue);

        public static readonly BindableProperty SelectedDateProperty =
            BindableProperty.Create(nameof(SelectedDate), typeof(DateTime), typeof(Calendar), DateTime.Today, BindingMode.TwoWay,
                propertyChanged: (b, o, n) => ((Calendar)b).ShowMonth((DateTime)n));

        public static readonly BindableProperty DaysTitleColorProperty =
            BindableProperty.Create(nameof(DaysTitleColor), typeof(Color), typeof(Calendar), Color.Default);

        public static readonly BindableProperty SelectedTodayTextColorProperty =
            BindableProperty.Create(nameof(SelectedTodayTextColor), typeof(Color), typeof(Calendar), Color.Default);

        public static readonly BindableProperty ShowMonthPickerProperty =
            BindableProperty.Create(nameof(ShowMonthPicker), typeof(bool), typeof(Calendar), true);

        DateTime shownMonth;
        CultureInfo culture = CultureInfo.CurrentCulture;

        public Calendar()
        {
            PrevMonthCommand = new Command(() => ShowMonth(shownMonth.AddMonths(-1)));
            NextMonthCommand = new Command(() => ShowMonth(shownMonth.AddMonths(1)));
            ShowMonth(SelectedDate);
        }

        public DateTime MinimumDate
        {
            get => (DateTime)GetValue(MinimumDateProperty);
            set => SetValue(MinimumDateProperty, value);
        }

        public DateTime MaximumDate
        {
            get => (DateTime)GetValue(MaximumDateProperty);
            set => SetValue(MaximumDateProperty, value);
        }

        public DateTime SelectedDate
        {
            get => (DateTime)GetValue(SelectedDateProperty);
            set => SetValue(SelectedDateProperty, value);
        }

        public Color DaysTitleColor
        {
            get => (Color)GetValue(DaysTitleColorProperty);
            set => SetValue(DaysTitleColorProperty, value);
        }

        public Color SelectedTodayTextColor
        {
            get => (Color)GetValue(SelectedTodayTextColorProperty);
            set => SetValue(SelectedTodayTextColorProperty, value);
        }

        public bool ShowMonthPicker
        {
            get => (bool)GetValue(ShowMonthPickerProperty);
            set => SetValue(ShowMonthPickerProperty, value);
        }

        /// <summary>Names the months in MonthText.</summary>
        public CultureInfo Culture
        {
            get => culture;
            set { culture = value; OnPropertyChanged(nameof(MonthText)); }
        }

        /// <summary>The name of the month shown, in Culture.</summary>
        public string MonthText => culture.DateTimeFormat.GetMonthName(shownMonth.Month);

        /// <summary>The year of the month shown.</summary>
        public int Year => shownMonth.Year;

        public ICommand PrevMonthCommand { get; }
        public ICommand NextMonthCommand { get; }

        void ShowMonth(DateTime day)
        {
            shownMonth = new DateTime(day.Year, day.Month, 1);
            OnPropertyChanged(nameof(MonthText));
            OnPropertyChanged(nameof(Year));
        }
    }
}
