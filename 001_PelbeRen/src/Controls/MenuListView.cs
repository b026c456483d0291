/*
 * Builds a ListView from MenuListData, chosen by the login flag, with each group's header taken
 * from Title, a MAIN_COLOR background and MenuCell rows. Any exception during this setup is
 * swallowed, so the list can be left partly configured.
 */
using PelbeRen.Classes.Menu;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelbeRen.Controls
{
    public class MenuListView : ListView
    {
        public MenuListView(Boolean login)
        {
            try
            {
                List<MasterPageItem> data = new MenuListData(login);
                ItemsSource = data;
                GroupDisplayBinding = new Binding("Title");
                BackgroundColor = Color.FromHex(Constants.CTE.MAIN_COLOR);
                DataTemplate template = new DataTemplate(typeof(MenuCell));
                ItemTemplate = template;
            }
            catch
            {
            }
        }
    }
}
