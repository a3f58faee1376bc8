/*
 * Starts the app on the main view page inside a navigation stack.
 */
using RentaVik.Views;

namespace RentaVik;

public class App : Application
{
    public App()
    {
        MainPage = new NavigationPage(new MainViewPage());
    }
}
