/*
 * Builds its content only after API.Instance.Legal completes. The constructor may show an alert,
 * then starts sendRequestLegal without awaiting it. That method adds a logo, login, register and
 * activate buttons, and a second image. Each button pushes its own page onto the navigation stack.
 */
using System;
using Xamarin.Forms;
using Newtonsoft.Json;

namespace PelmeZo
{
	public class StartPage : BasePage
	{
		ButtonView loginButton;
		ButtonView registerButton;
		PlainButtonView activateButton;

		public StartPage (string title, string info = null) : base(title)
		{
			if (info != null) {
				// The alert is not awaited, so construction continues while it is shown.
				DisplayAlert ("Info", info, "ok");
			}
			sendRequestLegal ();
		}

		async void sendRequestLegal(){
			// The result is discarded; the page stays empty until this call finishes, and if it
			// throws nothing below runs.
			await API.Instance.Legal();

			loginButton = new ButtonView ("zaloguj się");
			registerButton = new ButtonView ("załóż konto");
			activateButton = new PlainButtonView ("aktywuj konto");

			loginButton.button.Clicked += LoginButtonClicked;
			activateButton.button.Clicked += ActiveButtonClicked;
			registerButton.button.Clicked += RegisterButtonClicked;

			//logo
			Image image = new Image {
				Source = ImageSource.FromFile("logo.png"),
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			// Spacer and logo go to indexes 0 and 1, ahead of anything the base page already
			// placed in mainStackLayout.
			mainStackLayout.Children.Insert (0, new StackLayout { HeightRequest = 25 });
			mainStackLayout.Children.Insert (1, image); 

			columnStackLayout.Children.Add (new StackLayout { HeightRequest = 35 });
			columnStackLayout.Children.Add (loginButton);
			columnStackLayout.Children.Add (registerButton);
			columnStackLayout.Children.Add (activateButton);

			image = new Image {
				Source = ImageSource.FromFile("zensafen.png"),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				WidthRequest = 110
			};
			columnStackLayout.Children.Add (new StackLayout { HeightRequest = 30 });
			columnStackLayout.Children.Add (image);
		}



		protected override void OnAppearing (){
			base.OnAppearing ();
		}

		void LoginButtonClicked (object sender, EventArgs e)
		{
			Navigation.PushAsync (new LoginPage ("Login"));

		}

		void ActiveButtonClicked (object sender, EventArgs e)
		{
			Navigation.PushAsync (new ActivationPage ("Activation"));
		}

		void RegisterButtonClicked (object sender, EventArgs e)
		{
			Navigation.PushAsync (new RegisterPage ("Register"));

		}
	}
}
