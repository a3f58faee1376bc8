using Microsoft.Maui.Graphics.Platform;
using RentaVik.ViewModels;
using ZXing.Net.Maui;

namespace RentaVik.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScanPage : ContentPage
    {
        public ScanPage()
        {
            InitializeComponent();
            // Replaces the XAML-created view model, so it must follow InitializeComponent.
            this.BindingContext = new ScanViewModel();
        }

        /// <summary>
        /// The camera read a code: detection stops, and the first code with the camera's picture
        /// is looked up on the main thread.
        /// </summary>
        private void OnBarcodesDetected(object sender, BarcodeDetectionEventArgs e)
        {
            var viewModel = (ScanViewModel)BindingContext;
            viewModel.IsDetecting = false;
            var barcode = e.Results.FirstOrDefault();
            if (barcode == null)
                return;

            var picture = new PlatformImage(cameraView.LastFrame, ImageFormat.Png);
            Dispatcher.Dispatch(() => viewModel.ProcessDetectedBarcode(barcode.Value, picture));
        }
    }
}
