/*
 * Holds the bindable state that every page shares and the bottom bar's commands. Each command
 * pushes a fresh page onto the current main page's navigation stack, so the pages pile up as the
 * user taps.
 */
using System.Windows.Input;
using RentaVik.Services;
using RentaVik.Views;

namespace RentaVik.ViewModels
{
    /// <summary>
    /// What every page binds: the bottom bar's colours and commands, the home icon, IsEmpty.
    /// </summary>
    public class BaseViewModel : MvvmHelpers.BaseViewModel
    {
        bool isEmpty;
        System.Drawing.Color brandColor = System.Drawing.Color.Transparent;
        System.Drawing.Color productColor = System.Drawing.Color.Transparent;
        string connectColor = string.Empty;
        string aboutColor = string.Empty;
        string scanColor = string.Empty;

        public bool IsEmpty { get => isEmpty; set => SetProperty(ref isEmpty, value); }
        public System.Drawing.Color BrandColor { get => brandColor; set => SetProperty(ref brandColor, value); }
        public System.Drawing.Color ProductColor { get => productColor; set => SetProperty(ref productColor, value); }
        public string ConnectColor { get => connectColor; set => SetProperty(ref connectColor, value); }
        public string AboutColor { get => aboutColor; set => SetProperty(ref aboutColor, value); }
        public string ScanColor { get => scanColor; set => SetProperty(ref scanColor, value); }

        /// <summary>
        /// Each read of a command property builds a new Command, and each tap builds a new page.
        /// brandsTapped and homeTapped are virtual so that a page's view model can replace them.
        /// </summary>
        public virtual ICommand brandsTapped => new Command(() => Open(new BrandsPage()));
        public ICommand productsTapped => new Command(() => Open(new ProductTypesPage()));
        public ICommand scanTapped => new Command(() => Open(new ScanPage()));
        public ICommand connectTapped => new Command(() => Open(new ConnectPage()));
        public ICommand aboutTapped => new Command(() => Open(new AboutPage()));
        public virtual ICommand homeTapped => new Command(() => Open(new NavigationPage(new MainViewPage())));

        /// <summary>
        /// Tells the user when the app is offline.
        /// </summary>
        public async void CheckNetworkConnnection()
        {
            // Callers cannot await this check. The alert shows on the current main page once
            // APIConnection.CheckConnection reports false.
            if (!await APIConnection.CheckConnection())
                await Application.Current.MainPage.DisplayAlert("Alert", "No internet connection. Please check your connection and try again.", "Ok");
        }

        private static void Open(Page page)
        {
            // With no current application or main page, the tap does nothing. The push is not
            // awaited.
            Application.Current?.MainPage?.Navigation.PushAsync(page);
        }
    }
}
