// Stand-in for ZXing.Net.Maui's camera barcode reader (not served; the camera is a device).
// The host shows it a picture as the camera's frame (ShowFrame); it reads the barcodes in it with
// ZXing.Net, SkiaSharp giving the pixels, and while IsDetecting raises BarcodesDetected. The
// last frame is kept for the page.
using Microsoft.Maui.Controls;
using SkiaSharp;
using ZXing;
using ZXing.Net.Maui;

namespace ZXing.Net.Maui
{
    public class BarcodeResult
    {
        public BarcodeResult(string value, BarcodeFormat format)
        {
            Value = value;
            Format = format;
        }

        public string Value { get; }
        public BarcodeFormat Format { get; }
    }

    public class BarcodeDetectionEventArgs : EventArgs
    {
        public BarcodeDetectionEventArgs(BarcodeResult[] results) => Results = results;

        public BarcodeResult[] Results { get; }
    }
}

namespace ZXing.Net.Maui.Controls
{
    public class CameraBarcodeReaderView : View
    {
        public static readonly BindableProperty IsDetectingProperty =
            BindableProperty.Create(nameof(IsDetecting), typeof(bool), typeof(CameraBarcodeReaderView), true);

        public bool IsDetecting
        {
            get => (bool)GetValue(IsDetectingProperty);
            set => SetValue(IsDetectingProperty, value);
        }

        public event EventHandler<BarcodeDetectionEventArgs> BarcodesDetected;

        /// <summary>
        /// The last picture the camera showed, as image file bytes.
        /// </summary>
        public byte[] LastFrame { get; private set; }

        /// <summary>
        /// The camera shows a picture (PNG, JPEG ...). Returns the codes read in it.
        /// </summary>
        public BarcodeResult[] ShowFrame(byte[] image)
        {
            LastFrame = image;
            using var decoded = SKBitmap.Decode(image) ?? throw new ArgumentException("Not a picture.", nameof(image));
            using var bitmap = decoded.Copy(SKColorType.Rgba8888);
            var source = new RGBLuminanceSource(bitmap.Bytes, bitmap.Width, bitmap.Height, RGBLuminanceSource.BitmapFormat.RGBA32);
            var reader = new BarcodeReaderGeneric { AutoRotate = true };
            reader.Options.TryHarder = true;
            var results = (reader.DecodeMultiple(source) ?? Array.Empty<Result>())
                .Select(r => new BarcodeResult(r.Text, r.BarcodeFormat)).ToArray();

            if (IsDetecting && results.Length > 0)
                BarcodesDetected?.Invoke(this, new BarcodeDetectionEventArgs(results));
            return results;
        }
    }
}
