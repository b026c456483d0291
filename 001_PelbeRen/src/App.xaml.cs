/*
 * Sets up the application: keeps app-wide state in public static fields, holds one SQLite helper
 * over a StoreDB.db3 file in the local application data folder, and forces the light theme. The
 * constructor queues a location request on the main thread without waiting for it, shows a loading
 * page, then makes sure the database helper exists. The Database property returns that same
 * helper, building it on first read if the constructor has not yet done so.
 */
using PelbeRen.Entities;
using PelbeRen.Global;
using PelbeRen.Pages.Discapacitados;
using PelbeRen.ViewModels.Discapacitados;
using Plugin.XamarinFormsSaveOpenPDFPackage;
using System;
using System.IO;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace PelbeRen
{
    public partial class App : Application
    {
        /// <summary>
        /// Public static fields shared across the app; each starts empty, false or zero here.
        /// </summary>
        public static string dispositivo = "";
        public static String version = "";
        public static String versionTienda = "";
        public static bool carrusel = false;
        public static bool opcion = false;
        public static bool MsjCodInf = false;
        public static string FotoCartilla = "";
        public static String urlNotification = "";
        public static double CurrentLocationLat = 0.0;
        public static double CurrentLocationLong = 0.0;
        public static double LocationLatHMS = 0.0;
        public static double LocationLongHMS = 0.0;
        public static bool activoTestCovid = false;
        public static String urlTestCovid = "";
        public static bool activoTestIncapacidad = false;
        public static String urlTestIncapacidad = "";

        /// <summary>
        /// Backing field for Database; stays null until the getter or the constructor first fills
        /// it.
        /// </summary>
        private static SqliteHelpers database;

        public static double ScreenHeight;
        public static double ScreenWidth;

        public static double displayHeight;
        public static double displayWidth;

        public static ChktGlobalData global;

        public static ChktRecordatorio recordatorio;
        public static ChktGlobalData rec;
        public static int horario = 0;
        public static string edad;

        public static CensoDiscapacidadViewModel censoDiscapacidadViewModel;

        public static SqliteHelpers Database
        {
            get
            {
               
                // Lazy creation: the first read builds the helper, and later reads return that
                // same instance.
                if (database == null)
                {
                    database = new SqliteHelpers(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "StoreDB.db3"));
                }
                return database;
            }
        }

        public App()
        {
            InitializeComponent();

            Application.Current.UserAppTheme = OSAppTheme.Light;

            // Queued on the main thread and not awaited, so the constructor carries on and sets
            // the loading page before the position call finishes.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await Generic.GetPositionAsync();
            });

            MainPage = new Pages.LoadingPage();
            
            if (database == null)
            {
                database = new SqliteHelpers(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "StoreDB.db3"));
            }

        }

        protected override void OnStart()
        {
            // Reapplied on start, sleep and resume, so the app stays in light mode whatever the
            // system theme.
            Application.Current.UserAppTheme = OSAppTheme.Light;
        }

        protected override void OnSleep()
        {
            Application.Current.UserAppTheme = OSAppTheme.Light;
        }

        protected override void OnResume()
        {
            Application.Current.UserAppTheme = OSAppTheme.Light;
        }
    }
}
