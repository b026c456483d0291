/*
 * Shows the results page at the end of a survey, using the answers held in the shared
 * Models.PassData singleton. The constructor loads the stored session model and checks the
 * singleton. If results are flagged for display, it hides the header, fills four two-entry chart
 * series in CargarDatos and binds them to four radial gauges in MostrarDatos. Otherwise it
 * collapses the chart grid. The tap handlers log an event under the session CURP through
 * ServiceClient, then dial, open a link or navigate.
 */
using Microcharts;
using System;
using System.Collections.Generic;
using PelbeRen.Classes;
using PelbeRen.Entities;
using PelbeRen.Interfaces;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelbeRen.Pages.ViolenciaFamiliar
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GraciasEncuestaPage : ContentPage
    {

        /// <summary>
        /// Each list feeds one gauge (grafica1 to grafica4) and is filled by CargarDatos with a
        /// constant 200 entry followed by the matching R value.
        /// </summary>
        List<ChartEntry> entries1 = new List<ChartEntry>();
        List<ChartEntry> entries2 = new List<ChartEntry>();
        List<ChartEntry> entries3 = new List<ChartEntry>();
        List<ChartEntry> entries4 = new List<ChartEntry>();
        /// <summary>
        /// _appModel is read once in the constructor, and the handlers take InfoSesion.CURP from it
        /// when they log events.
        /// </summary>
        private ILocalStorage _localStorage;
        private AppModel _appModel;

        /// <summary>
        /// noEntry is a fixed placeholder series, a 200 entry plus a zero entry, and all four
        /// gauges share it when MostrarDatos finds the display flag false.
        /// </summary>
        List<ChartEntry> noEntry = new List<ChartEntry>()
  {
           new ChartEntry(200)
                    {
                        Color = SkiaSharp.SKColor.Parse("#0000ffff"),
                        ValueLabelColor = SkiaSharp.SKColor.Parse("#0000ffff"),
                        Label = "",
                        ValueLabel = ""
                    },
                     new ChartEntry(0)
                    {
                        Color = SkiaSharp.SKColor.Parse("#ad112f"),
                        Label = "",
                        ValueLabel = ""
                    }
  };
        public GraciasEncuestaPage()
        {
            InitializeComponent();
            _localStorage = DependencyService.Get<ILocalStorage>();
            // This load must finish before any tap, because the directory, chat and 911 handlers
            // read _appModel.InfoSesion.CURP.
            _appModel = _localStorage.ReadLocalData();
            NavigationPage.SetHasNavigationBar(this, true);
            NavigationPage.SetHasBackButton(this, false);

            // The null check comes first so that reading MostrarDatos cannot dereference a missing
            // singleton.
            if (Models.PassData.Instance != null && Models.PassData.Instance.MostrarDatos == true)
            {
                // Each header element is hidden and also given a zero height request, so it takes
                // up no space in the layout.
                imagenHeader.IsVisible = false;
                imagenHeader.HeightRequest = 0;
                labelHeader.IsVisible = false;
                labelHeader.HeightRequest = 0;
                labelAviso.IsVisible = false;
                labelAviso.HeightRequest = 0;
                imagenResultadoEncuesta.Source = Models.PassData.Instance.Imagen;
                imagenHeader.Source = Models.PassData.Instance.Imagen;
                // CargarDatos must run before MostrarDatos, since MostrarDatos hands the entriesN
                // lists to the charts and would otherwise bind empty series.
                CargarDatos();
                MostrarDatos();
            }
            else
            {
                // With no results to show, the gauge grid is collapsed in the same way as the
                // header elements above.
                gridGraficas.IsVisible = false;
                gridGraficas.HeightRequest = 0;
            }


        }

        private void LlamarTelefono_Tapped(object sender, EventArgs e)
        {
            Launcher.OpenAsync(new Uri("tel:8000000000"));
        }

        private async void AsistenciaChat_Tapped(object sender, EventArgs e)
        {
            try
            {
                 

                // The event is logged before the browser opens, and both calls sit inside the try,
                // so a failure in either one is swallowed silently.
                ServiceClient.RegistrarEventoVF(_appModel.InfoSesion.CURP, "VISITACHAT");
                await Launcher.OpenAsync(new Uri("https://203.0.113.10/Chat_Yo_Decido/"));
            }
            catch (Exception)
            {

            }
        }

        private async void DirectorioCentrosAyuda_Tapped(object sender, EventArgs e)
        {
            // The visit is logged first, then the directory page is pushed onto the navigation
            // stack.
            ServiceClient.RegistrarEventoVF(_appModel.InfoSesion.CURP, "DIRECTORIO");
            await Navigation.PushAsync(new DirectorioCentrosAyudaPage());
        }

        private void Llamar911_Tapped(object sender, EventArgs e)
        {
            // The event is logged before dialing, and OpenAsync is not awaited, so the handler
            // returns while the dialer launches.
            ServiceClient.RegistrarEventoVF(_appModel.InfoSesion.CURP, "PANICO");
            Launcher.OpenAsync(new Uri("tel:911"));
        }

        private async void ToolbarItemCerrar_Clicked(object sender, EventArgs e)
        {

            // A new HomePage is pushed on top of the current stack rather than popping back to an
            // earlier page.
            await Navigation.PushAsync(new HomePage());
        }

        async void BotonFinalizar_Clicked(System.Object sender, System.EventArgs e)
        {
            await Navigation.PushAsync(new HomePage());
        }

        /// <summary>
        /// Dials through PhoneDialer and discards every exception, including
        /// FeatureNotSupportedException on devices that have no dialer.
        /// </summary>
        void MakeCall(string number)
        {
            try
            {
                PhoneDialer.Open(number);
            }
            catch (FeatureNotSupportedException)
            {

            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Each gauge gets the same pair of entries: a constant 200 entry with one colour, then the
        /// survey value with a contrasting colour. The flag is checked again here, so the method
        /// adds nothing when results are not flagged.
        /// </summary>
        private void CargarDatos()
        {
            if (Models.PassData.Instance.MostrarDatos == true)
            {
                var entry1 = new ChartEntry(200)
                {
                    Color = SkiaSharp.SKColor.Parse("#0000ffff"),
                    ValueLabelColor = SkiaSharp.SKColor.Parse("#0000ffff"),
                    Label = "",
                    ValueLabel = ""
                };


                var entryR1 = new ChartEntry(Models.PassData.Instance.R1)
                {
                    Color = SkiaSharp.SKColor.Parse("#ad112f"),
                    Label = "",
                    ValueLabel = ""
                };


                entries1.Add(entry1);
                entries1.Add(entryR1);

                // Visibility is only ever switched on here, never off. For example, R1 = 0 leaves
                // grafica1, R1 and L1 as the XAML set them, while R1 = 35 shows all three.
                if (Models.PassData.Instance.R1 != 0)
                {
                    grafica1.IsVisible = true;
                    R1.IsVisible = true;
                    L1.IsVisible = true;
                }

                var entry2 = new ChartEntry(200)
                {
                    Color = SkiaSharp.SKColor.Parse("#0000ffff"),
                    ValueLabelColor = SkiaSharp.SKColor.Parse("#0000ffff"),
                    Label = "",
                    ValueLabel = ""
                };

                var entryR2 = new ChartEntry(Models.PassData.Instance.R2)
                {
                    Color = SkiaSharp.SKColor.Parse("#ad112f"),
                    Label = "",
                    ValueLabel = ""
                };



                entries2.Add(entry2);
                entries2.Add(entryR2);

                // The same rule applies to the second gauge: only a nonzero R2 reveals grafica2
                // and its two labels.
                if (Models.PassData.Instance.R2 != 0)
                {
                    grafica2.IsVisible = true;
                    R2.IsVisible = true;
                    L2.IsVisible = true;
                }

                var entry3 = new ChartEntry(200)
                {
                    Color = SkiaSharp.SKColor.Parse("#0000ffff"),
                    ValueLabelColor = SkiaSharp.SKColor.Parse("#0000ffff"),
                    Label = "",
                    ValueLabel = ""
                };

                var entryR3 = new ChartEntry(Models.PassData.Instance.R3)
                {

                    Color = SkiaSharp.SKColor.Parse("#ad112f"),
                    Label = "",
                    ValueLabel = ""
                };

                entries3.Add(entry3);
                entries3.Add(entryR3);

                if (Models.PassData.Instance.R3 != 0)
                {
                    grafica3.IsVisible = true;
                    R3.IsVisible = true;
                    L3.IsVisible = true;
                }

                var entry4 = new ChartEntry(200)
                {
                    Color = SkiaSharp.SKColor.Parse("#0000ffff"),
                    ValueLabelColor = SkiaSharp.SKColor.Parse("#0000ffff"),
                    Label = "",
                    ValueLabel = ""
                };

                var entryR4 = new ChartEntry(Models.PassData.Instance.R4)
                {

                    Color = SkiaSharp.SKColor.Parse("#ad112f"),
                    Label = "",
                    ValueLabel = ""
                };

                entries4.Add(entry4);
                entries4.Add(entryR4);

                if (Models.PassData.Instance.R4 != 0)
                {
                    grafica4.IsVisible = true;
                    R4.IsVisible = true;
                    L4.IsVisible = true;
                }
            }
        }

        /// <summary>
        /// The flag chooses which series each gauge shows. False gives all four gauges the shared
        /// noEntry placeholder, and true gives each gauge its own list from CargarDatos.
        /// </summary>
        private void MostrarDatos()
        {
            if (Models.PassData.Instance.MostrarDatos == false)
            {
                grafica1.Chart = new RadialGaugeChart()
                {
                    Entries = noEntry
                };

                grafica2.Chart = new RadialGaugeChart()
                {
                    Entries = noEntry
                };

                grafica3.Chart = new RadialGaugeChart()
                {
                    Entries = noEntry
                };

                grafica4.Chart = new RadialGaugeChart()
                {
                    Entries = noEntry
                };
            }
            else
            {
                grafica1.Chart = new RadialGaugeChart()
                {
                    Entries = entries1
                };

                grafica2.Chart = new RadialGaugeChart()
                {
                    Entries = entries2
                };

                grafica3.Chart = new RadialGaugeChart()
                {
                    Entries = entries3
                };

                grafica4.Chart = new RadialGaugeChart()
                {
                    Entries = entries4
                };
            }


            // The caption and value labels are set in either branch. The R values are turned into
            // text with ToString, so a zero value still shows as "0" on its label.
            L1.Text = Models.PassData.Instance.L1;

            L2.Text = Models.PassData.Instance.L2;

            L3.Text = Models.PassData.Instance.L3;

            L4.Text = Models.PassData.Instance.L4;

            R1.Text = Models.PassData.Instance.R1.ToString();

            R2.Text = Models.PassData.Instance.R2.ToString();
            R3.Text = Models.PassData.Instance.R3.ToString();

            R4.Text = Models.PassData.Instance.R4.ToString();

            // The closing message is copied from the singleton as it stands.
            labelMensaje.Text = Models.PassData.Instance.Mensaje;
        }
    }
}
