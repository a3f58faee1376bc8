using Microsoft.Extensions.Configuration;

namespace RentaVik;

public static class MauiProgram
{
    /// <summary>
    /// The built app's services; APIConnection reads its settings from here.
    /// </summary>
    public static IServiceProvider Services { get; private set; }

    public static MauiApp CreateMauiApp()
    {
        var builder = MauiApp.CreateBuilder();
        builder.UseMauiApp<App>();
        builder.Configuration.AddJsonStream(typeof(MauiProgram).Assembly.GetManifestResourceStream("RentaVik.appsettings.json")!);

        var app = builder.Build();
        Services = app.Services;
        return app;
    }
}
