/*
 * Sets up the brands page by loading its XAML layout, then creating two repositories.
 */
using RentaVik.Models;
using RentaVik.ViewModels;
namespace RentaVik.Views;

public partial class BrandsPage : ContentPage
{
    public BrandsPage()
	{
		InitializeComponent();
        KeyRepository = new KeyRepository();
        BrandEditRepository = new BrandEditRepository();

    }
}
