using System.Reflection;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using RentaVik.Services;
using RentaVik.Stubs.Platform;
using RentaVik.Stubs.Server;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RentaVik.Tests;

/// <summary>
/// The app as the phone host starts it (platform stand-in, MauiProgram, App), once for all tests,
/// with the stand-in server started beside it with the credentials of the app's settings.
/// </summary>
internal static class TestHost
{
    private static readonly Lazy<(Application App, StubServer Server)> Started = new(() =>
    {
        PlatformStandIn.Init();
        var mauiApp = MauiProgram.CreateMauiApp();
        var config = MauiProgram.Services.GetRequiredService<IConfiguration>();
        var environment = config["Environment"];
        var server = StubServer.Build(new[]
        {
            "--user", config[environment + ":UserName"], "--password", config[environment + ":Password"],
            "--api-key", MailService.APIKey,
        });
        server.App.StartAsync().GetAwaiter().GetResult();
        return ((Application)mauiApp.Services.GetRequiredService<Microsoft.Maui.IApplication>(), server);
    });

    public static Application App => Started.Value.App;
    public static StubServer Server => Started.Value.Server;
    public static NavigationPage Navigation => (NavigationPage)App.MainPage;
    public static Page Top => Navigation.CurrentPage;

    /// <summary>Back to the home page, as the app starts.</summary>
    public static async Task<Page> Home()
    {
        await Navigation.PopToRootAsync(false);
        return Top;
    }

    public static async Task WaitFor(Func<bool> condition, string what)
    {
        for (var i = 0; i < 200 && !condition(); i++)
            await Task.Delay(25);
        Assert.True(condition(), "timed out waiting for " + what);
    }

    public static async Task<T> WaitForTop<T>() where T : Page
    {
        await WaitFor(() => Top is T, typeof(T).Name);
        return (T)Top;
    }

    /// <summary>Taps the view as the platform does: its TapGestureRecognizer's command and handlers.</summary>
    public static void Tap(View view)
    {
        var recognizer = view.GestureRecognizers.OfType<TapGestureRecognizer>().Single();
        typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.Instance | BindingFlags.NonPublic)!
            .Invoke(recognizer, new object[] { view, null });
    }

    public static IEnumerable<T> All<T>(Element element) =>
        element.GetVisualTreeDescendants().OfType<T>();

    public static Image Icon(Page page, string file) =>
        All<Image>(page).First(i => i.Source is FileImageSource f && f.File == file);
}
