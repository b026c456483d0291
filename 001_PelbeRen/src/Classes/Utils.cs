using System;
using System.Threading.Tasks;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms;

namespace PelbeRen.Classes
{
    /// <summary>
    /// These helpers assume Application.Current.MainPage is set, except CheckPermissions, which
    /// checks for null.
    /// </summary>
    public class Utils
    {
        /// <summary>
        /// Shows the alert on the UI thread; the task ends when it is dismissed.
        /// </summary>
        public static Task ShowMessageAsync(string message)
        {
            return Device.InvokeOnMainThreadAsync(async () =>
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("DRARONO Digital", message, "Aceptar");
            });
        }
        /// <summary>
        /// resp is read after BeginInvokeOnMainThread returns. Since that only queues the delegate,
        /// the result reflects the user's choice only if the queued delegate has already run, and
        /// otherwise stays false.
        /// </summary>
        public static bool ShowMessageOkCancelAsync(string message)
        {
            bool resp = false;
            Device.BeginInvokeOnMainThread(async () =>
            {
                resp = await Application.Current.MainPage.DisplayAlert("DRARONO Digital", message, "Aceptar", "Cancelar");

            });
            return resp;
        }

        /// <summary>
        /// The async lambda assigns resp only after the alert closes, so the value returned here is
        /// false unless the delegate has already completed.
        /// </summary>
        public static bool ShowMessageSiNoAsync(string message)
        {
            bool resp = false;
            Device.BeginInvokeOnMainThread(async () =>
            {
                resp = await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("DRARONO Digital", message, "Si", "No");
            });
            return resp;
        }


        public static void ShowMessage(string mensaje)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                Xamarin.Forms.Application.Current.MainPage.DisplayAlert("DRARONO Digital", mensaje, "Aceptar");
            });
        }

        /// <summary>
        /// Returns the status read before any prompt, or the status reported by the request when
        /// a request is made.
        /// </summary>
        public static async Task<PermissionStatus> CheckPermissions(Permission permission)
        {
            PermissionStatus status = await CrossPermissions.Current.CheckPermissionStatusAsync(permission);
            Boolean requestPermission = false;
            if (status == PermissionStatus.Denied)
            {
                // On iOS a denied permission is not requested again. Instead, the user is offered
                // a jump to Settings.
                if (Device.RuntimePlatform == Device.iOS)
                {
                    string title = "DRARONO Digital";
                    string msg = "";
                    switch (permission)
                    {
                        case Permission.Camera:
                            msg = "cámara";
                            break;
                        case Permission.Location:
                            msg = "ubicación";
                            break;
                    }
                    // Only camera and location have a noun here; any other permission produces a
                    // message with an empty gap.
                    msg = "No tiene acceso a tu " + msg + ". Para activarla, pulsa Configuración y activa " + msg;
                    string ok = "Configuración";
                    string cancel = "Más tarde";
                    var ans = Xamarin.Forms.Application.Current?.MainPage?.DisplayAlert(title, msg, ok, cancel);
                    // No page to show the alert on (null Current or MainPage) means no prompt, and
                    // the original status is returned.
                    if (ans == null)
                        return status;
                    if (await ans)
                    {
                        CrossPermissions.Current.OpenAppSettings();
                    }
                    return status;
                }
                else
                    requestPermission = true;
            }
            // Any non-granted status, not just Denied, leads to a request on non-iOS platforms or
            // when the state is unknown.
            if (requestPermission || (status != PermissionStatus.Granted))
            {
                var permsResp = await CrossPermissions.Current.RequestPermissionsAsync(permission);
                if (permsResp.ContainsKey(permission))
                    status = permsResp[permission];
                if (permsResp.ContainsKey(permission) && permsResp[permission] != PermissionStatus.Granted)
                {
                    string title = "DRARONO Digital";
                    string msg = "";
                    switch (permission)
                    {
                        case Permission.Camera:
                            msg = "cámara";
                            break;
                        case Permission.Location:
                            msg = "ubicación";
                            break;
                    }
                    msg = "No tiene acceso a tu " + msg + " se requiere otorgar el permiso.";
                    string ok = "Configuración";
                    string cancel = "Más tarde";
                    var ans = Xamarin.Forms.Application.Current?.MainPage?.DisplayAlert(title, msg, ok, cancel);
                    if (ans == null)
                        return status;
                    if (await ans)
                    {
                        CrossPermissions.Current.OpenAppSettings();
                    }
                    else return status;
                }
            }
            return status;
        }
    }
}
