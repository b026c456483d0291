/*
 * Wraps Xamarin.Forms alerts and runtime permission checks for the rest of the app. The alert
 * helpers marshal onto the main thread through Device and show a dialog with a fixed title on
 * Application.Current.MainPage. They differ in their buttons and in whether the caller can await
 * the answer. CheckPermissions reads a permission's status through the Permissions plugin, may
 * request it, and can send the user to the app's settings page.
 */
using System;
using System.Threading.Tasks;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms;

namespace PelbeRen.Classes
{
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
        /// Shows the alert on the UI thread; the task gives the user's choice when it is answered.
        /// </summary>
        public static Task<bool> ShowMessageOkCancelAsync(string message)
        {
            return Device.InvokeOnMainThreadAsync(() => Application.Current.MainPage.DisplayAlert("DRARONO Digital", message, "Aceptar", "Cancelar"));
        }

        /// <summary>
        /// Shows the alert on the UI thread; the task gives true for "Si" when it is answered.
        /// </summary>
        public static Task<bool> ShowMessageSiNoAsync(string message)
        {
            return Device.InvokeOnMainThreadAsync(() => Xamarin.Forms.Application.Current.MainPage.DisplayAlert("DRARONO Digital", message, "Si", "No"));
        }


        /// <summary>
        /// Queues the alert and returns at once. The DisplayAlert task is not awaited, so the
        /// caller cannot tell when the alert is dismissed; use ShowMessageAsync when later steps
        /// must wait for that.
        /// </summary>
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
            // Denied is handled per platform. On iOS the user is only pointed to settings, and
            // Denied is returned without a new request; on other platforms control falls through
            // into the request block below.
            if (status == PermissionStatus.Denied)
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    string title = "DRARONO Digital";
                    string msg = "";
                    // Only Camera and Location have a name here; for any other permission msg
                    // stays empty when the sentence is built.
                    switch (permission)
                    {
                        case Permission.Camera:
                            msg = "cámara";
                            break;
                        case Permission.Location:
                            msg = "ubicación";
                            break;
                    }
                    msg = "No tiene acceso a tu " + msg + ". Para activarla, pulsa Configuración y activa " + msg;
                    string ok = "Configuración";
                    string cancel = "Más tarde";
                    // The null-conditional chain gives null when there is no application or main
                    // page, and the method then returns the status without prompting.
                    var ans = Xamarin.Forms.Application.Current?.MainPage?.DisplayAlert(title, msg, ok, cancel);
                    if (ans == null)
                        return status;
                    if (await ans)
                    {
                        // Opening settings does not wait for the user, so the returned status is
                        // the one read earlier, not any change made there.
                        CrossPermissions.Current.OpenAppSettings();
                    }
                    return status;
                }
                else
                    requestPermission = true;
            }
            // Entered for any status other than Granted, so Unknown or Restricted, as well as
            // Denied outside iOS, all trigger a request.
            if (requestPermission || (status != PermissionStatus.Granted))
            {
                var permsResp = await CrossPermissions.Current.RequestPermissionsAsync(permission);
                // The reply is a dictionary keyed by permission. If it lacks this key, the earlier
                // status is kept and no alert follows.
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
                        // Either button ends with the same returned status; the choice only
                        // decides whether the settings page opens.
                        CrossPermissions.Current.OpenAppSettings();
                    }
                    else return status;
                }
            }
            return status;
        }
    }
}
