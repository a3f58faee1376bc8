/*
 * Shows brands grouped under letter keys, with a side alphabet index that scrolls the list and
 * follows what is on screen. The constructor binds a BrandsViewModel built from the given brands.
 * Search text swaps the list source for a service result. Tapping an index letter highlights it
 * and scrolls to that group, while each appearing brand rebuilds the index with its letter
 * highlighted. Size changes refresh the brand rows, and the back button leads to a new ScanPage
 * when ScanPage sits under this page.
 */
using RentaVik.Logs;
using RentaVik.Models;
using RentaVik.Services;
using RentaVik.ViewModels;
using Microsoft.Maui.Graphics;
using MvvmHelpers;
using MvvmHelpers.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace RentaVik.Views
{
    public partial class ScanBrandsListView : ContentPage
    {
        /// <summary>
        /// Remembers the last tapped index label so it can be turned back to gray when another
        /// letter is tapped.
        /// </summary>
        Label _previousSelectedLabel;
        /// <summary>
        /// Passed as the second argument to the grouped brand search.
        /// </summary>
        string termId = null;
        /// <summary>
        /// Last size seen by OnSizeAllocated; both start at 0, so the first real allocation always
        /// gets through.
        /// </summary>
        double _width = 0;
        double _height = 0;
        /// <summary>
        /// Checked by LvwContacts_ItemAppearing to skip work; BuildAlphabetList sets it back to
        /// false.
        /// </summary>
        private bool isAlpListProcessing = false;
        public string PreviousHilightIndex = string.Empty;

        public ScanBrandsListView(List<Brand> brands)
        {
            InitializeComponent();
            this.BindingContext = new BrandsViewModel(brands);
        }

        protected override bool OnBackButtonPressed()
        {
            // Second-to-last entry of this page's stack, or null when the stack holds one page or
            // less.
            var prevPage = (Navigation?.NavigationStack.Count > 1) ? Navigation.NavigationStack[Navigation.NavigationStack.Count - 2] : null;
            // The top page is read from the application's main page stack, not from this page's
            // own Navigation.
            var navigation = Microsoft.Maui.Controls.Application.Current?.MainPage?.Navigation;
            var topPage = navigation?.NavigationStack.LastOrDefault();
            try
            {
                if (topPage != null && topPage.GetType().Name == "ScanBrandsListView")
                {
                    ScanBrandsListView topPageScrn = (ScanBrandsListView)topPage;
                    // If prevPage is null, GetType throws here and the catch falls back to the
                    // default back handling.
                    if (prevPage.GetType().Name.ToString().ToLower() == "scanpage")
                    {
                        // The list page is removed and a fresh ScanPage pushed; returning true
                        // marks the back press as handled, so no default pop follows.
                        navigation.RemovePage(topPage);
                        Microsoft.Maui.Controls.Application.Current?.MainPage?.Navigation.PushAsync(new ScanPage());
                        return true;
                    }
                    return base.OnBackButtonPressed();
                }
                return base.OnBackButtonPressed();
            }

            catch (Exception ex)
            {
                Logging.LogException(ex, "ScanBrandsListView", "OnBackButtonPressed");
                return base.OnBackButtonPressed();
            }

        }

        public async void onSearchChanged(object sender, SearchBar e)
        {
            var search1 = (SearchBar)sender;
            // The whole ItemsSource is replaced by the awaited grouped result for the current
            // search text.
            LvwContacts.ItemsSource = await BrandsService.GetGroupBrandList(search1.Text, termId);
        }

        private void BrandList_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Clearing the selection lets the same row be tapped again without it staying
            // selected.
            LvwContacts.SelectedItem = null;
        }

        public void OnTapped(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
            }
            catch (Exception ex)
            {
                Logging.LogException(ex, "ScanBrandsListView", "OnTapped");
            }
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // A repeat call with an unchanged size stops here, so the refresh below runs only when
            // the size differs.
            if (width == _width && height == _height)
            {
                return;
            }
            _width = width;
            _height = height;
            ShowExtraButtons(width, height);
        }

        private async void ShowExtraButtons(double width, double height)
        {
            try
            {
                var _brandsViewModel = new BrandsViewModel();
                // The refresh runs only when a newly built BrandsViewModel reports grouped data.
                if (_brandsViewModel.GroupedData != null && _brandsViewModel.GroupedData.Count > 0)
                {
                    aiLayout.IsVisible = true;
                    ai.IsRunning = true;
                    List<ObservableGroupCollection<string, Brand>> gBrands = (List<ObservableGroupCollection<string, Brand>>)LvwContacts.ItemsSource;
                    if (gBrands != null)
                    {
                        List<Brand> vmBrands = await BrandsService.GetBrands();
                        foreach (var g in gBrands)
                        {
                            List<Brand> brands = g.getItems.ToList();
                            // Portrait, e.g. 400 by 800, only raises property change on each
                            // brand; landscape first copies the title from the service brand with
                            // the same nid.
                            if (width < height)
                            {
                                foreach (Brand br in brands)
                                {
                                    br.OnPropertyChanged();
                                }
                            }
                            else
                            {
                                brands.ForEach(br =>
                                {
                                    // FirstOrDefault returns null when no service brand has this
                                    // nid, and reading title then throws; the catch below logs it
                                    // and hides the spinner.
                                    br.title = vmBrands.FirstOrDefault(vmb => vmb.nid == br.nid).title;
                                    br.OnPropertyChanged();
                                });
                            }
                        }
                    }

                    // The spinner is hidden here on success and also in the catch block.
                    ai.IsRunning = false;
                    aiLayout.IsVisible = false;
                }
            }
            catch (Exception ex)
            {
                Logging.LogException(ex, "ScanBrandsListView", "ShowExtraButtons");
                ai.IsRunning = false;
                aiLayout.IsVisible = false;
            }
        }

        private void TapGestureRecognizer_Tapped(object sender, TappedEventArgs e)
        {
            try
            {
                var label = sender as Label;
                if (label != null)
                {
                    if (_previousSelectedLabel != null)
                    {
                        _previousSelectedLabel.TextColor = Colors.Gray;
                    }

                    string selectedLetter = label.Text;
                    label.TextColor = Color.FromArgb("#15AFFB");
                    _previousSelectedLabel = label;

                    var gBrands = (IEnumerable<ObservableGroupCollection<string, Brand>>)LvwContacts.ItemsSource;
                    // Keys match without regard to case, so a label "a" finds group "A".
                    var group = gBrands.FirstOrDefault(group => group.Key.Equals(selectedLetter, StringComparison.OrdinalIgnoreCase));

                    if (group != null)
                    {
                        // Jumps, without animation, so the group's first brand sits at the top of
                        // the list.
                        LvwContacts.ScrollTo(group.First(), ScrollToPosition.Start , animated: false);
                    }
                }
            }
            catch (Exception ex)
            {
                Logging.LogException(ex, "ScanBrandsListView", "TapGestureRecognizer_Tapped");
            }
        }

        private void LvwContacts_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            if (isAlpListProcessing) // Prevent duplicate processing
                return;
            var item = e.Item as Brand;
            if (item != null)
                ProcessAlphabetList(item, e.ItemIndex).ConfigureAwait(false);
        }

        private async Task ProcessAlphabetList(Brand item, int e)
        {
            // Group keys in list order; an empty list when ItemsSource is null.
            List<string> filAlphaList = ((IEnumerable<ObservableGroupCollection<string, Brand>>)LvwContacts.ItemsSource)?.Select(g => g.Key).ToList() ?? new List<string>();
            // For a title such as "nike" this gives "N".
            var firstchar = item.title.Substring(0, 1).ToUpper(); // Get first letter of each item
            // The index holds the list's group keys; a first letter with no group gives "#".
            var key = filAlphaList.Any(a => a == firstchar) ? firstchar : "#";
            // With keys A, B, C, a brand titled "Zeta" maps to "#" and no rebuild happens; a
            // rebuild runs when the letter matches a key or when there are no keys at all.
            if (!(key.Equals("#") && filAlphaList.Any())) // prevent updating multiple times with # if already set
            {
                BuildAlphabetList(key, filAlphaList);
            }
        }

        void BuildAlphabetList(string key, List<string> filAlphaList)
        {
            var alist = new ObservableCollection<Item>();
            // With no group keys the index falls back to BrandsService.AlpList.
            var actualList = filAlphaList.Count > 0 ? filAlphaList : BrandsService.AlpList;
            foreach (var alp in actualList)
            {
                // Only the entry equal to key gets the highlight color; all others are black, and
                // all use size 14.
                if (alp == key)
                {
                    alist.Add(new Item() { Text = alp, TextColor = Color.FromArgb("#15AFFB"), TextSize = 14 });
                }
                else
                {
                    alist.Add(new Item { Text = alp, TextColor = Colors.Black, TextSize = 14 });
                }
            }
            isAlpListProcessing = false;
            // Assigning a new collection replaces the whole index at once.
            AlpListView.ItemsSource = alist;
        }
    }
}
