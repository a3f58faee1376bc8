using RentaVik.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RentaVik.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Scanpage : ContentPage
    {
        public Scanpage()
        {
            InitializeComponent();
            // Replaces the XAML-created view model, so it must follow InitializeComponent.
            this.BindingContext = new ScanViewModel();
        }
    }
}
