// Stand-in for Android's launcher: it starts the institute's services stand-in on 127.0.0.1, points
// the app at it (PELBEREN_SERVICIOS), creates the app's MainActivity and calls OnCreate as Android
// would, then pumps the main thread, printing each page that comes to the top and each dialog,
// until it is stopped (Ctrl+C).
// dotnet run --project stubs/PelbeRen.Launcher [-- --port 5080]
using System;
using PelbeRen.Droid;
using PelbeRen.Servicios;
using Xamarin.Forms.Platform.Android;

int port = args.Length == 2 && args[0] == "--port" ? int.Parse(args[1]) : 5080;
using var servicios = ServiciosStandIn.Start(port);
Environment.SetEnvironmentVariable("PELBEREN_SERVICIOS", servicios.BaseUrl);
Console.WriteLine("services stand-in: " + servicios.BaseUrl);

// The app's data folder exists on a phone; App reads it without creating it.
Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create);
new MainActivity().PerformCreate(null);
// Ctrl+C (or a stop signal) stops the services stand-in's host; the launcher then ends too.
var stopping = servicios.App.Lifetime.ApplicationStopping;
while (!stopping.IsCancellationRequested)
    Host.PumpUntil(() => stopping.IsCancellationRequested, TimeSpan.FromSeconds(1));
