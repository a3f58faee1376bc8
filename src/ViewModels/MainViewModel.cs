/*
 * Sets the main page title, adding the environment name in upper case outside production (Dev
 * gives "Cruelty-Free Guide - DEV"), and starts loading categories and brands without waiting for
 * them to finish.
 */
using RentaVik.Services;
using Microsoft.Maui.ApplicationModel.Communication;

namespace RentaVik.ViewModels
{
    internal class MainViewModel : BaseViewModel
    {
        public MainViewModel()
        {
            string title = APIConnection.Environment.ToUpper() == "PROD" ? "Cruelty-Free Guide" : "Cruelty-Free Guide - " + APIConnection.Environment.ToUpper();  
            
            Title = title;
            CategoryService.LoadCategories().ConfigureAwait(false);
            BrandsService.LoadBrandsAsync().ConfigureAwait(false);
        }
    }
}
