using PelbeRen.Classes;
using PelbeRen.Entities;
using PelbeRen.Interfaces;
using System.Collections.Generic;
using System.Windows.Input;
using Xamarin.Forms;

namespace PelbeRen.ViewModels
{
    public class PickerBindingPageViewModel : ObservableObject
    {
        public ICommand NextPageCommand { get; set; }


        INavigation _navigation;
        ILocalStorage _localStorage;
        AppModel _appModel;

        private List<PickerItem> m_Estados = new List<PickerItem>();
        private string m_SelectedClave = string.Empty;
        private string m_SelectedEstado = string.Empty;

        public PickerBindingPageViewModel(INavigation navigation)
        {
            Setup(navigation);

            NextPageCommand = new Command(() => {
                return;
            });
        }

        void Setup(INavigation navigation)
        {
            _navigation = navigation;
            _localStorage = DependencyService.Get<ILocalStorage>();
            _appModel = _localStorage.ReadLocalData();

           
            //starting state before user choses state
            string seleccionPrevia = "MICH";

            // The "INICIO" entry is a prompt row and carries a key like the real states, so
            // choosing it sets SelectedEstado to the prompt text.
            Estados = new List<PickerItem>()
            {
              new PickerItem("INICIO", "Selecciona un Estado"),
              new PickerItem("MICH", "Michoacan"),
              new PickerItem( "MEX", "Estado de Mexico")
            };
            
            // Find returns null when no item has this Id, so the preselected key must be one of
            // the Ids listed above or this line throws. The backing field is set directly, so
            // OnIdChanged does not run and SelectedEstado stays empty until the user picks.
            m_SelectedClave = m_Estados.Find(x => x.Id == seleccionPrevia).Id;

        }

        /// <summary>
        /// Event Handler para <see cref="Estados"/> o cuando cambia el Id seleccionado en pantalla
        /// </summary>
        private void OnIdChanged()
        {
            // SelectedClave must match an Id in Estados; an unknown key makes Find return null and
            // the next line throws.
            PickerItem estadoElegido = Estados.Find(x => x.Id == SelectedClave);
            SelectedEstado = estadoElegido.Name;
        }


        /// <summary>
        /// Propiedad Relacionada con View PickerBindingPage XAML. Lista de opciones para el estado
        /// </summary>
        public List<PickerItem> Estados
        {
            get { return m_Estados; }
            set
            {
                m_Estados = value;
                OnPropertyChanged("Estados");
            }
        }

        // la que muestra el label con el seleccionado
        public string SelectedEstado
        {
            get { return m_SelectedEstado; }
            set
            {
                m_SelectedEstado = value;
                OnPropertyChanged("SelectedEstado");
            }
        }
        /// <summary>
        /// DataBound a pantalla View PickerBindingPage XAML, y Picker Control
        /// </summary>
        public string SelectedClave
        {
            get
            {
                return m_SelectedClave;
            }
            set
            {
                // The field is updated before OnIdChanged, since the handler reads SelectedClave
                // to look up the matching name.
                m_SelectedClave = value;
                OnIdChanged();
                OnPropertyChanged("SelectedClave");
            }
        }


    }
}
