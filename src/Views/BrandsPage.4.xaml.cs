/*
 * Configures the contacts list so each brand group shows its key as a bold header on a white row
 * 55 units high.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using RentaVik;

namespace RentaVik.Views
{
    public partial class BrandsPage : ContentPage
    {
        /// <summary>
        /// The letter header of each group of the brand list.
        /// </summary>
        private void BuildGroupHeaderTemplate()
        {
            // Uneven rows let the list honor each header cell's own Height instead of one shared
            // row height.
            LvwContacts.HasUnevenRows = true;

            // The factory runs once per group header, so each header gets its own cell and label.
            LvwContacts.GroupHeaderTemplate = new DataTemplate(() =>
            {
                var cell = new ViewCell();
                var stacklayout = new StackLayout { VerticalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Colors.White, HeightRequest = 55 };

                var key = new Label { Margin = new Thickness(5, 0, 0, 0), TextColor = Color.FromArgb("#ED1555"), FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)), FontAttributes = FontAttributes.Bold, VerticalOptions = LayoutOptions.CenterAndExpand };
                // Binds to the group object's Key, so each header shows its group's key.
                key.SetBinding(Label.TextProperty, "Key");

                stacklayout.Children.Add(key);

                cell.View = stacklayout;
                // Matches the layout's HeightRequest of 55.
                cell.Height = 55;

                return cell;


            });
        }

    }
}
