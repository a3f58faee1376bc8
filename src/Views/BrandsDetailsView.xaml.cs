using RentaVik.Models;
using RentaVik.ViewModels;

namespace RentaVik.Views;

/// <summary>
/// One brand: its title, its badges and the names of its product categories.
/// </summary>
public partial class BrandsDetailsView : ContentPage
{
    public BrandsDetailsView(Brand brand) : this(brand, brand.title)
    {
    }

    public BrandsDetailsView(Brand brand, string title)
    {
        InitializeComponent();
        BindingContext = new BrandsDetailsViewModel(brand, title);
    }
}
