/*
 * Shows a fixed web address in a WebView with a close button beneath it. The button pops a modal
 * page, so closing works only when this page was shown with PushModalAsync.
 */
using System;
using Xamarin.Forms;

namespace PelmeZo
{
	public class RegulationsPage : BasePage
	{
		WebView webView;
		Button closeButton;

		public RegulationsPage (string title) : base (title)
		{
			webView = new WebView { Source = "http://www.onet.pl", HeightRequest = 520 };
			closeButton = new Button { Text = "close", WidthRequest = 120, HeightRequest = 45 };
			closeButton.Clicked += delegate(object sender, EventArgs e) {
				Navigation.PopModalAsync ();
			};

			mainStackLayout.Children.Add (webView);
			mainStackLayout.Children.Add (new StackLayout(){VerticalOptions=LayoutOptions.EndAndExpand,Children={closeButton}});
		}
	}
}
