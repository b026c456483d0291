/*
 * Builds a list cell that shows a bound icon beside a bold white name, inside a horizontal row of
 * two padded stacks. The icon binds to IconName and the text binds to Name on the cell's binding
 * context.
 */
using PelbeRen.Constants;
using Xamarin.Forms;

namespace PelbeRen.Classes.Menu
{
    public class HeaderCell : ViewCell
    {
        public HeaderCell()
        {
            // This view starts hidden with the main color, and it is made visible only after its
            // content is assigned, just before it becomes the cell's View.
            var grid = new ContentView
            {
                BackgroundColor = Color.FromHex(CTE.MAIN_COLOR),
                IsVisible = false
            };

            // This red row fills the outer view and holds the icon stack and then the name stack,
            // so the icon sits to the left of the text.
            var Content = new StackLayout()
            {
                BackgroundColor = Color.Red,
                Orientation = StackOrientation.Horizontal
            };

            var GridIcon = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(15, 5, 0, 3)
            };

            Image ic_menu = new Image()
            {
                WidthRequest = 30,
                HeightRequest = 30
            };

            ic_menu.SetBinding(Image.SourceProperty, "IconName");

            var Grid = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(5, 5, 0, 3)
            };

            Label lblName = new Label
            {
                TextColor = Color.White,
                FontSize = 20,
                FontAttributes = FontAttributes.Bold,

                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.Start
            };

            lblName.SetBinding(Label.TextProperty, "Name");

            GridIcon.Children.Add(ic_menu);
            Grid.Children.Add(lblName);

            Content.Children.Add(GridIcon);
            Content.Children.Add(Grid);
            grid.Content = Content;
            grid.IsVisible = true;
            View = grid;
        }

        
    }
}
