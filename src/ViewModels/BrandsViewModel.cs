/*
 * Backs a brands list screen. It loads brands grouped by key from BrandsService: all brands, the
 * brands of one term, those matching a search within a term, or a supplied list. It then builds an
 * alphabet index from the group keys. Each constructor picks a LoadView overload, which resets
 * header colours and the key panel flags, records SelectedTermID, awaits the matching LoadBrands
 * and then calls BuildIndexList. Search setters and the text-changed command reload through
 * LoadBrands with the stored SelectedTermID, so that ID must be set first. Selecting a brand
 * highlights it in every group and pushes its details page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using RentaVik.Models;
using RentaVik.Services;
using RentaVik.Logs;
using RentaVik.ViewModels;
using System.Threading.Tasks;
using RentaVik.Views;
using Command = Microsoft.Maui.Controls.Command;

namespace RentaVik.ViewModels
{
    class BrandsViewModel : BaseViewModel
    {
        private string PreviousLabel = string.Empty;
        ObservableCollection<Item> _alphabetList;
        /// <summary>
        /// Term ID reused by every search reload. It is empty when brands are not filtered by term,
        /// so a search then runs without a term.
        /// </summary>
        private string SelectedTermID = string.Empty;
        /// <summary>
        /// BuildIndexList reads this field to derive index letters, and LoadBrands writes it before
        /// republishing it through GroupedData.
        /// </summary>
        List<ObservableGroupCollection<string, Brand>> _groupedData{ get; set; }
        /// <summary>
        /// Splits the literal into one-character strings, which gives 13 entries: "A", a space, "#"
        /// and the ten digits.
        /// </summary>
        private readonly List<string> NumList = "A #0123456789".ToCharArray().Select(x => x.ToString()).ToList();
        private Brand _selectedBrand { get; set; }
        private bool _showKey { get; set; }
        private bool _showKeyContant { get; set; }
        private bool _showAlphabetList { get; set; }
        private bool _showNumberList { get; set; }
        private Item _selectedLetter { get; set; }
        private Brand ? _oldSelectedBrand { get; set; }
        private TermViewModel? _selectedTerm { get; set; }
        /// <summary>
        /// Marks the currently chosen index letter; SelectedLetterIndexChanged finds the
        /// highlighted entry by comparing against this colour.
        /// </summary>
        readonly Color indexColor = Color.FromArgb("#15affb");
        public string hdnTermId { get; set; }
        public string hdnTermName { get; set; }
        /// <summary>
        /// Setting a non-null brand raises the change and then opens its details page. Setting null
        /// only clears the selection, without navigating.
        /// </summary>
        public Brand SelectedBrand
        {
            get
            {
                return _selectedBrand;
            }
            set
            {
                _selectedBrand = value;
                OnPropertyChanged("SelectedBrand");
                if (_selectedBrand != null)
                {
                    OpenSelectedItemAsync(_selectedBrand);
                }

            }
        }

        /// <summary>
        /// Null is ignored, so the last chosen letter stays. Other values restyle the index, and no
        /// change is raised for SelectedLetter itself.
        /// </summary>
        public Item SelectedLetter
        {
            get
            {
                return _selectedLetter;
            }
            set
            {
                if (value != null)
                {
                    _selectedLetter = value;
                    SelectedLetterIndexChanged(_selectedLetter);
                }
            }
        }
        public bool showKeyContant
        {
            get
            {
                return _showKeyContant;
            }
            set
            {
                _showKeyContant = value;
                OnPropertyChanged("showKeyContant");
            }
        }
        /// <summary>
        /// ShowActive has its own backing field and is separate from the IsBusy flag that
        /// LoadBrands sets.
        /// </summary>
        bool isBusy = false;
        public bool ShowActive
        {
            get
            {
                return isBusy;
            }
            set
            {
                isBusy = value;
                OnPropertyChanged("ShowActive");

            }
        }
        /// <summary>
        /// showKey and showKeyContant form the pair that SHKey toggles. LoadView writes their
        /// backing fields directly, so those resets raise no change notification.
        /// </summary>
        public bool showKey          
        {
            get
            {
                return _showKey;
            }
            set
            {
                _showKey = value;
                OnPropertyChanged("showKey");
            }
        }
        public bool ShowAlphabetList
        {
            get
            {
                return _showAlphabetList;
            }
            set
            {
                _showAlphabetList = value;
                OnPropertyChanged("ShowAlphabetList");
            }
        }
        public bool ShowNumberList
        {

            get
            {
                return _showNumberList;
            }
            set
            {
                _showNumberList = value;
                OnPropertyChanged("ShowNumberList");
            }

        }

        public List<ObservableGroupCollection<string, Brand>> GroupedData
        {
            get
            {
                return _groupedData;
            }
            set
            {
                _groupedData = value;
                OnPropertyChanged("GroupedData");
            }
        }
        public ObservableCollection<Item> AlphabetList
        {
            get
            {
                return _alphabetList;
            }
            set
            {
                _alphabetList = value;
                OnPropertyChanged("AlphabetList");
            }
        }
        public string _SearchText { get; set; }
        /// <summary>
        /// Unlike searchText, this setter raises no property change and calls LoadBrands without
        /// awaiting it, so the reload carries on after the setter returns.
        /// </summary>
        public string onSearchChanged
        {
            get
            {
                return _SearchText;
            }
            set
            {
                // Every distinct value is kept and reloads brands within the current term.
                if (this._SearchText != value)
                {
                    this._SearchText = value;
                    LoadBrands(this.SelectedTermID, value);
                }
            }
        }
        public string SearchText { get; set; }
        /// <summary>
        /// Each get of these expression-bodied command properties creates a new Command instance.
        /// </summary>
        public ICommand HomeTapped => new Command(GoToHome);
        public override ICommand homeTapped => HomeTapped;
        public ICommand keyTapped => new Command(SHKey);
        public ICommand shopingGuideTapped => new Command(ShopingGuideTapped);
        public ICommand TapGestureRecognizer { get; set; }
        public override ICommand brandsTapped => new Command(GoToBrandsPage);
        public ICommand BrandTapped => new Command((parameter =>
        {
            if (parameter is Brand selectedBrand)
            {
            }
        }));
        public List<Item> _letterList { get; set; } = new List<Item>();
        
        /// <summary>
        /// Finds the group whose key equals the letter ignoring case, so "b" matches a group keyed
        /// "B". It sends that group through the weak-reference messenger under the "ScrollTo" token
        /// for a listening view. With no data or no match nothing is sent, and exceptions are
        /// swallowed.
        /// </summary>
        private void OnAlphabetTapped(string letter)
        {
            try
            {
                
                var data = this.GroupedData;
                if (data == null || data.Count == 0) return;
                ObservableGroupCollection<string, Brand> firstItem = data.FirstOrDefault(group => group.Key.Equals(letter, StringComparison.OrdinalIgnoreCase));
                if (firstItem != null)
                {
                    CommunityToolkit.Mvvm.Messaging.WeakReferenceMessenger.Default.Send(firstItem, "ScrollTo");
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Executing the command starts LoadBrands with the current SelectedTermID and the given
        /// text, without awaiting it.
        /// </summary>
        public Command TextChangedCommand => new Microsoft.Maui.Controls.Command<string>(_searchText => LoadBrands(SelectedTermID, _searchText));
        public string _searchText { get; set; }
        /// <summary>
        /// A changed value reloads first and then raises the change; the same value again does
        /// nothing.
        /// </summary>
        public string searchText
        {
            get
            {
                return _searchText;
            }
            set
            {
                if (_searchText != value)
                {
                    _searchText = value;
                    TextChangedCommand.Execute(_searchText);
                    OnPropertyChanged("searchText");
                }


            }

        }
        /// <summary>
        /// BuildIndexList runs here while no groups exist, so the index starts from
        /// BrandsService.AlpList. LoadView rebuilds the index once brands are loaded.
        /// </summary>
        public BrandsViewModel()
        {
            hdnTermId = string.Empty;
            BuildIndexList();
            LoadView();            
        }
        /// <summary>
        /// Shows a supplied brand list with no term filter.
        /// </summary>
        public BrandsViewModel(List<Brand> brands)
        {
            hdnTermId= string.Empty;
            LoadView(brands);
        }

        /// <summary>
        /// Loads the brands of the given term view model.
        /// </summary>
        public BrandsViewModel(TermViewModel selectedTerm)
        {
            hdnTermId = string.Empty;
            LoadView(selectedTerm);
        }
        /// <summary>
        /// v is stored both as hdnTermId and as V. A null v selects the all-brands path in
        /// LoadView.
        /// </summary>
        public BrandsViewModel(string v, string productName)
        {
            hdnTermId = v;
            this.V = v;
            this.ProductName = productName;
            LoadView(this.V, productName);
        }

        public string V { get; }
        public string ProductName { get; }
        /// <summary>
        /// Acts only after a term view model was given. It then calls LoadView with no term, which
        /// clears SelectedTermID and reloads all brands under the "Brands" title.
        /// </summary>
        private void GoToBrandsPage()
        {
            if (_selectedTerm != null)
            {
                LoadView();
            }
        }
        /// <summary>
        /// intialize view
        /// </summary>
        private async void LoadView(string termId, string productName)
        {
            // LoadView is async void, so the constructor returns before brands load. A term path
            // highlights ProductColor and the no-term path highlights BrandColor, after both are
            // reset here.
            this.BrandColor = System.Drawing.Color.Transparent;
            this.ProductColor = System.Drawing.Color.Transparent;
            this.ConnectColor = string.Empty;
            AboutColor = string.Empty;
            _showKey = true;
            _showKeyContant = false;

            // A non-null termId takes the term path even when empty. An empty termId leaves
            // SelectedTermID empty, and LoadBrands then loads all brands.
            if (termId != null)
            {
                // "#ED1555" has no alpha byte, so the parsed color is made opaque.
                string hexColor = "#ED1555";
                // Removing "#" leaves six hex digits parsed as an int. The outer FromArgb then
                // forces alpha to 255 over those colour bits.
                int argb = int.Parse(hexColor.Replace("#", ""), System.Globalization.NumberStyles.HexNumber);
                this.ProductColor = System.Drawing.Color.FromArgb(255, System.Drawing.Color.FromArgb(argb));
                Title = productName;
                SelectedTermID= termId.ToString();
                await LoadBrands(termId.ToString());

                
            }
            else
            {
                this.BrandColor = System.Drawing.Color.Red;
                Title = "Brands";
                SelectedTermID = string.Empty;
                // ConfigureAwait(false) lets the continuation, including BuildIndexList and its
                // property notifications, run off the captured context.
                await LoadBrands().ConfigureAwait(false);

            }
            // Rebuilds the index from whatever groups are now held. If none exist, it falls back
            // to BrandsService.AlpList.
            BuildIndexList();
        }
        /// <summary>
        /// Same flow keyed by a term view model. TypeID becomes SelectedTermID, and the term is
        /// kept in _selectedTerm, which GoToBrandsPage checks. ProductColor is plain red here, not
        /// the parsed hex colour.
        /// </summary>
        private async void LoadView(TermViewModel selectedTerm =null)
        {
            this.BrandColor = System.Drawing.Color.Transparent;
            this.ProductColor = System.Drawing.Color.Transparent;
            this.ConnectColor = string.Empty;
            AboutColor = string.Empty;
            _showKey = true;
            _showKeyContant = false;
            
            if (selectedTerm != null)
            {
                this._selectedTerm = selectedTerm;
                this.ProductColor= System.Drawing.Color.Red;

                Title = selectedTerm.ProductName;
                SelectedTermID = selectedTerm.TypeID.ToString();
                await LoadBrands(selectedTerm.TypeID.ToString());

            }
            else
            {
                this.BrandColor = System.Drawing.Color.Red;
                Title = "Brands      ";
                SelectedTermID = string.Empty;
                
                await LoadBrands();

            }
            BuildIndexList();
        }

        /// <summary>
        /// Unlike the other overloads, this one does not reset BrandColor or ProductColor. It
        /// clears SelectedTermID so later searches are not term-filtered.
        /// </summary>
        private async void LoadView(List<Brand> brands)
        {
            this.ConnectColor = string.Empty;
            AboutColor = string.Empty;
            _showKey = true;
            _showKeyContant = false;
            Title = "Brands";
            SelectedTermID = string.Empty;

            await LoadBrands(brands);
            
            BuildIndexList();
        }
        /// <summary>
        /// Index letters are the upper-cased first characters of group keys, deduplicated and
        /// sorted; keys "acme", "Apex" and "Bolt" give "A" and "B". An empty key makes Substring
        /// throw, which is logged and leaves the index unchanged. GroupedData is reassigned at the
        /// end to raise its change again.
        /// </summary>
        private void BuildIndexList()
        {
            try
            {
                var list = new List<string>();
                if(_groupedData!=null && _groupedData.Count>0)
                {
                    // Get distinct letters from the brands list
                    list = _groupedData.Select(b => b.Key.Substring(0, 1).ToUpperInvariant())
                                   .Distinct()
                                   .OrderBy(l => l)
                                   .ToList();
                }
                else
                {
                    list = BrandsService.AlpList;
                }
                // Add letters to the index list
                IList<Item> indexlist = list
                                .Select(l => new Item { Text = l })
                                .ToList();
                 AlphabetList = new ObservableCollection<Item>(indexlist);
                GroupedData = _groupedData;
            }
            catch (Exception ex)
            {
                Logging.LogException(ex, "BrandsViewModel", "BuildIndexList");
            }
        }
        /// <summary>
        /// Flips between two states: key shown with content hidden, and the reverse. Any other
        /// combination, such as both false, resets to key shown.
        /// </summary>
        private void SHKey()
        {
            try
            {
                if (_showKey == false && _showKeyContant == true)
                {
                    showKey = true;
                    showKeyContant = false;
                }
                else if (_showKey == true && _showKeyContant == false)
                {
                    showKey = false;
                    showKeyContant = true;
                }
                else
                {
                    showKey = true;
                    showKeyContant = false;
                }
            }
            catch (Exception ex)
            {
                Logging.LogException(ex, "BrandsViewModel", "SHkey");
            }

        }
        /// <summary>
        /// Pushes a new MainViewPage inside its own NavigationPage when a main page exists. The
        /// push is not awaited, so only synchronous exceptions reach the catch.
        /// </summary>
        private void GoToHome(object obj)
        {
            try
            {
                Microsoft.Maui.Controls.Application.Current?.MainPage?.Navigation.PushAsync(new NavigationPage(new Views.MainViewPage()));

            }
            catch (Exception ex)
            {
                Logging.LogException(ex, "BrandsViewModel", "GoToHome");
            }
        }
        //Get brands by termId        
        public async Task LoadBrands(string termId = null, string searchText=null)
        {
            string jsonObj = string.Empty;
            List<Brand> brands = new List<Brand>();
            this.IsBusy = true;
            try
            {
                if (string.IsNullOrEmpty(termId) && string.IsNullOrEmpty(searchText))
                {
                    hdnTermName = string.Empty;
                    _groupedData = await BrandsService.GetGroupBrandList().ConfigureAwait(true);
                }
                else
                {
                    if (!string.IsNullOrEmpty(searchText))
                    {
                        hdnTermName = searchText;
                        _groupedData = await BrandsService.GetGroupBrandList(searchText, termId);
                        
                    }else
                    {
                        hdnTermName = string.Empty;
                        _groupedData = await BrandsService.GetBrandListByTermId(termId);
                    }
                    
                }
                // Assigning through the property raises GroupedData's change; the field writes
                // above do not notify.
                GroupedData = _groupedData;
            }
            catch (Exception EX)
            {
                this.IsBusy = false;
                Logging.LogException(EX, "BrandsViewModel", "LoadBrands");
            }
            this.IsBusy = false;
        }
        /// <summary>
        /// Groups a supplied brand list through the service overload that takes brands. The result
        /// is written straight to GroupedData, and on failure the previous groups stay.
        /// </summary>
        public async Task LoadBrands(List<Brand> brands)
        {
            string jsonObj = string.Empty;
            this.IsBusy = true;
            try
            {
                GroupedData= await BrandsService.GetBrandListByTermId(brands);

            }
            catch (Exception EX)
            {
                this.IsBusy = false;
                Logging.LogException(EX, "BrandsVieModel", "LoadBrands");
            }
            this.IsBusy = false;
        }
        private bool isPageLoading = false;
        /// <summary>
        /// Guarded by isPageLoading, which is cleared right after the unawaited push starts. Looks
        /// up the full brand by nid, marks every brand sharing that nid light grey and all others
        /// transparent in every group, then republishes the groups and pushes the details page.
        /// </summary>
        private void OpenSelectedItemAsync(Brand selectedBrand)
        {
            try
            {
                if (isPageLoading == false)
                {
                    isPageLoading = true;
                    Brand brand = BrandsService.GetBrandById(selectedBrand.nid);
                    var tmp = GroupedData;
                    foreach (var t in tmp)
                    {
                        foreach (var h in t)
                        {
                            if (h.nid != selectedBrand.nid) h.ItemBackground = System.Drawing.Color.Transparent;
                            if (h.nid == selectedBrand.nid) h.ItemBackground = System.Drawing.Color.LightGray;
                        }
                    }
                    // Wraps the same groups in a new outer list, so the bound value is a different
                    // reference when reassigned.
                    GroupedData = new List<ObservableGroupCollection<string, Brand>>(tmp);
                    Microsoft.Maui.Controls.Application.Current?.MainPage?.Navigation.PushAsync(new BrandsDetailsView(brand));
                    isPageLoading = false;
                }
            }
            catch (Exception ex)
            {
                Logging.LogException(ex, "BrandsViewModel", "OpenSelectedItemAsync");
            }
        }

        /// <summary>
        /// Resets any entry coloured indexColor to black at size 14. It then gives the first entry
        /// whose Text equals the letter's text indexColor at size 15. The match is case-sensitive,
        /// so "b" does not mark "B". Each step republishes AlphabetList as a new collection over
        /// the same items.
        /// </summary>
        private void SelectedLetterIndexChanged(Item letter)
        {
            try
            {
                if (_alphabetList.Any(al => al.TextColor == indexColor))
                {
                    _alphabetList.Where(al => al.TextColor == indexColor).ToList().ForEach(al =>
                    {
                        al.TextColor = Colors.Black; al.TextSize = 14;
                    });
                    AlphabetList = new ObservableCollection<Item>(_alphabetList);
                }

                if (_alphabetList.Any(al => al.Text.Equals(letter.Text)))
                {
                    var item = _alphabetList.FirstOrDefault(al => al.Text.Equals(letter.Text));
                    if (item != null) { item.TextColor = indexColor; item.TextSize = 15; }
                    AlphabetList = new ObservableCollection<Item>(_alphabetList);
                }
                PreviousLabel = letter.Text;
            }
            catch (Exception ex)
            {
                Logging.LogException(ex, "BrandsViewModel", "SelectedLetterIndexChanged");
            }

        }
        /// <summary>
        /// Opens a new BrandsPage modally inside its own NavigationPage. The push is not awaited.
        /// </summary>
        private void ShopingGuideTapped()
        {
            try
            {
                Microsoft.Maui.Controls.Application.Current?.MainPage?.Navigation.PushModalAsync(new NavigationPage(new Views.BrandsPage()));

            }
            catch (Exception ex)
            {
                Logging.LogException(ex, "BrandsViewModel", "ShopingGuideTapped");
            }
        }
    }
}
