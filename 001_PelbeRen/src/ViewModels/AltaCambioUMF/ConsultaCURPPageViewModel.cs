/*
 * Backs a page with one bindable string, Variable, and a NextPageCommand. Construction records a
 * Login screen view in analytics, then keeps the navigation object and reads the AppModel from
 * local storage.
 */
using System.Collections.Generic;
using System.Windows.Input;
using PelbeRen.Interfaces;
using PelbeRen.Classes;
using PelbeRen.Entities;
using Plugin.FirebaseAnalytics;
using Xamarin.Forms;

namespace PelbeRen.ViewModels.AltaCambioUMF
{
    public class ConsultaCURPPageViewModel : ObservableObject
    {
        INavigation _navigation;
        ILocalStorage _localStorage;
        private AppModel _appModel;
        #region Attributes
        private string m_Variable = string.Empty;
        #endregion

        #region Commands
        public ICommand NextPageCommand { get; set; }
        #endregion

        #region Observables
        /// <summary>
        /// Raises PropertyChanged on every set, even when the value has not changed.
        /// </summary>
        public string Variable
        {
            get => m_Variable;
            set
            {
                m_Variable = value;
                OnPropertyChanged(nameof(Variable));
            }
        }
        #endregion
        #region Constructor
        /// <summary>
        /// Analytics runs before Setup, through IAnalyticsService (skipped when none is registered)
        /// and through Firebase with a SelectContent event.
        /// </summary>
        public ConsultaCURPPageViewModel(INavigation navigation)
        {
            var analyticsService = DependencyService.Get<IAnalyticsService>();
            analyticsService?.LogEvent("Login");
            CrossFirebaseAnalytics.Current.SetCurrentScreen($"Login", "Page");
            var parameters = new Dictionary<string, object>
            {
                [ParameterName.ItemId] = 2,
                [ParameterName.ItemName] = "Login"
            };
            CrossFirebaseAnalytics.Current.LogEvent(EventName.SelectContent, parameters);
            Setup(navigation);
            NextPageCommand = new Command(() =>
            {

            });
        }
        #endregion
        #region Helper methods
        /// <summary>
        /// Resolves ILocalStorage through DependencyService and loads the AppModel from it.
        /// </summary>
        private void Setup(INavigation navigation)
        {
            _navigation = navigation;
            _localStorage = DependencyService.Get<ILocalStorage>();
            _appModel = _localStorage.ReadLocalData();
        }
        #endregion

    }
}
