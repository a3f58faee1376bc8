/*
 * xUnit tests that drive the brand list through TestHost with no screen. They open the list from
 * the home tile, wait for the nine letter groups the brand data yields, and check grouping,
 * search, the letter index, the legend, the details page and BrandsService. Helpers build cells
 * from the list's own templates and bind them to items, so rows and headers are checked as they
 * would be shown. Two tests reach private members by reflection (the list's pending scroll and
 * APIConnection's file URL), and the one that changes a value restores it.
 */
using RentaVik.Models;
using RentaVik.Services;
using RentaVik.ViewModels;
using RentaVik.Views;
using Color = Microsoft.Maui.Graphics.Color;

namespace RentaVik.Tests;

public class BrandsTests
{
    private static async Task<BrandsPage> OpenFromHomeTile()
    {
        var home = await TestHost.Home();
        // Picks the first frame whose tap recognizer has no Command, so the test depends on the
        // brands tile being that frame.
        var tile = TestHost.All<Frame>(home).First(f => f.GestureRecognizers.OfType<TapGestureRecognizer>().Any(t => t.Command == null));
        TestHost.Tap(tile);
        var page = await TestHost.WaitForTop<BrandsPage>();
        // The brands arrive asynchronously, so the test waits until all nine groups are there.
        await TestHost.WaitFor(() => Groups(page).Count == 9, "the brand groups");
        return page;
    }

    /// <summary>
    /// Before the list has items, ItemsSource is null, so this gives an empty list and the waits
    /// keep polling.
    /// </summary>
    private static List<ObservableGroupCollection<string, Brand>> Groups(BrandsPage page) =>
        (List<ObservableGroupCollection<string, Brand>>)page.FindByName<ListView>("LvwContacts").ItemsSource ?? new();

    private static IEnumerable<string> Keys(BrandsPage page) => Groups(page).Select(g => g.Key);

    /// <summary>
    /// Builds a cell as the ListView would and binds it to the item, so its labels and images show
    /// their bound values.
    /// </summary>
    private static ViewCell Cell(DataTemplate template, object item)
    {
        var cell = (ViewCell)template.CreateContent();
        cell.BindingContext = item;
        return cell;
    }

    private static List<string> Texts(Element element) =>
        TestHost.All<Label>(element).Select(l => l.Text).ToList();

    [Fact]
    public async Task Home_tile_opens_the_brand_list_in_letter_groups_with_rows_headers_and_index()
    {
        var page = await OpenFromHomeTile();
        var list = page.FindByName<ListView>("LvwContacts");

        // Titles that do not start with a letter, such as 7th Heaven, fall under #. A letter with
        // no brands gets no group.
        Assert.Equal(new[] { "#", "A", "B", "C", "D", "E", "M", "S", "Z" }, Keys(page));
        Assert.Equal(new[] { "Acure", "Alba Botanica", "Attitude" }, Groups(page)[1].Select(b => b.title));
        Assert.Equal(new[] { "A" }, Texts(Cell(list.GroupHeaderTemplate, Groups(page)[1])));

        var attitude = Cell(list.ItemTemplate, Groups(page)[1][2]);
        Assert.Equal(new[] { "Attitude" }, Texts(attitude));
        // An image with no file source counts as an empty name, so a missing badge shows as "".
        Assert.Equal(new[] { "lblogocolor.png", "canadian.png", "" },
            TestHost.All<Image>(attitude).Select(i => (i.Source as FileImageSource)?.File ?? ""));

        var index = page.FindByName<ListView>("AlpListView");
        // The index holds exactly one letter per group, in group order.
        Assert.Equal(Keys(page), ((IEnumerable<Item>)index.ItemsSource).Select(i => i.Text));
        Assert.Equal(new[] { "M" }, Texts(Cell(index.ItemTemplate, new Item { Text = "M" })));
    }

    [Fact]
    public async Task Search_text_narrows_the_groups_and_clearing_it_shows_all()
    {
        var page = await OpenFromHomeTile();
        var searchBar = page.FindByName<SearchBar>("searchBar");

        // The search ignores case and matches anywhere in the title: "CO" finds Beautycounter,
        // cocokind and Ecover.
        searchBar.Text = "CO";
        await TestHost.WaitFor(() => Groups(page).Count == 3, "the search result");
        Assert.Equal(new[] { "Beautycounter", "cocokind", "Ecover" }, Groups(page).SelectMany(g => g).Select(b => b.title));

        searchBar.Text = "";
        await TestHost.WaitFor(() => Groups(page).Count == 9, "all groups again");

        // Setting onSearchChanged on the view model filters the same way as typing in the search
        // bar.
        var viewModel = (BrandsViewModel)page.BindingContext;
        viewModel.onSearchChanged = "CO";
        Assert.Equal("CO", viewModel.onSearchChanged);
        await TestHost.WaitFor(() => viewModel.GroupedData.Count == 3, "the search through the view model");
    }

    [Fact]
    public async Task Tapping_an_index_letter_scrolls_to_its_first_brand_and_highlights_it()
    {
        var page = await OpenFromHomeTile();
        var list = page.FindByName<ListView>("LvwContacts");
        var index = page.FindByName<ListView>("AlpListView");

        var letter = (Label)Cell(index.ItemTemplate, new Item { Text = "E" }).View;
        TestHost.Tap(letter);

        // With no screen the list keeps the scroll for its renderer.
        var scroll = typeof(ListView).GetField("_pendingScroll", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)!.GetValue(list);
        // The scroll target is the first brand of the E group.
        Assert.Equal("Ecover", ((Brand)((ITemplatedItemsListScrollToRequestedEventArgs)scroll).Item).title);
        // The tapped letter turns #15AFFB, the index's highlight colour.
        Assert.Equal(Color.FromArgb("#15AFFB"), letter.TextColor);
    }

    [Fact]
    public async Task Rows_appearing_while_scrolling_highlight_their_letter()
    {
        var page = await OpenFromHomeTile();
        var list = page.FindByName<ListView>("LvwContacts");
        var index = page.FindByName<ListView>("AlpListView");
        // SingleOrDefault throws if two letters are highlighted at once, so this also checks that
        // only one letter is.
        string Highlighted() => ((IEnumerable<Item>)index.ItemsSource)
            .SingleOrDefault(i => i.TextColor.Equals(Color.FromArgb("#15AFFB")))?.Text;

        // Groups 0, 6 and 3 are #, M and C, following the key order checked above. Each appearing
        // row moves the highlight to its group's letter.
        list.SendCellAppearing(Cell(list.ItemTemplate, Groups(page)[0][0]));
        await TestHost.WaitFor(() => Highlighted() == "#", "# highlighted");
        list.SendCellAppearing(Cell(list.ItemTemplate, Groups(page)[6][0]));
        await TestHost.WaitFor(() => Highlighted() == "M", "M highlighted");
        list.SendCellAppearing(Cell(list.ItemTemplate, Groups(page)[3][0]));
        // Lower-case cocokind still highlights C.
        await TestHost.WaitFor(() => Highlighted() == "C", "C highlighted for cocokind");
    }

    [Fact]
    public async Task Key_button_shows_the_legend_and_tapping_the_legend_hides_it()
    {
        var page = await OpenFromHomeTile();
        // The first two tappable frames are taken as the key button and the legend, in that order.
        var frames = TestHost.All<Frame>(page).Where(f => f.GestureRecognizers.Count > 0).ToList();
        var (key, legend) = (frames[0], frames[1]);
        Assert.True(key.IsVisible);
        Assert.False(legend.IsVisible);

        TestHost.Tap(key);
        Assert.False(key.IsVisible);
        Assert.True(legend.IsVisible);
        Assert.Contains("Canadian company", Texts(legend));

        TestHost.Tap(legend);
        Assert.True(key.IsVisible);
        Assert.False(legend.IsVisible);
    }

    [Fact]
    public async Task Choosing_a_brand_opens_its_details_with_badges_and_product_categories()
    {
        var page = await OpenFromHomeTile();
        // Setting SelectedItem opens the details page for Attitude, the third row of group A.
        page.FindByName<ListView>("LvwContacts").SelectedItem = Groups(page)[1][2];

        var details = await TestHost.WaitForTop<BrandsDetailsView>();
        Assert.Equal("Attitude", details.Title);
        Assert.Equal("Attitude", details.FindByName<Label>("lblTitle").Text);
        // The navigation bar and home icons are filtered out so that only the brand's badges
        // remain.
        Assert.Equal(new[] { "lblogocolor.png", "canadian.png", "" },
            TestHost.All<Image>(details).Select(i => (i.Source as FileImageSource)?.File ?? "").Where(f => !f.EndsWith("nav.png") && f != "home.png"));
        // Categories load in the background, so the test waits for both labels.
        await TestHost.WaitFor(() => Texts(details.FindByName<VerticalStackLayout>("categoriesLayout")).Count == 2, "categories");
        Assert.Equal(new[] { "Body Wash", "Laundry" }, Texts(details.FindByName<VerticalStackLayout>("categoriesLayout")));
    }

    [Fact]
    public async Task Brand_service_groups_searches_and_filters_by_term()
    {
        // Reading TestHost.App makes sure the app is built before the services are called.
        _ = TestHost.App;
        var all = await BrandsService.GetGroupBrandList();
        Assert.Equal("#", all[0].Key);
        Assert.Equal(new[] { "7th Heaven" }, all[0].Select(b => b.title));
        Assert.Equal(new[] { "cocokind" }, all.Single(g => g.Key == "C").Select(b => b.title));

        // A search for "a" with "1" as the second argument keeps 7th Heaven, Acure and Alba
        // Botanica, in group order.
        var searched = await BrandsService.GetGroupBrandList("a", "1");
        Assert.Equal(new[] { "7th Heaven", "Acure", "Alba Botanica" }, searched.SelectMany(g => g).Select(b => b.title));
        // A search that matches nothing gives no groups at all, not empty ones.
        Assert.Empty(await BrandsService.GetGroupBrandList("no such brand"));

        var term = await BrandsService.GetBrandListByTermId("9");
        Assert.Equal(new[] { "Attitude", "Better Life", "Ecover", "Method", "Seventh Generation" },
            term.SelectMany(g => g).Select(b => b.title));
    }

    [Fact]
    public async Task An_empty_brands_download_keeps_the_loaded_brands_and_the_next_call_downloads_again()
    {
        _ = TestHost.App;
        await BrandsService.GetBrands();
        // FileURL is a private static field of APIConnection. Pointing it at a missing file makes
        // the next download come back empty.
        var fileUrl = typeof(APIConnection).GetField("FileURL", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)!;
        var url = (string)fileUrl.GetValue(null);
        fileUrl.SetValue(null, url + ".missing");
        // Clearing brandsLoaded forces the next GetBrands call to download again.
        BrandsService.brandsLoaded = false;
        try
        {
            // The empty download keeps the 14 brands already loaded and leaves brandsLoaded false,
            // so lookups by id still work.
            Assert.Equal(14, (await BrandsService.GetBrands()).Count);
            Assert.False(BrandsService.brandsLoaded);
            Assert.Equal("Acure", BrandsService.GetBrandById("101").title);
        }
        finally
        {
            // The field is static and shared, so it is restored in finally; otherwise a failed
            // assertion would leave later tests pointing at the missing file.
            fileUrl.SetValue(null, url);
        }

        // With the URL back, the next call downloads again and sets brandsLoaded.
        Assert.Equal(14, (await BrandsService.GetBrands()).Count);
        Assert.True(BrandsService.brandsLoaded);
    }
}
