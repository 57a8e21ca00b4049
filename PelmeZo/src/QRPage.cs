/*
 * Opens the barcode scanner as soon as the page is built and redeems the scanned code. The scanned
 * text is posted as form data to CodeCheck, and a points result replaces the column with a
 * congratulation plus scan-again and back buttons. Errors arrive separately as SCAN_ERROR messages
 * from API through MessagingCenter and build the same two-button layout around the message text.
 * Dismissing the scanner pops the page.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Collections.Generic;
using Xamarin.Forms;
using Newtonsoft.Json;
using ZXing.Mobile;

namespace PelmeZo
{
	public class QRPage : BasePage
	{
		MobileBarcodeScanner scanner;

		public QRPage (string title) : base(title)
		{
			// A null source filter accepts the message from any API sender; each SCAN_ERROR string
			// rebuilds the column with that text.
			MessagingCenter.Subscribe<API,string>(this, "SCAN_ERROR",(sender, arg) => {
				InfoLabel label = new InfoLabel(arg);
				ButtonView againButton = new ButtonView("Skanuj ponownie");
				ButtonView backButton = new ButtonView("Powrót");
				columnStackLayout.Children.Clear();
				columnStackLayout.Children.Add(new StackLayout{HeightRequest = 100});
				columnStackLayout.Children.Add(label);
				columnStackLayout.Children.Add(new StackLayout{HeightRequest = 20});
				columnStackLayout.Children.Add(againButton);
				columnStackLayout.Children.Add(backButton);

				backButton.button.Clicked += (sender2, e) => {
					Navigation.PopAsync();
				};

				againButton.button.Clicked += (sender2, e) => {
					scan();
				};
			},null);

			scan();
		}

		/// <summary>
		/// Skips the call while a request is pending. On a null result the column stays as scan
		/// left it, cleared, unless the SCAN_ERROR handler has filled it.
		/// </summary>
		async void sendRequest(string code)
		{
			if (isLoading)
			{	
				return;
			}
			isLoading = true;

			List<KeyValuePair<string, string>> postData = new List<KeyValuePair<string, string>>();
			postData.Add(new KeyValuePair<string, string>("code", code));

			Points p = await API.Instance.CodeCheck(new FormUrlEncodedContent(postData));

			if (p != null)
			{
				InfoLabelMedium label = new InfoLabelMedium("Gratulacje! Dodano "+p.points+" punktów!");
				ButtonView againButton = new ButtonView("Skanuj ponownie");
				ButtonView backButton = new ButtonView("Powrót");
				columnStackLayout.Children.Clear();
				columnStackLayout.Children.Add(new StackLayout{HeightRequest = 100});
				columnStackLayout.Children.Add(label);
				columnStackLayout.Children.Add(new StackLayout{HeightRequest = 20});
				columnStackLayout.Children.Add(againButton);
				columnStackLayout.Children.Add(backButton);

				backButton.button.Clicked += (sender2, e) => {
					Navigation.PopAsync();
				};

				againButton.button.Clicked += (sender2, e) => {
					scan();
				};
			}

			isLoading = false;
		}

		async void scan()
		{
			// Clearing first removes any previous result or error screen before the scanner opens.
			columnStackLayout.Children.Clear();

			// A new scanner is made for each scan; Scan returns the read result, or null when
			// scanning is dismissed without a code.
			scanner = new MobileBarcodeScanner();
			ZXing.Result result = await scanner.Scan();

			if(result != null)
			{
				sendRequest(result.Text);
			}
			else
			{
				// Any exception from PopAsync is swallowed, leaving the user on the empty page.
				try
				{
					await Navigation.PopAsync();
				}
				catch(Exception)
				{
				}
			}
		}
	}
}
