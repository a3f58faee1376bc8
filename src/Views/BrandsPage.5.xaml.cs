/*
 * Sets the letter index list's row template: a bold label whose text, colour and size are bound to
 * the row's item. A tap on a letter raises the page's Tapped handler and also runs a command taken
 * from the list's binding context, with the letter's text as its parameter.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using System;

namespace RentaVik.Views
{
    public partial class BrandsPage : ContentPage
    {
        /// <summary>
        /// The letter index's row: the letter, coloured and sized by its Item, and its tap.
        /// </summary>
        private void BuildIndexTemplate()
        {

					this.AlpListView.ItemTemplate = new DataTemplate(()
					  =>
					{
						ViewCell root = new ViewCell();
						Label l = new Label();
						l.SetBinding(Label.TextProperty, new Binding("Text"));
						l.Padding = new Thickness(0, 0, 0, 5);
						l.SetBinding(Label.TextColorProperty, new Binding("TextColor"));
						l.SetValue(Label.FontAttributesProperty, FontAttributes.Bold);
						l.SetBinding(Label.FontSizeProperty, new Binding("TextSize"));
						// Auto scaling is off so the bound TextSize is used as given.
						l.SetValue(Label.FontAutoScalingEnabledProperty, false);
						var TapGestureRecognizer = new TapGestureRecognizer();
						TapGestureRecognizer.Tapped += new
						  EventHandler<TappedEventArgs>(this.TapGestureRecognizer_Tapped);
						// Source is the list rather than the row, so the command comes from the
						// list's BindingContext and the row's item need not hold it.
						TapGestureRecognizer.SetBinding(Microsoft.Maui.Controls.TapGestureRecognizer.CommandProperty, new Microsoft.Maui.Controls.Binding()
						{
							Source = this.AlpListView,
							Path = "BindingContext.TapGestureRecognizer",
						});
						// With no Source, Text is read from the row's item, the same value the
						// label shows.
						TapGestureRecognizer.SetBinding(Microsoft.Maui.Controls.TapGestureRecognizer.CommandParameterProperty, new Microsoft.Maui.Controls.Binding()
						{
							Path = "Text"
						});
						l.GestureRecognizers.Add(TapGestureRecognizer);
						root.View = l;
						return root;
					});
}
    }
}
