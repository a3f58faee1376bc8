// The phone host's part: sets the platform stand-in, starts the app as MauiProgram builds it,
// and prints the page it opens (its title and its labels' text), a plain stand-in for the
// renderer. Start the stand-in server first for the brand data (see README).
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using RentaVik;
using RentaVik.Stubs.Platform;

PlatformStandIn.Init();
var mauiApp = MauiProgram.CreateMauiApp();
var app = (Application)mauiApp.Services.GetRequiredService<IApplication>();

var page = app.MainPage is NavigationPage navigation ? navigation.CurrentPage : app.MainPage;
Console.WriteLine($"Page: {page.GetType().Name}");
Console.WriteLine($"Title: {page.Title}");
foreach (var label in page.GetVisualTreeDescendants().OfType<Label>())
    Console.WriteLine($"Label: {label.Text}");
