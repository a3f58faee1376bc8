/*
 * Code-behind for the main page, which starts loading brands in the background when built and
 * opens the brands page on a tap.
 */
using RentaVik.Services;
using Microsoft.Maui.Controls.Xaml;

namespace RentaVik.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainViewPage : ContentPage
    {
        public MainViewPage()
        {
            InitializeComponent();
            // Not awaited, so the page can show before brands finish loading.
            _ = BrandsService.LoadBrandsAsync().ConfigureAwait(false);
        }

        private void imgBrandsTapped_Tapped(object sender, TappedEventArgs e)
        {
            // Skips navigation when there is no current application or main page.
            _ = Application.Current?.MainPage?.Navigation.PushAsync(new BrandsPage());
        }
    }
}
