/*
 * Code-behind for a page that lists brands in a grouped list (LvwContacts) beside a letter index
 * (AlpListView). Either constructor builds the item templates and binds a BrandsViewModel. Typing
 * in the search bar replaces the list's source with groups fetched from BrandsService for the text
 * and termId. As rows appear, a flat, sorted copy of the brands with one entry per letter is built
 * once and cached in hidBrandList; the appearing row's index then picks the letter to highlight,
 * and the index is rebuilt only when that letter changes. Tapping a letter scrolls to its group,
 * and tapping a brand label opens its details page.
 */
using System.Collections.ObjectModel;

using RentaVik.ViewModels;
using RentaVik.Models;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Storage;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Controls.Xaml;
using System.Collections.Generic;
using RentaVik.Services;
using Microsoft.Maui.Platform;

namespace RentaVik.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BrandsPage : ContentPage
    {
        /// <summary>
        /// The index label last highlighted by a tap; it is turned back to black when a different
        /// label is tapped.
        /// </summary>
        private Label _previousSelectedLabel;
        public string V { get; }
        public string ProductName { get; }

        /// <summary>
        /// Stays null with the parameterless constructor, and is passed as-is to GetGroupBrandList.
        /// </summary>
        private string termId = null;

        /// <summary>
        /// Last size seen by OnSizeAllocated, so repeated calls with an unchanged size do nothing.
        /// </summary>
        double _width = 0;
        double _height = 0;

        /// <summary>
        /// Filtered brands plus one placeholder Brand per letter, sorted by title; the appearing
        /// row's index is looked up here. It is rebuilt only while empty.
        /// </summary>
        private List<Brand> hidBrandList = new List<Brand>();
        /// <summary>
        /// Distinct first letters of the filtered brands, with "#" for characters not in
        /// BrandsService.AlpList; it feeds BuildAlphabetList.
        /// </summary>
        private List<string> alpList = new List<string>();

        /// <summary>
        /// Set while an alphabet pass runs, so ItemAppearing events that arrive meanwhile are
        /// dropped rather than queued.
        /// </summary>
        private bool isAlpListProcessing = false;

        /// <summary>
        /// Letter currently highlighted in the index; it is empty until the first pass, which is
        /// handled as a special case.
        /// </summary>
        public string PreviousHilightIndex = string.Empty;

        public BrandsPage()
        {
            InitializeComponent();
            BuildTemplates();

            BindingContext = new BrandsViewModel();
        }

        /// <summary>
        /// typeID must not be null, because ToString is called on it before the view model is
        /// created.
        /// </summary>
        public BrandsPage(string typeID, string productName)
        {
            InitializeComponent();
            BuildTemplates();

            termId = typeID.ToString();

            BindingContext = new BrandsViewModel(termId, productName);
        }

        /// <summary>
        /// Must run after InitializeComponent, since it assigns LvwContacts.ItemTemplate on the
        /// control that call creates.
        /// </summary>
        private void BuildTemplates()
        {
            BuildGroupHeaderTemplate();
            BuildIndexTemplate();
            LvwContacts.ItemTemplate = new DataTemplate(new BrandCellTemplate().LoadDataTemplate);
        }

        /// <summary>
        /// Uses the sender's Text, not the second parameter. hidBrandList and alpList are not reset
        /// here, so the index keeps using the lists built before the search.
        /// </summary>
        public async void onSearchChanged(object sender, SearchBar e)
        {
            var u = (SearchBar)sender;
            var result = await BrandsService.GetGroupBrandList(u.Text, termId);
            LvwContacts.ItemsSource = result;
        }

        /// <summary>
        /// Clearing the selection keeps the tapped row from staying highlighted.
        /// </summary>
        private void BrandList_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            LvwContacts.SelectedItem = null;
        }

        #region process alphabet list on item appearing

        /// <summary>
        /// The pass is started without awaiting, so this handler returns at once and the flag alone
        /// prevents overlapping runs.
        /// </summary>
        private void LvwContacts_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            if (isAlpListProcessing)
                return;

            var item = e.Item as Brand;
            if (item != null)
                ProcessAlphabetList(item, e.ItemIndex).ConfigureAwait(false);
        }

        /// <summary>
        /// Builds hidBrandList and alpList on first use, then maps the row index e to a letter and
        /// rebuilds the index only when the letter changes. Any exception is logged and the flag is
        /// still cleared at the end.
        /// </summary>
        private async Task ProcessAlphabetList(Brand item, int e)
        {
            try
            {
                    isAlpListProcessing = true;

                    if (hidBrandList.Count == 0)
                    {
                        var brands = await BrandsService.GetBrands();

                        // The hidden hdnTermId and hdnTermName labels carry the category id and
                        // name filter; empty text means no filtering.
                        var itemId = string.IsNullOrEmpty(hdnTermId.Text) ? string.Empty : hdnTermId.Text;
                        var searchText = string.IsNullOrEmpty(hdnTermName.Text) ? string.Empty : hdnTermName.Text;

                        if (!string.IsNullOrEmpty(searchText))
                        {
                            // Case-insensitive substring match, done by lowering both the title
                            // and the search text.
                            brands = brands
                                .Where(x => x.title.ToLower().Contains(searchText.ToLower()))
                                .ToList();
                        }

                        if (!string.IsNullOrEmpty(itemId))
                        {
                            var fBrands = new List<Brand>();

                            foreach (var brand in brands)
                            {
                                if (!string.IsNullOrEmpty(brand.category_ids?.Trim()))
                                {
                                    // category_ids is comma-separated and each id is trimmed
                                    // before comparing; for example "3, 7" splits into "3" and "
                                    // 7", so itemId "7" matches.
                                    var ids = brand.category_ids.Split(',');
                                    if (ids.Any(i => i.Trim() == itemId))
                                        fBrands.Add(brand);
                                }
                            }

                            brands = fBrands;
                        }

                        hidBrandList = brands.ToList();

                        // Example: "Audi" gives "A"; a title whose upper-cased first character is
                        // not in AlpList gives "#". A null or empty title throws here and lands in
                        // the catch.
                        alpList = hidBrandList
                            .Select(x => BrandsService.AlpList.Contains(x.title[0].ToString().ToUpper()) ? x.title[0].ToString().ToUpperInvariant() : "#")
                            .Distinct()
                            .ToList();

                        // Each letter is added as a Brand whose title is just that letter; a
                        // string sorts before longer strings it prefixes, so after the sort "A"
                        // lands just ahead of "Audi" and "Alfa".
                        alpList.ForEach(x =>
                        {
                            hidBrandList.Add(new Brand { title = x });
                        });

                        hidBrandList = hidBrandList
                            .OrderBy(x => x.title)
                            .ToList();
                    }

                    if (hidBrandList != null && hidBrandList.Count > 0)
                    {   
                        // Clamps an index past the end to the last entry; with 10 entries an index
                        // of 12 becomes 9.
                        e = hidBrandList.Count <= e ? hidBrandList.Count - 1 : e;

                        string key = hidBrandList[e]?.title;

                        if (!string.IsNullOrEmpty(key))
                        {
                            // The key is the title's upper-case first character, or "#" when that
                            // character is not in BrandsService.AlpList.
                            key = BrandsService.AlpList.Contains(key[0].ToString().ToUpper()) ? key[0].ToString().ToUpperInvariant() : "#";

                            // On the first pass "#" is highlighted instead of the computed key,
                            // while the key is still stored, so the next different letter triggers
                            // a rebuild.
                            if (string.IsNullOrEmpty(PreviousHilightIndex))
                            {
                                BuildAlphabetList("#", alpList);
                                PreviousHilightIndex = key;
                            }
                            else if (PreviousHilightIndex != key)
                            {
                                BuildAlphabetList(key, alpList);
                                PreviousHilightIndex = key;
                            }
                            else
                            {
                                PreviousHilightIndex = key;
                            }
                        }
                    }                    
            }
            catch (Exception ex)
            {
                Logs.Logging.LogsInterface(ex.Message);
            }

            // Cleared after the try/catch so a failed pass does not block later ItemAppearing
            // events.
            isAlpListProcessing = false;
        }

        /// <summary>
        /// Repeats the build-and-highlight steps of ProcessAlphabetList, taking only an index; a
        /// change to either body should be mirrored in the other.
        /// </summary>
        private async Task ProcessAlhabetList(int index)
        {
            isAlpListProcessing = true;
            try
            {
                if (hidBrandList.Count == 0)
                {
                    var brands = await BrandsService.GetBrands();

                    var itemId = string.IsNullOrEmpty(hdnTermId.Text) ? string.Empty : hdnTermId.Text;
                    var searchText = string.IsNullOrEmpty(hdnTermName.Text) ? string.Empty : hdnTermName.Text;

                    if (!string.IsNullOrEmpty(searchText))
                    {
                        brands = brands
                            .Where(x => x.title.ToLower().Contains(searchText.ToLower()))
                            .ToList();
                    }

                    if (!string.IsNullOrEmpty(itemId))
                    {
                        var fBrands = new List<Brand>();

                        foreach (var brand in brands)
                        {
                            if (!string.IsNullOrEmpty(brand.category_ids?.Trim()))
                            {
                                var ids = brand.category_ids.Split(',');
                                if (ids.Any(i => i.Trim() == itemId))
                                    fBrands.Add(brand);
                            }
                        }

                        brands = fBrands;
                    }

                    hidBrandList = brands.ToList();

                    alpList = hidBrandList
                        .Select(x => BrandsService.AlpList.Contains(x.title[0].ToString().ToUpper()) ? x.title[0].ToString().ToUpperInvariant() : "#")
                        .Distinct()
                        .ToList();

                    alpList.ForEach(x =>
                    {
                        hidBrandList.Add(new Brand { title = x });
                    });

                    hidBrandList = hidBrandList
                        .OrderBy(x => x.title)
                        .ToList();
                }

                if (hidBrandList != null && hidBrandList.Count > 0)
                {
                    index = hidBrandList.Count <= index ? hidBrandList.Count - 1 : index;

                    string key = hidBrandList[index]?.title;

                    if (!string.IsNullOrEmpty(key))
                    {
                        key = BrandsService.AlpList.Contains(key[0].ToString().ToUpper()) ? key[0].ToString().ToUpperInvariant() : "#";

                        if (string.IsNullOrEmpty(PreviousHilightIndex))
                        {
                            BuildAlphabetList("#", alpList);
                            PreviousHilightIndex = key;
                        }
                        else if (PreviousHilightIndex != key)
                        {
                            BuildAlphabetList(key, alpList);
                            PreviousHilightIndex = key;
                        }
                        else
                        {
                            PreviousHilightIndex = key;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logs.Logging.LogsInterface(ex.Message);
            }

            isAlpListProcessing = false;
        }

        /// <summary>
        /// Creates a fresh collection on every call and assigns it as the index source, so the
        /// previous highlight disappears with the old items. An empty filAlphaList falls back to
        /// the full BrandsService.AlpList.
        /// </summary>
        private void BuildAlphabetList(string key, List<string> filAlphaList)
        {
            ObservableCollection<Item> obc = new ObservableCollection<Item>();

            var alpList = filAlphaList.Count > 0 ? filAlphaList : BrandsService.AlpList;

            foreach (string item in alpList)
            {
                // Only the entry equal to key gets the highlight colour; all entries keep size 14.
                // A key absent from the list leaves every entry black.
                if (item == key)
                {
                    obc.Add(
                        new Item
                        {
                            Text = item,
                            TextColor = Color.FromArgb("#15AFFB"),
                            TextSize = 14
                        }
                    );
                }
                else
                {
                    obc.Add(
                        new Item
                        {
                            Text = item,
                            TextColor = Colors.Black,
                            TextSize = 14
                        }
                    );
                }
            }

            isAlpListProcessing = false;
            AlpListView.ItemsSource = obc;
        }

        #endregion

        private void OnTapped(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
            }
            catch (Exception ex)
            {
                Logs.Logging.LogException(ex, "BrandsPage", "OnTapped");
            }
        }

        /// <summary>
        /// Compares against the stored size because this override can be called repeatedly with the
        /// same dimensions.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            if (width != _width || height != _height)
            // set size to fit in landscape and portrait
            {
                _width = width;
                _height = height;
                ShowExtraButtons(width, height);
            }
        }

        /// <summary>
        /// Walks the groups only when the list holds grouped brands. Portrait (width below height)
        /// reassigns each title to itself and raises a change, while landscape copies each title
        /// from the freshly fetched brand with the same nid. A brand with no nid match throws
        /// inside the lambda, and the catch logs it.
        /// </summary>
        async void ShowExtraButtons(double width, double height)
        {
            try
            {
                if (LvwContacts.ItemsSource is List<ObservableGroupCollection<string, Brand>> gBrands)
                {
                    var br = await BrandsService.GetBrands();
                    var vmBrands = br;

                    foreach (var brands in gBrands)
                    {
                        var librands = brands.getItems.ToList();

                        if (width < height)
                        {
                            foreach (var item in librands)
                            {
                                item.title = item.title;
                                item.OnPropertyChanged();
                            }
                        }
                        else
                        {
                            librands.ForEach(br =>
                            {
                                br.title = vmBrands.FirstOrDefault(vmb => vmb.nid == br.nid).title;
                                br.OnPropertyChanged();
                            });
                        }
                    }
                }

                // Hides the loading indicator that TapGestureRecognizer_Tapped also shows; these
                // lines run only when the try completes.
                ai.IsRunning = false;
                aiLayout.IsVisible = false;
            }
            catch (Exception ex)
            {
                Logs.Logging.LogException(ex, "BrandsPage", "ShowExtraButtons");
            }
        }

        private void LvwContacts_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
        }

        /// <summary>
        /// Only a Contact selection is cleared; an item of any other type stays selected.
        /// </summary>
        void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Contact contact = e.CurrentSelection.FirstOrDefault() as Contact;

            if (contact != null)
            {
                ((CollectionView)sender).SelectedItem = null;
            }
        }

        /// <summary>
        /// Looks for a brand whose title equals the tapped label's text exactly, stops at the first
        /// group containing one, and pushes its details page through the main page's navigation.
        /// When there is no current application or main page, nothing is pushed.
        /// </summary>
        void Item_Tapped(object sender, Microsoft.Maui.Controls.TappedEventArgs e)
        {
            var lbl = sender as Label;
            if (lbl != null)
            {
                var labelText = lbl.Text;

                if (LvwContacts.ItemsSource is List<ObservableGroupCollection<string, Brand>> brs)
                {
                    var lstbrands = BrandsService.GetBrands();

                    foreach (var brand in brs)
                    {
                        var brands = brand.getItems.ToList();
                        var selected = brands.Where(a => a.title == labelText).ToList();

                        if (selected.Count > 0)
                        {
                            Application.Current?.MainPage?.Navigation.PushAsync(new BrandsDetailsView(selected.FirstOrDefault(), labelText));
                            break;
                        }
                    }
                }
            }
        }

        #region Alpha List Tapped Event

        private void OnParentChanged(object sender, EventArgs e)
        {
            if (Parent != null)
            {
            }
        }

        /// <summary>
        /// The indicator is shown on entry and hidden at the end whether or not the scroll
        /// succeeds, since both try blocks only log.
        /// </summary>
        private void TapGestureRecognizer_Tapped(object sender, Microsoft.Maui.Controls.TappedEventArgs e)  
        {
            aiLayout.IsVisible = true;
            ai.IsRunning = true;

            try
            {
                if (sender is Label clickedLabel)
                {
                    // Tapping the already highlighted label does nothing, so the list is not
                    // scrolled again.
                    if (_previousSelectedLabel != clickedLabel)
                    {
                        if (_previousSelectedLabel != null)
                        {
                            _previousSelectedLabel.TextColor = Colors.Black;
                        }
                        
                        string selectedLetter = clickedLabel.Text;

                        clickedLabel.TextColor = Color.FromArgb("#15AFFB");
                        _previousSelectedLabel = clickedLabel;

                        // Find the first element in the ListView starting with the selected letter
                        if (LvwContacts.ItemsSource is List<ObservableGroupCollection<string, Brand>> brands)
                        {
                            // Find the group containing the item
                            var vm = brands.FirstOrDefault(group => group.Key.Equals(selectedLetter, StringComparison.OrdinalIgnoreCase));

                            if (vm != null)
                            {
                                // Get the actual item you want to scroll to
                                var item = vm.First() as Brand;

                                if (item != null)
                                {
                                    try
                                    {
                                        // Scroll to the selected item
                                        LvwContacts.ScrollTo(item, ScrollToPosition.Start, false);
                                    }
                                    catch (Exception ex)
                                    {
                                        Logs.Logging.LogException(ex, "BrandsPage", "TapGestureRecognizer_Tapped");
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logs.Logging.LogException(ex, "BrandsPage", "TapGestureRecognizer_Tapped");
            }

            ai.IsRunning = false;
            aiLayout.IsVisible = false;
        }

        #endregion

        /// <summary>
        /// Handler taking scroll arguments; it drops the search bar's focus whenever it runs.
        /// </summary>
        private void OnSearch_UnFocused(object sender, ScrolledEventArgs e)
        {
            searchBar.Unfocus();
        }

        /// <summary>
        /// Drops focus once the search button is pressed; the search itself runs from
        /// onSearchChanged.
        /// </summary>
        private void OnSearchButtonPressed(object sender, EventArgs e)
        {
            searchBar.Unfocus();
        }
    }
}
