/*
 * Sizes a page of brands from the screen, hides the busy state once the last brand in the grouped
 * list has appeared, and scrolls the main list to a selected brand. The constructor sets the
 * layout once, and the two handlers react to list events afterwards.
 */
using System;
using RentaVik.ModelViews;
using RentaVik.Models;
using Microsoft.Maui.Controls.PlatformConfiguration.AndroidSpecific;
using MvvmHelpers;

namespace RentaVik.Views;


[QueryProperty(nameof(BrandList), "brandList")]
[QueryProperty(nameof(NFields), "nfields")]
[QueryProperty(nameof(Vwname), "vwname")]
public partial class ScanBrandsListView : ContentPage
{
	public ScanBrandsListView()
	{
		InitializeComponent();

		BindingContext = new BrandsViewModel();
		var mainDisplayinfo = DeviceDisplay.Current.MainDisplayInfo;
		// Pixels are divided by density to get device-independent units. For example, 2400 px at
		// density 3 gives 800, so StackRight's height is 600 and LvwContacts' height is 585.
		height = mainDisplayinfo.Height / mainDisplayinfo.Density;
		width = mainDisplayinfo.Width / mainDisplayinfo.Density;
		ViewModel.ListVisibility = true;
		StackRight.WidthRequest = width - 42;
		StackRight.HeightRequest = height - 200;
		LvwContacts.HeightRequest = StackRight.HeightRequest - 15;
		LvwContacts.WidthRequest = StackRight.WidthRequest - 10;
		AlpListView.HeightRequest = StackRight.HeightRequest - 15;
		AlpListView.WidthRequest = 20;
		HandleDynamicHeightList();
	}

	private void HandleDynamicHeightList()
	{
	}
	private async void ImgBackButton_Clicked(object sender, EventArgs e)
	{
		await Shell.Current.GoToAsync("..");
	}
	async void LvwContacts_ItemAppearing(System.Object sender, Microsoft.Maui.Controls.ItemVisibilityEventArgs e)
	{
		var Brandlist = e.Item as Alpha;
		// This matches only when the appearing item is the very same object as the last entry of
		// the last group.
		if (Brandlist == BrandList.GroupedData[BrandList.GroupedData.Count - 1].CheckListOfAllBrands[BrandList.GroupedData[BrandList.GroupedData.Count - 1].CheckListOfAllBrands.Count - 1])
		{
			await Task.Delay(10);
			ViewModel.IsBusy = false;
		}

	}
	void OnTapped(object sender, SelectedItemChangedEventArgs e)
	{

		var brand = e.SelectedItem as Alpha;
		LvwContacts.SelectedItem = null;

		// The list scrolls so that the chosen brand sits at the top, with animation.
		LvwContacts.ScrollTo(brand, ScrollToPosition.Start, true);
	}
}
