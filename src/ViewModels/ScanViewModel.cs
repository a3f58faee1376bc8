/*
 * Looks up brands for a UPC code, whether it comes from a camera detection or from typed entry,
 * and navigates to what it finds. Every entry point leads to ValidaeAndOpenBrands. That method
 * raises ShowActive while it works and pushes a detail page for a single match or a list page for
 * several. Otherwise it shows an alert and swaps in a fresh ScanPage. A failed match on a
 * camera-scanned code also builds a CustomCAFModel from the captured image and posts it through
 * WiKoiService. IsDetecting and IsVisible are flags the page binds to control the scanner.
 */
using RentaVik.ModelBuilder;
using RentaVik.Models;
using RentaVik.Services;
using RentaVik.Views;
using ZXing;
using ZXing.Net.Maui.Controls;
using ZXing.Common;
using System.Windows.Input;
using RentaVik.Logs;
using SkiaSharp;
using ZXing.Net.Maui;
using Microsoft.Maui.Graphics.Platform;
using System.Threading.Tasks;

namespace RentaVik.ViewModels
{
    internal class ScanViewModel : BaseViewModel
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        private readonly WiKoiService _wiKoiService = new();
        private readonly CustomCAFBuilder _customCafBuilder = new();
        private readonly System.Threading.Timer tmr;
        /// <summary>
        /// These are the backing fields for IsDetecting and IsVisible. Both start true, so the
        /// scanner is active as soon as the page binds.
        /// </summary>
        bool isDetecting = true;
        bool isScanning = true;

        public Result Result { get; set; }

        public bool showActive { get; set; }
        /// <summary>
        /// This acts as a busy indicator: it is set true when a lookup starts and false when it
        /// ends, and it notifies only when the value actually changes.
        /// </summary>
        public bool ShowActive
        {
            get => showActive; set
            {
                if (showActive == value)
                    return;

                showActive = value;

                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(ShowActive)));
            }
        }

        public PlatformImage ImageSource { get; }

        public bool IsDetecting
        {
            get => isDetecting;
            set
            {
                if (!Equals(isDetecting, value))
                {
                    isDetecting = value;
                    OnPropertyChanged(nameof(IsDetecting));
                }
            }
        }

        public bool IsVisible
        {
            get => isScanning;
            set
            {
                if (!Equals(isScanning, value))
                {
                    isScanning = value;
                    OnPropertyChanged(nameof(IsVisible));
                }
            }
        }


        public string TxtUPCCode { get; set; }

        /// <summary>
        /// Each get builds a new Command, which looks up TxtUPCCode as a typed entry.
        /// </summary>
        public ICommand BtnUPCSearch => new Command(OpenBrandsByUPC);

        public string ScanUPC { get; }
        public ICommand ImageSourceCaptured { get; set; }

        /// <summary>
        /// Sets the shared tab colours so only the scan tab is highlighted, and starts with the
        /// scanner visible and detecting.
        /// </summary>
        public ScanViewModel()
        {
            Title = "Scan Barcode";
            BrandColor = System.Drawing.Color.Transparent;
            ProductColor = System.Drawing.Color.Transparent;
            ConnectColor = string.Empty;
            AboutColor = string.Empty;
            ScanColor = "#ED1555";
            TxtUPCCode = string.Empty;
            IsVisible = true;
            IsDetecting = true;

            ImageSourceCaptured = new Command<Image>(CaputuredImage);
        }

        public void CaputuredImage(Image image)
        {
            var source1 = image;
        }

        /// <summary>
        /// Starts the lookup during construction. Because ValidaeAndOpenBrands is async void, the
        /// constructor returns before any navigation or alert happens.
        /// </summary>
        public ScanViewModel(string Upc)
        {
            ScanUPC = Upc;
            var fromUserEnteredUPC = false;
            ValidaeAndOpenBrands(ScanUPC, fromUserEnteredUPC);
        }

        /// <summary>
        /// This is the camera path. It passes the captured image along so that a failed match can
        /// include it in the posted model.
        /// </summary>
        public void ProcessDetectedBarcode(string barcode, PlatformImage image)
        {
            var fromUserEnteredUPC = false;
            ValidaeAndOpenBrands(barcode, fromUserEnteredUPC, image);
        }

        private void OpenBrandsByUPC()
        {
            var fromUserEnteredUPC = true;
            ValidaeAndOpenBrands(TxtUPCCode, fromUserEnteredUPC);
        }

        /// <summary>
        /// The code is routed by match count. One match with a connection opens its details, two or
        /// more open a list, and zero shows an alert. An empty or null code skips the lookup
        /// entirely and only toggles ShowActive.
        /// </summary>
        public async void ValidaeAndOpenBrands(string upcCode, bool fromUserEnteredUPC, PlatformImage image = null)
        {
            ShowActive = true;
            try
            {
                if (!string.IsNullOrEmpty(upcCode))
                {
                    var brand = await BrandsService.GetBrandByUPC(upcCode);

                    var brand1 = brand.FirstOrDefault();
                    // A single match with no connection does not satisfy Count > 1, so it falls
                    // into the not-found branch below.
                    if (await APIConnection.CheckConnection() && brand != null && brand.Count == 1)
                    {
                        await Application.Current?.MainPage?.Navigation.PushAsync(new BrandsDetailsView(brand1));
                    }
                    else if (brand.Count > 1)
                    {
                        await Application.Current?.MainPage?.Navigation.PushAsync(new ScanBrandsListView(brand));
                    }
                    else
                    {
                        // Only scanned codes build and post the CustomCAFModel and get the message
                        // about the first six digits.
                        if (!fromUserEnteredUPC)
                        {
                            CustomCAFModel custumCaf = _customCafBuilder.BuildCustomCAF(image, upcCode);
                            _wiKoiService.PostToWiKoi(custumCaf);

                            await Application.Current.MainPage.DisplayAlert("Alert", "Sorry we are not able to find a brand that matches the first 6 numbers of the scanned upc code - " + upcCode + "\n\nPlease try looking for the brand by name in the Brands list. If the scanned code is different, you may type the first six numbers of the UPC code and search again.", "Ok");
                        }
                        else
                        {
                            await Application.Current.MainPage.DisplayAlert("Alert",
                               "Sorry, we are not able to find a brand that matches the UPC code - " + upcCode + " - at this time. \n\nPlease try looking for the brand by its name in the Brands list.", "Ok");
                        }

                        // A new ScanPage, pushed without animation, takes the place of the scanning
                        // one, and its view model starts with detection on, so the user can scan
                        // again.
                        var navigation = Application.Current.MainPage.Navigation;
                        var scanningPage = navigation.NavigationStack.LastOrDefault();
                        await navigation.PushAsync(new ScanPage(), false);
                        if (scanningPage is ScanPage) navigation.RemovePage(scanningPage);
                        IsVisible = true;
                        IsDetecting = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // The logging call is not awaited, so the alert appears without waiting for the
                // log write.
                Logging.LogException(ex, nameof(ScanViewModel), nameof(ValidaeAndOpenBrands)).ConfigureAwait(false);

                await Application.Current.MainPage.DisplayAlert("Alert", "(Scanned invalid code = " + upcCode + "\n\nException:\n" + ex.Message + ".)", "Ok");
            }

            // This is reached both after success and after a handled exception, so the busy flag
            // is cleared in either case.
            ShowActive = false;
        }

        public async void ShowLog(Exception ex)
        {
            await Application.Current.MainPage.DisplayAlert("Alert", "Exception = " + ex.Message, "Ok");
        }

        /// <summary>
        /// Its signature matches a timer callback. It writes the backing fields directly, so no
        /// IsDetecting or IsVisible change notification is raised. The timer dispose is skipped
        /// when tmr is null.
        /// </summary>
        public async void ShowAlert(object state)
        {
            isDetecting = false;
            isScanning = false;

            await Application.Current.MainPage.DisplayAlert("Title", "Body", "ok/cancel");
            tmr?.Dispose();
        }

        /// <summary>
        /// Treats the value as a typed entry, so a miss shows the plain alert and posts nothing.
        /// The lookup is not awaited, so the returned task completes before the lookup does.
        /// </summary>
        internal async Task ProcessDetectedBarcodeAsync(string value)
        {
            var fromUserEnteredUPC = true;
            ValidaeAndOpenBrands(value, fromUserEnteredUPC);
        }
    }
}
