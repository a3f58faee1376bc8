/*
 * Tests the product-type screen reached from the bottom bar. Its view model exposes four category
 * groups that start empty and act as an accordion: tapping a header fills that group and closes
 * any other. Headers are tapped by building a cell from the list's GroupHeaderTemplate and binding
 * it to the chosen group. Selecting a product opens its brands page, whose list and search bar are
 * checked. A last test calls CategoryService directly for ordering and key lookup.
 */
using RentaVik.Models;
using RentaVik.Services;
using RentaVik.ViewModels;
using RentaVik.Views;

namespace RentaVik.Tests;

public class ProductTypesTests
{
    private static async Task<ProductTypesPage> OpenFromBottomBar()
    {
        var home = await TestHost.Home();
        TestHost.Tap(TestHost.Icon(home, "productsbottomnav.png"));
        var page = await TestHost.WaitForTop<ProductTypesPage>();
        // The groups load asynchronously, so the page can be on top before its four groups exist.
        await TestHost.WaitFor(() => Groups(page).Count == 4, "the product groups");
        return page;
    }

    private static List<CategoryGroup> Groups(ProductTypesPage page) =>
        ((CategoryGroupViewModel)page.BindingContext).Products;

    private static void TapHeader(ProductTypesPage page, string name)
    {
        // CreateContent gives a fresh header cell; binding it to the group is what makes its tap
        // act on that group.
        var header = (ViewCell)page.FindByName<ListView>("LvwProducts").GroupHeaderTemplate.CreateContent();
        header.BindingContext = Groups(page).Single(g => g.CategoryName == name);
        TestHost.Tap(header.View);
    }

    [Fact]
    public async Task Products_tab_lists_vocabularies_opens_one_and_a_product_opens_its_brands()
    {
        var page = await OpenFromBottomBar();
        Assert.Equal("Product Types", page.Title);
        Assert.Equal(new[] { "cosmetics", "personal care", "household products", "animal care" }, Groups(page).Select(g => g.CategoryName));
        Assert.All(Groups(page), g => Assert.Empty(g));

        TapHeader(page, "personal care");
        var open = Groups(page).Single(g => g.Count > 0);
        // An open group shows arrow_a; closed ones show arrow_b, as the next test checks.
        Assert.Equal(("personal care", "arrow_a.png"), (open.CategoryName, open.GroupIcon));
        Assert.Equal(new[] { "Body Wash", "Deodorant" }, open.Select(p => p.ProductName));

        page.FindByName<ListView>("LvwProducts").SelectedItem = open[0];
        var brands = await TestHost.WaitForTop<BrandsPage>();
        Assert.Equal("Body Wash", brands.Title);
        // The brands page takes its colour from the chosen product, compared here as an exact ARGB
        // value.
        Assert.Equal(System.Drawing.Color.FromArgb(255, 0xED, 0x15, 0x55), ((BrandsViewModel)brands.BindingContext).ProductColor);
        var list = brands.FindByName<ListView>("LvwContacts");
        // ItemsSource is null until the brands load, so it counts as empty and the wait below
        // keeps polling.
        IEnumerable<string> Titles() => ((IEnumerable<ObservableGroupCollection<string, Brand>>)list.ItemsSource ?? []).SelectMany(g => g).Select(b => b.title);
        await TestHost.WaitFor(() => Titles().Count() == 4, "the product's brands");
        Assert.Equal(new[] { "Acure", "Attitude", "Dr. Bronner's", "Everyday Shea" }, Titles());

        // Searching for a must keep the three titles containing it in either case: Acure and
        // Attitude match on the capital, and Dr. Bronner's drops out.
        brands.FindByName<SearchBar>("searchBar").Text = "a";
        await TestHost.WaitFor(() => Titles().Count() == 3, "the search within the product");
        Assert.Equal(new[] { "Acure", "Attitude", "Everyday Shea" }, Titles());
    }

    [Fact]
    public async Task One_group_is_open_at_a_time_and_tapping_the_open_one_closes_it()
    {
        var page = await OpenFromBottomBar();

        TapHeader(page, "cosmetics");
        // Opening a second group closes the first, so only household products has rows and
        // cosmetics is back to arrow_b.
        TapHeader(page, "household products");
        Assert.Equal(new[] { "household products" }, Groups(page).Where(g => g.Count > 0).Select(g => g.CategoryName));
        Assert.Equal("arrow_b.png", Groups(page)[0].GroupIcon);

        // Tapping the open header again closes it, leaving every group empty.
        TapHeader(page, "household products");
        Assert.All(Groups(page), g => Assert.Empty(g));
        Assert.Equal("arrow_b.png", Groups(page)[2].GroupIcon);
    }

    [Fact]
    public async Task Categories_get_their_display_sequence_and_an_unknown_key_ends_the_lookup()
    {
        _ = TestHost.App;
        var categories = await CategoryService.GetCategories();
        // Categories must come back by descending display sequence, two per value from 3 down to
        // 0.
        Assert.Equal(new[] { 3, 3, 2, 2, 1, 1, 0, 0 }, categories.Select(c => c.DisplaySequence));

        // Keys are looked up in order and the lookup stops at the first unknown one: 1 gives Skin
        // Care, 99 is unknown, so 2 is never reached.
        var found = await CategoryService.GetCategoriesByKeys("1, 99, 2");
        Assert.Equal(new[] { "Skin Care" }, found.Select(c => c.term));
    }
}
