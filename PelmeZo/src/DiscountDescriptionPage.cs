/*
 * Builds a detail screen for one discount. An image fetched from the given URL goes at the top of
 * the inherited main layout. The name and description labels follow it in the inherited column
 * layout.
 */
using System;
using XLabs.Ioc;
using XLabs.Platform.Device;
using Xamarin.Forms;

namespace PelmeZo
{
	public class DiscountDescriptionPage : BasePage
	{
		TitleLabel titleLabel;
		InfoLabel descriptionLabel;

		public DiscountDescriptionPage (string name, string description, string imageURL) : base (null)
		{
			var device = Resolver.Resolve<IDevice> ();

			// new Uri throws if imageURL is null or is not an absolute URI, so the page cannot be
			// built without a valid address.
			var discountImage = new Image{ Source = ImageSource.FromUri(new Uri(imageURL)), HorizontalOptions = LayoutOptions.FillAndExpand,VerticalOptions=LayoutOptions.FillAndExpand,Aspect=Aspect.AspectFit,HeightRequest=230 };

			var discountImageGrid = new Grid
			{
				VerticalOptions = LayoutOptions.Fill,
				HorizontalOptions = LayoutOptions.Fill,
				Padding = new Thickness (0, 0, 0, 0),
				BackgroundColor = Color.Transparent
			};
			discountImageGrid.RowDefinitions.Add (new RowDefinition{ Height = new GridLength (1, GridUnitType.Star) });
			discountImageGrid.ColumnDefinitions.Add (new ColumnDefinition{ Width = new GridLength (1, GridUnitType.Star) });
			// The transparent BoxView and the image share cell 0,0. The image is added second, so
			// it is drawn over the box.
			discountImageGrid.Children.Add (new BoxView{ Color = Color.Transparent }, 0, 0);
			discountImageGrid.Children.Add (discountImage, 0, 0);

			mainStackLayout.Children.Insert (0, new StackLayout (){ HeightRequest = 70 });
			mainStackLayout.Children.Insert (1, discountImageGrid);

			titleLabel = new TitleLabel (name, 30);
			descriptionLabel = new InfoLabel (description);

			columnStackLayout.Children.Add (new StackLayout (){ HeightRequest = 55 });
			columnStackLayout.Children.Add (titleLabel);
			columnStackLayout.Children.Add (descriptionLabel);
		}
	}
}
