/*
 * Backs a product-type screen that lists category groups as collapsible headers. RefreshCommand
 * loads categories from CategoryService, sorts them by DisplaySequence and groups them by
 * vocabulary_id. It publishes one empty header per non-empty group. Tapping a header either clears
 * it, or refetches all categories and rebuilds every group with only the tapped one filled.
 * Choosing a product pushes a BrandsPage for its term ID and name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using RentaVik.Models;
using RentaVik.ViewModels;
using System.Collections.ObjectModel;
using Microsoft.Maui.Graphics;
using RentaVik.Services;
using RentaVik.Logs;
using Microsoft.Maui.Controls;
using RentaVik.Views;
using Command = Microsoft.Maui.Controls.Command;

namespace RentaVik.ViewModels
{
    class CategoryGroupViewModel : BaseViewModel
    {
        #region variables and properties 
        CategoryViewModel _oldCategory { get; set; }
        Products? _selectedModel { get; set; }
        TermViewModel _oldSelectedModel { get; set; }
        List<CategoryGroup>? _products { get; set; }
        /// <summary>
        /// Returns a fresh empty list while nothing is loaded, so binders never get null; items
        /// added to that temporary list are not kept.
        /// </summary>
        public List<CategoryGroup> Products
        {
            get
            {
                if (_products == null)
                {
                    return new List<CategoryGroup>();
                }
                return _products;
            }
            set
            {
                _products = value;
                OnPropertyChanged("Products");
            }
        }
        private ObservableCollection<CategoryViewModel> _items;
        public ObservableCollection<CategoryViewModel> Items { get => _items; set => SetProperty(ref _items, value); }
        /// <summary>
        /// Null is ignored. Any other value is stored and navigates at once, and no change is
        /// raised for CategorySelected.
        /// </summary>
        public Products CategorySelected
        {
            get
            {

                return _selectedModel;
            }
            set
            {
                if (value != null)
                {
                    _selectedModel = value;
                    categorySelectedChanged(_selectedModel);
                }
            }
        }
        public ICommand RefreshCommand { get; private set; }
        public Microsoft.Maui.Controls.Command<CategoryViewModel> RefreshItemsCommand { get; private set; }
        public bool ShowActive { get; set; } = false;
        /// <summary>
        /// Only RefreshCommand is created here; categories load when that command is executed, not
        /// during construction.
        /// </summary>
        public CategoryGroupViewModel()
        {
            Title = "Product Types";
            _items = new ObservableCollection<CategoryViewModel>();
            LoadItemsCommandAsync();
        }
        #endregion

        #region Methods
        private void LoadItemsCommandAsync()
        {
            // load Categories
            RefreshCommand = new Command(async () => await ExecuteLoadItemsCommandAsync());
        }
        /// <summary>
        /// Accordion rule. Tapping the open category toggles it, while tapping another collapses
        /// the previous one and expands the new one. With A open, tapping B collapses A and expands
        /// B, and tapping B again collapses B.
        /// </summary>
        private void ExecuteRefreshItemsCommand(CategoryViewModel item)
        {
            if (_oldCategory == item)
            {
                item.Expanded = !item.Expanded;
            }
            else
            {
                if (_oldCategory != null)
                {
                    _oldCategory.Expanded = false;
                }
                item.Expanded = true;
            }
            this._oldCategory = item;
        }
        /// <summary>
        /// ShowActive is a plain auto-property used as a re-entrancy guard, so a refresh started
        /// while another runs returns at once.
        /// </summary>
        private async Task ExecuteLoadItemsCommandAsync()
        {
            if (ShowActive) return;
            ShowActive = true;
            try
            {
                _products = new List<CategoryGroup>();
                var categories = await CategoryService.GetCategories();
                var brandList = categories.OrderBy(p => p.DisplaySequence).GroupBy(p => p.vocabulary_id)
.Select(p => new ObservableGroupCollection<string, Category>(p)).ToList();
                // Underscores in keys become spaces, so "product_types" becomes "product types".
                // Each header starts empty with a null icon, which ShowHideCategories treats as
                // collapsed.
                var items = brandList.Where(Item => Item.Count > 0).Select(Item => new CategoryGroup(Item.Key.Replace("_", " "), new List<Products>(), null));
                if (items.Any())
                {
                    Products = items.ToList();
                    IsEmpty = false;
                }
                else
                {
                    // IsEmpty is set only while no group has any categories.
                    IsEmpty = true;
                }

            }
            catch (Exception ex)
            {
                Logging.LogException(ex, "CategoryGroupViewModel", "ExecuteLoadItems");
            }
            finally
            {
                ShowActive = false;
            }
        }
        public ICommand AddOrRemoveGroupDataCommand { get => new Microsoft.Maui.Controls.Command<CategoryGroup>(ShowHideCategories); }
        public ICommand SelectedItem { get => new Microsoft.Maui.Controls.Command<Products>(categorySelectedChanged); }
        /// <summary>
        /// A header showing arrow_a.png is collapsed in place by clearing it, without republishing
        /// Products. Any other icon refetches and regroups the categories. Only the group whose key
        /// matches the tapped name, ignoring case, is filled and gets arrow_a.png; the rest are
        /// empty with arrow_b.png, so expanding one collapses all others.
        /// </summary>
        public async void ShowHideCategories(CategoryGroup item)
        {
            List<CategoryGroup> productsExpand = new List<CategoryGroup>();
            try
            {
                if (item.GroupIcon == "arrow_a.png")
                {
                    item.Clear();
                    item.GroupIcon = "arrow_b.png";
                }
                else
                {
                    var categories = await CategoryService.GetCategories();
                    var brandList = categories.OrderBy(p => p.DisplaySequence).GroupBy(p => p.vocabulary_id?.Replace("_", " "))
.Select(p => new ObservableGroupCollection<string, Category>(p)).ToList();
                    foreach (ObservableGroupCollection<string, Category> brand in brandList)
                    {
                        if (brand.Key.ToLower() == item.CategoryName.ToLower())
                        {
                            var items = brand.Select(i => new Products
                            {
                                ProductName = i.term,
                                TermId = i.tid
                            }).ToList();
                            productsExpand.Add(new CategoryGroup(brand.Key, items, "arrow_a.png"));
                        }
                        else
                        {
                            productsExpand.Add(new CategoryGroup(brand.Key, new List<Products>(), "arrow_b.png"));
                        }
                    }
                    Products = productsExpand;
                }
            }
            catch (Exception ex)
            {
                Logging.LogException(ex, "CategoryGruopViewModel", "ShowHideCategories");
            }
        }
        /// <summary>
        /// Navigates to the brands of the chosen product type, using its TermId as term and its
        /// name as title.
        /// </summary>
        private async void categorySelectedChanged(Products selectedTerm)
        {
            Microsoft.Maui.Controls.Application.Current?.MainPage?.Navigation.PushAsync(new Views.BrandsPage(selectedTerm.TermId, selectedTerm.ProductName));

        }   
        #endregion
    }
}
