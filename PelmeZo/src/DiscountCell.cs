/*
 * Defines a list cell that shows two bound text values side by side in white on a black row, with
 * a one-pixel grey divider beneath. The item set as the cell's BindingContext supplies "no" and
 * "name" for the labels and "BackgroundColor" for the outer layout. Once that binding resolves, it
 * replaces the black colour set in code.
 */
using System.Net.Http;

using Xamarin.Forms;
using Acr.UserDialogs;
using Newtonsoft.Json;

using XLabs.Ioc;

using ZXing;
using ZXing.Common;
using ZXing.Mobile;

using XLabs.Forms.Controls;

using XLabs.Ioc;

using Acr.UserDialogs;
using Xamarin.Forms;
namespace PelmeZo
{
	public class DiscountCell : ViewCell
	{
		private ExtendedLabel placeNoLabel;
		private StackLayout horizontalLayout;
		public DiscountCell()
		{
			var verticalLayout = new StackLayout{ Padding = new Thickness(10,0,10,0) };


			horizontalLayout = new StackLayout{Spacing = 10, Padding = new Thickness(10,0,10,0), VerticalOptions = LayoutOptions.Center, HeightRequest = 55};

			// The number label keeps its natural width, while the name label's CenterAndExpand
			// takes the remaining horizontal space in the row.
			placeNoLabel = new TitleExtendedLabel{ VerticalOptions = LayoutOptions.Center, Font = Font.OfSize("Q Stencil", 23) };
			var nameLabel = new CustomInfoLabel { VerticalOptions = LayoutOptions.CenterAndExpand, XAlign = TextAlignment.Start,  Font = Font.OfSize("DINOT-Cond", 18) };
			// Path names must match the item's public property names. A misspelt or missing
			// property leaves the label blank and raises no exception.
			nameLabel.SetBinding (Label.TextProperty, "name");
			placeNoLabel.SetBinding (Label.TextProperty, "no");

			verticalLayout.BackgroundColor = Color.FromHex ("#000000");
			horizontalLayout.Orientation = StackOrientation.Horizontal;

			placeNoLabel.TextColor = Color.FromHex ("#ffffff");
			nameLabel.TextColor = Color.FromHex ("#ffffff");



			horizontalLayout.Children.Add (placeNoLabel);
			horizontalLayout.Children.Add (nameLabel);
			verticalLayout.Children.Add (horizontalLayout);
			verticalLayout.Children.Add (new BoxView { HeightRequest = 1, Color = Color.FromHex ("#a7a7a7") });
			View = verticalLayout;
			// This 200 request applies to the whole cell view and is separate from the 55
			// requested by the inner row.
			View.HeightRequest = 200;

			verticalLayout.SetBinding (VisualElement.BackgroundColorProperty, new Binding ("BackgroundColor"));
		}



	}
}
