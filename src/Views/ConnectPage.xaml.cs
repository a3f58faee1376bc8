/*
 * Page code-behind that builds its XAML layout and, when its SubmitFocused handler runs, hides the
 * on-screen keyboard from three text fields.
 */
using RentaVik.ViewModels;

namespace RentaVik.Views;

public partial class ConnectPage : ContentPage
{
	public ConnectPage()
	{
		InitializeComponent();
	}

    private void SubmitFocused(object sender, EventArgs e)
    {
        // Each field is checked separately, so only fields whose keyboard is showing get a hide
        // request.
        if (email.IsSoftInputShowing())
            email.HideSoftInputAsync(CancellationToken.None);
        if (FirstName.IsSoftInputShowing())
            FirstName.HideSoftInputAsync(CancellationToken.None);
        if (LastName.IsSoftInputShowing())
            LastName.HideSoftInputAsync(CancellationToken.None);
    }
}
