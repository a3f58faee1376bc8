/*
 * Tests the scan screen. Barcode pictures are generated with ZXing and encoded as PNG with
 * SkiaSharp, then fed to the camera view or typed into the code entry. The tests follow where the
 * app navigates: brand details for one match, a grouped brands list for several. The list test
 * also builds header and row templates directly, checks the letter index highlighting and the back
 * button opening a new scan page. Direct calls check how BrandsService matches UPC codes and which
 * scans get reported with their picture.
 */
using System.Runtime.InteropServices;
using Microsoft.Maui.Graphics.Platform;
using RentaVik.Models;
using RentaVik.Services;
using RentaVik.ViewModels;
using RentaVik.Views;
using SkiaSharp;
using ZXing;
using ZXing.Common;
using ZXing.Net.Maui.Controls;
using Color = Microsoft.Maui.Graphics.Color;

namespace RentaVik.Tests;

public class ScanTests
{
    private static async Task<ScanPage> OpenFromBottomBar()
    {
        var home = await TestHost.Home();
        TestHost.Tap(TestHost.Icon(home, "scanbottomnav.png"));
        return await TestHost.WaitForTop<ScanPage>();
    }

    /// <summary>A picture of the UPC-A barcode of the 11 digits (ZXing adds the check digit).</summary>
    private static byte[] BarcodePicture(string digits)
    {
        // Raw pixel data is written so SkiaSharp can wrap it; the 20-pixel margin leaves blank
        // space around the bars.
        var writer = new BarcodeWriterPixelData
        {
            Format = BarcodeFormat.UPC_A,
            Options = new EncodingOptions { Width = 400, Height = 200, Margin = 20 },
        };
        var pixels = writer.Write(digits);
        // The BGRA 8888 premultiplied layout matches the byte order of ZXing's pixel data, so the
        // bytes can be copied in unchanged.
        using var bitmap = new SKBitmap(new SKImageInfo(pixels.Width, pixels.Height, SKColorType.Bgra8888, SKAlphaType.Premul));
        // Copies exactly Pixels.Length bytes, width × height × 4 for this layout, into the
        // bitmap's buffer.
        Marshal.Copy(pixels.Pixels, 0, bitmap.GetPixels(), pixels.Pixels.Length);
        return bitmap.Encode(SKEncodedImageFormat.Png, 100).ToArray();
    }

    private static void TypeAndSearch(ScanPage page, string code)
    {
        // Single fails if the page holds more than one CustomEntry.
        TestHost.All<CustomEntry>(page).Single().Text = code;
        TestHost.Tap(TestHost.Icon(page, "search_gray.png"));
    }

    [Fact]
    public async Task Camera_reading_a_barcode_stops_detecting_and_opens_the_matching_brand()
    {
        var page = await OpenFromBottomBar();
        var camera = page.FindByName<CameraBarcodeReaderView>("cameraView");
        Assert.True(camera.IsDetecting);

        // The returned value carries the check digit ZXing appended, hence StartsWith on the 11
        // digits.
        var read = camera.ShowFrame(BarcodePicture("01878700001"));

        Assert.StartsWith("01878700001", read.Single().Value);
        // A successful read turns detection off, so later frames cannot open a second page.
        Assert.False(camera.IsDetecting);
        var details = await TestHost.WaitForTop<BrandsDetailsView>();
        Assert.Equal("Dr. Bronner's", details.Title);
    }

    [Fact]
    public async Task Typed_code_with_one_match_opens_its_brand()
    {
        var page = await OpenFromBottomBar();
        TypeAndSearch(page, "724742");

        var details = await TestHost.WaitForTop<BrandsDetailsView>();
        Assert.Equal("Alba Botanica", details.Title);
    }

    [Fact]
    public async Task Code_with_several_matches_lists_them_and_back_opens_a_fresh_scan_page()
    {
        var page = await OpenFromBottomBar();
        // This code matches two brands, so the list page opens instead of details.
        TypeAndSearch(page, "555333000000");

        var matches = await TestHost.WaitForTop<ScanBrandsListView>();
        var list = matches.FindByName<ListView>("LvwContacts");
        await TestHost.WaitFor(() => list.ItemsSource != null, "the matches");
        var group = ((IEnumerable<ObservableGroupCollection<string, Brand>>)list.ItemsSource).Single();
        Assert.Equal(new[] { "Ecover", "Everyday Shea" }, group.Select(b => b.title));
        var header = (ViewCell)list.GroupHeaderTemplate.CreateContent();
        header.BindingContext = group;
        // The group header shows the shared initial, E for both matches.
        Assert.Equal("E", TestHost.All<Label>(header.View).Single().Text);
        var row = (TextCell)list.ItemTemplate.CreateContent();
        row.BindingContext = group[1];
        Assert.Equal("Everyday Shea", row.Text);
        var index = matches.FindByName<ListView>("AlpListView");
        IEnumerable<Item> Letters() => (IEnumerable<Item>)index.ItemsSource;
        Assert.Equal(new[] { "E" }, Letters().Select(i => i.Text));
        // Raising CellAppearing for a row is what highlights its letter in the index.
        list.SendCellAppearing(row);
        await TestHost.WaitFor(() => Letters().Any(i => i.TextColor.Equals(Color.FromArgb("#15AFFB"))), "the letter highlighted");
        Assert.Equal(new[] { "E" }, Letters().Select(i => i.Text));

        var key = TestHost.All<Frame>(matches).First(f => f.GestureRecognizers.Count > 0);
        TestHost.Tap(key);
        // The first frame with a gesture recognizer is tapped and must hide itself.
        Assert.False(key.IsVisible);

        list.SelectedItem = group[1];
        var details = await TestHost.WaitForTop<BrandsDetailsView>();
        Assert.Equal("Everyday Shea", details.Title);

        // Pops details without animation so the list page is on top again before back is pressed.
        await TestHost.Navigation.PopAsync(false);
        // True means the page handled back itself: it opens a new ScanPage and leaves the stack,
        // as the asserts below check.
        Assert.True(matches.SendBackButtonPressed());
        var fresh = await TestHost.WaitForTop<ScanPage>();
        Assert.NotSame(page, fresh);
        Assert.DoesNotContain(matches, TestHost.Navigation.Navigation.NavigationStack);
    }

    [Fact]
    public async Task Upc_lookup_cuts_to_six_digits_drops_leading_zeros_and_splits_prefixes()
    {
        _ = TestHost.App;
        async Task<IEnumerable<string>> Match(string code) => (await BrandsService.GetBrandByUPC(code)).Select(b => b.title);

        // Per the test name, codes are cut to six digits and leading zeros dropped: 0123459999
        // becomes 012345, then 12345, matching Acure; all zeros or a short code match nothing.
        Assert.Equal(new[] { "Acure" }, await Match("0123459999"));
        Assert.Equal(new[] { "Attitude" }, await Match("626233"));
        Assert.Equal(new[] { "Method" }, await Match("817940123456"));
        Assert.Empty(await Match("000000000000"));
        Assert.Empty(await Match("0000"));
    }

    [Fact]
    public async Task Only_an_unmatched_scanned_code_is_reported_to_WiKoi_with_its_picture()
    {
        _ = TestHost.App;
        var picture = BarcodePicture("99999900001");

        // A typed code that matches nothing is not reported; only the camera path, which has a
        // picture, is.
        new ScanViewModel().ValidaeAndOpenBrands("999999000012", fromUserEnteredUPC: true);
        new ScanViewModel().ProcessDetectedBarcode("999998000013", new PlatformImage(picture, ImageFormat.Png));

        await TestHost.WaitFor(() => TestHost.Server.Reports.Any(r => r.Upc == "999998000013"), "the WiKoi report");
        // The report records the picture's size, which must equal the PNG's byte count.
        Assert.Equal(picture.Length, TestHost.Server.Reports.Single(r => r.Upc == "999998000013").PictureBytes);
        Assert.DoesNotContain(TestHost.Server.Reports, r => r.Upc == "999999000012");
    }
}
