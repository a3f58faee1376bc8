/*
 * Code-behind for a XAML page; it only loads the markup.
 */
namespace RentaVik;

public partial class MainPage : ContentPage
{
	public MainPage()
	{
		// Builds the XAML-defined elements; named controls are unset until this runs.
		InitializeComponent();
	}
}
