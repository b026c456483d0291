using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PelbeRen.Classes;
using PelbeRen.Classes.Menu;
using PelbeRen.Droid;
using PelbeRen.Droid.Dependencies;
using PelbeRen.Entities;
using PelbeRen.Pages;
using PelbeRen.Pages.NuevoMenu;
using PelbeRen.Servicios;
using PelbeRen.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace PelbeRen.Tests
{
    /// <summary>
    /// Starts the app once per test run as the launcher does (services stand-in on 127.0.0.1, the
    /// services setting, MainActivity on the host stand-in) and acts as a user on it.
    /// </summary>
    public static class AppHost
    {
        static readonly object gate = new object();
        static StandInServer server;

        public static StandInServer Server { get { Start(); return server; } }

        /// <summary>A closed port on this machine: requests sent there fail at once.</summary>
        const string Cerrado = "http://127.0.0.1:9/";

        /// <summary>Until the stand-in starts, any request goes to the closed port.</summary>
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void KeepRequestsHere() => Environment.SetEnvironmentVariable("PELBEREN_SERVICIOS", Cerrado);

        public static TimeSpan Wait = TimeSpan.FromSeconds(30);

        /// <summary>Runs the steps with the services out of reach (the closed port), then brings them back.</summary>
        public static void Offline(Action steps)
        {
            string servicios = AppConstants.WebApiUri;
            AppConstants.WebApiUri = Cerrado;
            try { steps(); } finally { AppConstants.WebApiUri = servicios; }
        }

        static void Start()
        {
            lock (gate)
            {
                if (server != null) return;
                string data = Path.Combine(Path.GetTempPath(), "pelberen-tests-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(data);
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", data);
                server = ServiciosStandIn.Start();
                Environment.SetEnvironmentVariable("PELBEREN_SERVICIOS", server.BaseUrl);
                AppConstants.WebApiUri = server.BaseUrl;
                new MainActivity().PerformCreate(null);
                // A first start: nothing stored, so the tutorial comes up; the person skips it.
                WaitFor<Pages.Tutorial.TutorialPage>();
                Tap("Omitir");
                WaitForHome();
            }
        }

        /// <summary>
        /// A fresh start of the app's shell: the given session (or none) in the local storage, then
        /// the side menu and the home page with its tiles, as after the splash.
        /// </summary>
        public static HomePage Home(Sesion sesion = null, Action<AppModel> more = null)
        {
            Start();
            var model = new AppModel();
            if (sesion != null) model.InfoSesion = sesion;
            more?.Invoke(model);
            new LocalStorage().SaveLocalData(model);
            Host.Run(async () => Application.Current.MainPage = new MasterPage());
            return WaitForHome();
        }

        static HomePage WaitForHome()
        {
            var home = WaitFor<HomePage>();
            Pump(() => ((HomeViewModel)home.BindingContext).Options != null);
            return home;
        }

        public static Page Top => Host.TopPage;

        /// <summary>Pumps until the condition holds; fails the test when it does not in time.</summary>
        public static void Pump(Func<bool> condition)
        {
            if (!Host.PumpUntil(condition, Wait))
                throw new TimeoutException("Still waiting; on top: " + Top?.GetType().Name + "\n" + string.Join("\n", Host.Log.TakeLast(10)));
        }

        /// <summary>Lets pending work on the main thread finish.</summary>
        public static void Settle() => Host.Pump();

        public static T WaitFor<T>() where T : Page
        {
            Pump(() => Top is T);
            return (T)Top;
        }

        /// <summary>Taps the button or tappable label showing the text on the page on top.</summary>
        public static void Tap(string text, Page page = null)
        {
            var element = Find<View>(page ?? Top, v => (v as Button)?.Text == text || (v as Label)?.Text == text)
                ?? throw new InvalidOperationException($"No \"{text}\" on {(page ?? Top)?.GetType().Name}");
            Host.Run(async () =>
            {
                if (element is Button button) ((IButtonController)button).SendClicked();
                else foreach (var tap in element.GestureRecognizers.OfType<TapGestureRecognizer>()) tap.SendTapped(element);
            });
        }

        /// <summary>Opens the drawer and taps the side-menu row with the title.</summary>
        public static void Menu(string title)
        {
            var master = (MasterPage)Application.Current.MainPage;
            int row = ((IEnumerable<MasterPageItem>)master.menuPage.Menu.ItemsSource).ToList().FindIndex(i => i.Title == title);
            Host.Run(async () => { master.IsPresented = true; master.menuPage.Menu.NotifyRowTapped(row); });
        }

        /// <summary>Opens Salud in the side menu.</summary>
        public static NuevoMenuSalud HealthMenu()
        {
            Menu("Salud");
            return WaitFor<NuevoMenuSalud>();
        }

        /// <summary>Taps the health-menu row with the title.</summary>
        public static void HealthItem(NuevoMenuSalud salud, string title)
        {
            int row = salud.MenuItemsSalud.ToList().FindIndex(i => i.Title == title);
            Host.Run(async () => salud.listaview.NotifyRowTapped(row));
        }

        /// <summary>Opens Salud in the side menu and taps its row with the title.</summary>
        public static void HealthMenu(string title) => HealthItem(HealthMenu(), title);

        /// <summary>Runs a view model's command on the main thread, as its button would.</summary>
        public static void Run(System.Windows.Input.ICommand command, object parameter = null) =>
            Host.Run(async () => command.Execute(parameter));

        public static T Find<T>(Element root, Func<T, bool> match) where T : Element
        {
            if (root is T t && match(t)) return t;
            foreach (Element child in ((IElementController)root).LogicalChildren)
            {
                var found = Find(child, match);
                if (found != null) return found;
            }
            return null;
        }

        /// <summary>The texts that labels on the page show, for assertions on what a person reads.</summary>
        public static string Shown(Page page = null)
        {
            var texts = new List<string>();
            void Walk(Element e)
            {
                if (e is Label l && l.IsVisible && !string.IsNullOrEmpty(l.Text)) texts.Add(l.Text);
                foreach (Element c in ((IElementController)e).LogicalChildren) Walk(c);
            }
            Walk(page ?? Top);
            return string.Join("\n", texts);
        }

        public static IEnumerable<string> Dialogs => Host.Log.Where(l => !l.StartsWith("page:"));
    }
}
