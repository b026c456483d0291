/*
 * Builds a menu row cell whose bindings, Title and IconSource, match the MasterPageItem
 * properties. Each item shows its icon above its label on the main-color background.
 */
using PelbeRen.Constants;
using Xamarin.Forms;

namespace PelbeRen.Classes.Menu
{
    public class MenuCell : ViewCell
    {
        public MenuCell()
        {
            //Setup
            var grid = new ContentView
            {
                BackgroundColor =Color.FromHex(CTE.MAIN_COLOR)
            };

            // The icon row is added to this vertical stack first and the label row second, which
            // puts the icon on top.
            var layout = new StackLayout()
            {
                Orientation = StackOrientation.Vertical
            };

            var content = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(5, 10, 10, 10)
            };

            Label lblName = new Label { FontSize = 15};
            lblName.TextColor = Color.White;

            // The 30-unit left padding indents the 35x35 icon further than the label, whose row
            // pads only 5 on the left.
            var grid2 = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(30, 10, 0, 10)
            };

            Image ic_row = new Image()
            {
                WidthRequest = 35,
                HeightRequest = 35
            };

            ic_row.SetBinding(Image.SourceProperty, "IconSource");
            lblName.SetBinding(Label.TextProperty, "Title");
            content.Children.Add(lblName);
            grid2.Children.Add(ic_row);
            layout.Children.Add(grid2);
            layout.Children.Add(content);
            grid.IsVisible = true;
            grid.Content = layout;
            View = grid;
        }
    }
}
