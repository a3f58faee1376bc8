/*
 * Page code-behind whose click handler returns to the previous page by popping the navigation
 * stack.
 */
using RentaVik.ViewModels;

namespace RentaVik.Views;

public partial class AboutPage : ContentPage
{
	public AboutPage()
	{
		InitializeComponent();
	}

	async void OnBackButtonClicked(object sender,EventArgs e)
	{
		await Navigation.PopAsync();

	}

}
