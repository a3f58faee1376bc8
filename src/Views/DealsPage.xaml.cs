/*
 * Code-behind for a content page whose compiled XAML markup is loaded when the page is
 * constructed.
 */
using System;
using RentaVik.ViewModels;

namespace RentaVik.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DealsPage : ContentPage
    {
        public DealsPage()
        {
            // Named XAML elements stay null until this call builds them.
            InitializeComponent();
        }

        void ToolbarItem_Clicked(object sender, EventArgs e)
        {
        }
    }
}
