/*
 * Checks start-up: the main page is a navigation page rooted at the home page, whose title comes
 * from settings, and the brands service finishes loading fourteen brands.
 */
using RentaVik.Services;
using RentaVik.Views;

namespace RentaVik.Tests;

public class StartTests
{
    [Fact]
    public async Task App_opens_home_in_a_navigation_page_with_the_settings_title_and_loads_brands()
    {
        var home = await TestHost.Home();

        var navigation = Assert.IsType<NavigationPage>(TestHost.App.MainPage);
        Assert.IsType<MainViewPage>(navigation.RootPage);
        Assert.Equal("Cruelty-Free Guide - DEV", home.Title);
        await TestHost.WaitFor(() => BrandsService.brandsLoaded, "brands");
        Assert.Equal(14, (await BrandsService.GetBrands()).Count);
    }
}
