/*
 * Builds a prize screen once, in the constructor. A remote image over a transparent logo goes at
 * the top of the main stack. Title, description, a fixed instruction and the prize code go into
 * the column stack.
 */
using System;
using Xamarin.Forms;
using XLabs.Platform.Device;
using System.Linq;
using XLabs.Ioc;
using XLabs.Forms.Controls;

namespace PelmeZo
{
	public class PrizeDetailPage : BasePage
	{
		Image imageView;
		TitleLabel titleLabel;
		InfoLabel descriptionLabel;
		InfoLabel disclaimerLabel;
		CodeEntryView codeLabel;

		public PrizeDetailPage (string t, string code, string description, string imageURL, string name): base(t)
		{
			// Though transparent and given no layout bounds, this logo still sizes the
			// AbsoluteLayout, and the remote image below is stretched over that whole area.
			Image image2 = new Image {
				Source = ImageSource.FromFile("logo_no_torvelin.png"),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Opacity = 0
			};
			// new Uri throws if imageURL is null or not an absolute URI, so the page cannot be
			// built without a valid address.
			Image image = new Image {
				Source = ImageSource.FromUri(new Uri(imageURL))
			};
			AbsoluteLayout.SetLayoutFlags (image, AbsoluteLayoutFlags.All);
			AbsoluteLayout.SetLayoutBounds (image, new Rectangle (0.5, 0.5, 1, 1));
			mainStackLayout.Children.Insert (0, new StackLayout { HeightRequest = 25 });
			mainStackLayout.Children.Insert (1, new AbsoluteLayout { Children = {
					image2,
					image
				} }); 
			titleLabel = new TitleLabel (name, 30);
			descriptionLabel = new InfoLabel(description);
			disclaimerLabel = new InfoLabel ("pokaż poniższy kod sprzedawcy aby otrzymać nagrodę".ToUpper());
			codeLabel = new CodeEntryView (code);				

			columnStackLayout.Children.Add (new StackLayout { HeightRequest = 20 });
			columnStackLayout.Children.Add (titleLabel);
			columnStackLayout.Children.Add (descriptionLabel);
			columnStackLayout.Children.Add (disclaimerLabel);
			columnStackLayout.Children.Add (codeLabel); 
		}
	}
}
