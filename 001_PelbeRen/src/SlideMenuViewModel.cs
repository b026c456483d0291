/*
 * Menu view model that logs analytics, loads the stored app model and exposes a bindable title.
 */
using System;
using System.Windows.Input;
using PelbeRen.Classes;
using PelbeRen.Entities;
using PelbeRen.Interfaces;
using Xamarin.Forms;

namespace PelbeRen
{
	public class SlideMenuViewModel : ObservableObject
	{
		/// <summary>
		/// Static, so every instance reads and writes one shared title. Setting Titulo raises
		/// PropertyChanged only on the instance whose setter ran.
		/// </summary>
		public static String m_Titulo="";
		private INavigation _navigation;
		private ILocalStorage _localStorage;
		private AppModel _appModel;

		public ICommand NextPageCommand { get; set; }

		void Setup(INavigation navigation)
		{
			_navigation = navigation;

			_localStorage = DependencyService.Get<ILocalStorage>();
			_appModel = _localStorage.ReadLocalData();
		}

		public string Titulo
		{
			get
			{
				return m_Titulo;
			}
			set
			{
				m_Titulo = value;
				OnPropertyChanged("Titulo");
			}
		}

		public SlideMenuViewModel(INavigation navigation)
		{
            DependencyService.Get<IAnalyticsService>()?.LogEvent("Slide menu");
            Setup(navigation);

			NextPageCommand = new Command(() =>
			{

			});
		}
    }
}
