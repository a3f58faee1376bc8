/*
 * Gives the About page its title, the bar's highlighted About colour and the assembly version as
 * major.minor.build, or null when there is no version.
 */
namespace RentaVik.ViewModels
{
    internal class AboutViewModel : BaseViewModel
    {
        public AboutViewModel()
        {
            Title = "About";
            AboutColor = "#ED1555";
            VersionNumber = typeof(AboutViewModel).Assembly.GetName().Version?.ToString(3);
        }

        public string VersionNumber { get; }
    }
}
