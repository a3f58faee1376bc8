using RentaVik.ViewModels;

namespace RentaVik.Views;

/// <summary>
/// The product types: one group a vocabulary, one open at a time; a product opens its brands.
/// </summary>
public partial class ProductTypesPage : ContentPage
{
    public ProductTypesPage()
    {
        InitializeComponent();
        var viewModel = new CategoryGroupViewModel();
        BindingContext = viewModel;
        viewModel.RefreshCommand.Execute(null);
    }
}
