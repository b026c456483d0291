/*
 * Builds the side menu as a list of entries in a fixed order: five entries always, then a
 * phone-change entry and a logout entry only when login is true. Each entry names the page type to
 * open, except logout, which leaves TargetType null. A private helper pairs one page type with a
 * one-element argument list.
 */
using PelbeRen.Entities;
using PelbeRen.Pages.InstalacionesDRARONO;
using PelbeRen.Pages.MainMenu;
using PelbeRen.Pages.NuevoMenu;
using PelbeRen.Pages.RegistroNumTelefonico;
using PelbeRen.Pages.Revista;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace PelbeRen.Classes.Menu
{
    public class MenuListData : List<MasterPageItem>
    {
        PelbeRen.Interfaces.ILocalStorage _localStorage;
        AppModel _appModel;

        /// <summary>
        /// Reads the stored app model into a field before adding any entries.
        /// </summary>
        public MenuListData(bool login)
        {
            _localStorage = DependencyService.Get<PelbeRen.Interfaces.ILocalStorage>();
            _appModel = _localStorage.ReadLocalData();

            Add(new MasterPageItem() { Title = "Salud", IconSource = "ic_salud.png", TargetType = typeof(NuevoMenuSalud) });
            Add(new MasterPageItem() { Title = "Tramita", IconSource = "ic_tramita.png", TargetType = typeof(MenuTramita) });
            Add(new MasterPageItem() { Title = "Ubica", IconSource = "ic_ubica.png", TargetType = typeof(MainMenuUbicaPage) });
            Add(new MasterPageItem() { Title = "Revista Familia DRARONO", IconSource = "ic_Revista_lateral.png", TargetType = typeof(RevistaPage) });
            Add(new MasterPageItem() { Title = "Información", IconSource = "ic_info_menu.png", TargetType = typeof(MenuInformacion) });
            if (login)
            {
                Add(new MasterPageItem() { Title = "Alta o cambio de teléfono", IconSource = "ic_telefono.png", TargetType = typeof(AltaCambioTelefono) });
                // No TargetType is set here, so this entry carries a null page type, unlike every
                // other entry.
                Add(new MasterPageItem() { Title = "Cerrar sesión", IconSource = "Sesion.png" });
            }
        }

        /// <summary>
        /// Returns InstalacionesPage as the page type and fills parameters with only the acceso
        /// value, so the list always has exactly one element. It also reads the stored app model.
        /// </summary>
        static Type GetPageCI(out List<object> parameters, String acceso)
        {
            var localStorage = DependencyService.Get<PelbeRen.Interfaces.ILocalStorage>();
            AppModel appModel = localStorage.ReadLocalData();
            parameters = new List<object>();
            parameters.Add(acceso);
            return typeof(InstalacionesPage);
        }


    }
}
