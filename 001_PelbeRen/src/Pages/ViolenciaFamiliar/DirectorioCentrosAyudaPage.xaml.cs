/*
 * Lets the user pick a federal entity, then one of its municipalities, and lists the help centers
 * for that municipality, with taps on a center's phone or address handing off to the dialer or a
 * maps app. The constructor starts loading the entity list from a web endpoint into the first
 * picker. Choosing an entity fetches its municipalities from a second endpoint built from the
 * entity id and reveals the second picker. Choosing a municipality fills the centers list from a
 * view model. Both fetch methods map the response to id/description combo items and return null on
 * a null response or any exception, so callers leave the pickers as they were. The tap handlers
 * read a pipe-separated ClassId with exactly four parts from the tapped view.
 */
using FFImageLoading.Svg.Forms;
using PelbeRen.Entities;
using PelbeRen.Hepers;
using PelbeRen.Interfaces;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelbeRen.Pages.ViolenciaFamiliar
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DirectorioCentrosAyudaPage : ContentPage
    {
        ILocalStorage _localStorage;
        AppModel _appModel;

        /// <summary>
        /// Entity-list endpoint, passed through AppConstants.Url when the page is created.
        /// </summary>
        private string URL_ENTIDADES = Classes.AppConstants.Url("https://directorio-api.example/msv-evaluacion-directorio/v1/directorio/entidadesConCentrosVictimas");
        /// <summary>
        /// Base municipality endpoint; the selection handler trims its trailing slash and adds one
        /// back before appending the entity id.
        /// </summary>
        private string URL_LOCALIDADES = Classes.AppConstants.Url("https://directorio-api.example/msv-evaluacion-directorio/v1/directorio/municipiosConCentrosVictimas/");

        public DirectorioCentrosAyudaPage()
        {
            _localStorage = DependencyService.Get<ILocalStorage>();
            // The stored model is read once here and kept in _appModel.
            _appModel     = _localStorage.ReadLocalData();

            InitializeComponent();

            // Not awaited, so the constructor returns while the request is still in flight, and
            // the picker gets its binding context only when the response arrives.
            CargarDatosIniciales();
        }

        private async Task CargarDatosIniciales()
        {
            List<ComboItemModel> ReturnData = await LlenarComboEntidades(URL_ENTIDADES);

            // Null means the request failed or produced no data, and the picker's binding context
            // is left untouched.
            if (ReturnData != null)
            {
                comboEntidades.BindingContext = new ComboViewModel(ReturnData);
            }
        }

        /// <summary>
        /// Downloads the entities as an array and maps each idEntidad/nombreEntidad pair to a combo
        /// item in response order. An empty array yields an empty list, not null.
        /// </summary>
        private async Task<List<ComboItemModel>> LlenarComboEntidades(string endPoint)
        {
            try
            {
                HttpHelper<EntidadFederativaModel> httpHelper = new HttpHelper<EntidadFederativaModel>();

                List<EntidadFederativaModel> ReturnData = await httpHelper.GetArrayAsync(endPoint);

                if (ReturnData != null)
                {
                    List<ComboItemModel> comboItemModels = new List<ComboItemModel>();
                    foreach (EntidadFederativaModel lista in ReturnData)
                    {
                        comboItemModels.Add(new ComboItemModel
                        {
                            Id = lista.idEntidad,
                            Descripcion = lista.nombreEntidad
                        });
                    }
                    return comboItemModels;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Same pattern as the entity loader, mapping idMunicipio/nombreMunicipio. Any exception,
        /// including a failed request, is turned into null.
        /// </summary>
        private async Task<List<ComboItemModel>> LlenarComboLocalidades(string endPoint)
        {
            try
            {
                HttpHelper<MunicipiosCentrosVictimasModel> httpHelper = new HttpHelper<MunicipiosCentrosVictimasModel>();
                List<MunicipiosCentrosVictimasModel> ReturnData = await httpHelper.GetArrayAsync(endPoint);

                if (ReturnData != null)
                {
                    List<ComboItemModel> comboItemModels = new List<ComboItemModel>();
                    foreach (MunicipiosCentrosVictimasModel lista in ReturnData)
                    {
                        comboItemModels.Add(new ComboItemModel
                        {
                            Id = lista.idMunicipio,
                            Descripcion = lista.nombreMunicipio
                        });
                    }
                    return comboItemModels;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// Runs on every selection change. It is async void because it is an event handler, so its
        /// exceptions are not observed by a caller.
        /// </summary>
        async void comboEntidades_SelectedIndexChanged(System.Object sender, System.EventArgs e)
        {
            ComboItemModel SelectedModel = comboEntidades.SelectedItem as ComboItemModel;

            if (SelectedModel != null)
            {
                // Trimming then re-adding the slash avoids a double slash. For example, a base
                // ending in "municipiosConCentrosVictimas/" with an Id of 9 gives
                // "municipiosConCentrosVictimas/9".
                string endPoint = URL_LOCALIDADES.TrimEnd('/')+"/" + SelectedModel.Id;

                List<ComboItemModel> ReturnData = await LlenarComboLocalidades(endPoint);

                if (ReturnData != null)
                {
                    comboLocalidades.BindingContext = new ComboViewModel(ReturnData);
                    // Clears centers from the previous selection so they are not shown next to the
                    // new entity's municipalities.
                    centrosAyuda.ItemsSource        = null;
                    // The municipality picker and its label are made visible only after a
                    // municipality load succeeds.
                    comboLocalidades.IsVisible      = true;
                    lblMunicipios.IsVisible         = true;
                }
            }
        }

        /// <summary>
        /// A new view model is built for each selection from the municipality id, and its GetData
        /// result becomes the list's source directly.
        /// </summary>
        void comboLocalidades_SelectedIndexChanged(System.Object sender, System.EventArgs e)
        {
            ComboItemModel SelectedModel = comboLocalidades.SelectedItem as ComboItemModel;

            if (SelectedModel != null)
            {
                CentrosDeAyudaViewModel _viewModel = new CentrosDeAyudaViewModel(SelectedModel.Id);
                centrosAyuda.ItemsSource = _viewModel.GetData();
            }
        }


        private void ToolbarItemCerrar_Clicked(object sender, EventArgs e)
        {
            // Closes the page by popping it off the navigation stack; the returned task is not
            // awaited.
            Navigation.PopAsync();
        }

        private void HandleImageTelefono_Tapped(object sender, EventArgs e)
        {
            SvgCachedImage image = sender as SvgCachedImage;

            if (image != null)
            {
                string[] _classIdData = image.ClassId.Split('|');

                if (_classIdData.Length == 4)
                {
                    if (!string.IsNullOrEmpty(_classIdData[3]))
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Part 3 of the ClassId is treated as the phone number. For example, a ClassId of
        /// "a|b|c|551234567890" dials "tel:5512345678". Part counts other than four, or an empty
        /// fourth part, do nothing.
        /// </summary>
        private void HandleLabelTelefono_Tapped(object sender, EventArgs e)
        {
            Label lbl = sender as Label;

            if (lbl != null)
            {
                string[] _classIdData = lbl.ClassId.Split('|');

                if (_classIdData.Length == 4)
                {
                    if (!string.IsNullOrEmpty(_classIdData[3]))
                    {
                        // Math.Min keeps Substring in range, so numbers shorter than 10 characters
                        // are dialed whole.
                        Launcher.OpenAsync(new Uri("tel:"+_classIdData[3].Substring(0, Math.Min(10, _classIdData[3].Length))));
                    }
                }
            }
        }

        /// <summary>
        /// Uses parts 1 and 2 of the ClassId, joined by a comma, as the route destination in a maps
        /// URL. iOS gets an Apple Maps URL, while Android and every other platform get a directions
        /// URL that starts from the current location.
        /// </summary>
        private void HandleImageDireccion_Tapped(object sender, EventArgs e)
        {
            try
            {
                View image = sender as View;

                // A null ClassId is checked before Split, which this guard is there to protect.
                if (image != null && image.ClassId != null)
                {
                    string[] _classIdData = image.ClassId.Split('|');
                    if (_classIdData.Length == 4)
                    {
                        if (!string.IsNullOrEmpty(_classIdData[1]) && !string.IsNullOrEmpty(_classIdData[2]))
                        {
                            switch (Device.RuntimePlatform)
                            {
                                case Device.iOS:
                                    Launcher.OpenAsync($"http://maps.apple.com/?daddr={_classIdData[1]},{_classIdData[2]}");
                                    break;
                                case Device.Android:
                                    Launcher.OpenAsync($"https://www.google.com/maps/dir/Current+Location/{_classIdData[1]},{_classIdData[2]}");
                                    break;
                                default:
                                    Launcher.OpenAsync($"https://www.google.com/maps/dir/Current+Location/{_classIdData[1]},{_classIdData[2]}");
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Same routing logic as the image handler, but it accepts only Label senders.
        /// </summary>
        private void HandleLabelDireccion_Tapped(object sender, EventArgs e)
        {
            try
            {
                Label lbl = sender as Label;
                if (lbl != null && lbl.ClassId != null)
                {
                    string[] _classIdData = lbl.ClassId.Split('|');
                    if (_classIdData.Length == 4)
                    {
                        if (!string.IsNullOrEmpty(_classIdData[1]) && !string.IsNullOrEmpty(_classIdData[2]))
                        {
                            switch (Device.RuntimePlatform)
                            {
                                case Device.iOS:
                                    Launcher.OpenAsync($"http://maps.apple.com/?daddr={_classIdData[1]},{_classIdData[2]}");
                                    break;
                                case Device.Android:
                                    Launcher.OpenAsync($"https://www.google.com/maps/dir/Current+Location/{_classIdData[1]},{_classIdData[2]}");
                                    break;
                                default:
                                    Launcher.OpenAsync($"https://www.google.com/maps/dir/Current+Location/{_classIdData[1]},{_classIdData[2]}");
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Opens the platform phone dialer with the given number. FeatureNotSupportedException and
        /// any other exception are written to debug output instead of propagating to the caller.
        /// </summary>
        void MakeCall(string number)
        {
            try
            {
                PhoneDialer.Open(number);
            }
            catch (FeatureNotSupportedException ex)
            {
                Debug.WriteLine(ex.Message);
            }
            catch (System.Exception ex)
            {
                Debug.WriteLine(ex.Message);
            }
        }
    }
}
