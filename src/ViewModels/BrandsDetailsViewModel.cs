/*
 * Binds one brand's details page: it highlights the brands bar item and loads the brand's
 * categories from its category_ids.
 */
using RentaVik.Models;
using RentaVik.Services;

namespace RentaVik.ViewModels
{
    internal class BrandsDetailsViewModel : BaseViewModel
    {
        List<Category> _categories = new();

        public BrandsDetailsViewModel(Brand brand, string title)
        {
            Brand = brand;
            Title = title;
            BrandColor = System.Drawing.Color.Red;
            // The load is not awaited, so Categories starts empty and the binding updates when
            // SetProperty raises the change. A brand with blank category_ids keeps the empty list.
            LoadCategories();
        }

        public Brand Brand { get; }

        public List<Category> Categories { get => _categories; set => SetProperty(ref _categories, value); }

        private async void LoadCategories()
        {
            if (!string.IsNullOrWhiteSpace(Brand.category_ids))
                Categories = await CategoryService.GetCategoriesByKeys(Brand.category_ids);
        }
    }
}
