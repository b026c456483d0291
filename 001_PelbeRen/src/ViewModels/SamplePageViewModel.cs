//Forms
using Xamarin.Forms;
using PelbeRen.Interfaces;
using PelbeRen.Classes;
using PelbeRen.Entities;
using System.Windows.Input;

namespace PelbeRen.ViewModels
{
    /// <summary>
    /// Minimal view model. The constructor logs an analytics event, Setup stores navigation,
    /// storage and the stored model, and NextPageCommand does nothing.
    /// </summary>
    public class SamplePageViewModel  : ObservableObject
    {
        #region Propiedades

        private INavigation _navigation;
        private ILocalStorage _localStorage;
        private AppModel _appModel;

        public ICommand NextPageCommand { get; set; }

        #endregion

        private string m_Variable = string.Empty;
        public SamplePageViewModel(INavigation navigation)
        {
            DependencyService.Get<IAnalyticsService>()?.LogEvent("Sample page");

            Setup(navigation);
            #region *** TAREA ***
            #endregion

            #region *** SERVICIO ***
            #endregion

            #region *** COMMAND DEFINITIONS ***
            // Empty command that stays bindable; executing it has no effect.
            NextPageCommand = new Command(() =>
            {
            });
            #endregion

        }

        #region *** EVENTS ***

        /// <summary>
        /// Description of Setup for the Class SamplePageViewModel.cs
        /// Setup class manage all the variables from the page
        /// </summary>
        private void Setup(INavigation navigation)
        {
            // Stores the navigation and reads the AppModel from the ILocalStorage that
            // DependencyService resolves.
            _navigation = navigation;
            _localStorage = DependencyService.Get<ILocalStorage>();
            _appModel = _localStorage.ReadLocalData();
        }

        /// <summary>
        /// Bindable text property; setting it raises OnPropertyChanged("Variable") so bound views
        /// refresh.
        /// </summary>
        public string Variable
        {
            get { return m_Variable; }
            set { m_Variable = value; OnPropertyChanged("Variable"); }
        }
        #endregion
    }
}
