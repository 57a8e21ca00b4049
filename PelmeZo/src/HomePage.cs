/*
 * Main menu shown after login. It displays the user's point total, fetched from the API each time
 * the page appears, and buttons that push the rules, ranking, discounts and QR pages. Logout asks
 * for confirmation and calls the API. On success it clears the session in AppModel and replaces
 * the whole navigation with a fresh start page.
 */
using System;
using Xamarin.Forms;

namespace PelmeZo
{
	public class HomePage : BasePage
	{
		ButtonView scanButton;
		ButtonView discountsButton;
		ButtonView rankButton;
		ButtonView rulesButton;
		PlainButtonView logoutButton;
		TitleLabel pointsLabel;

		public HomePage (string title) : base (title)
		{
			var logoImage = new Image { Source = ImageSource.FromFile ("logo.png"), HorizontalOptions = LayoutOptions.FillAndExpand };

			mainStackLayout.Children.Insert (0, new StackLayout (){ HeightRequest = 25 });
			mainStackLayout.Children.Insert (1, logoImage);
			
			columnStackLayout.Children.Add (new StackLayout (){ HeightRequest = 6 });

			InfoLabel pointsInfoLabel = new InfoLabel ("Witaj, dotychczas zdobyłeś");
			
			columnStackLayout.Children.Add (new StackLayout (){ HeightRequest = 20 });
			columnStackLayout.Children.Add (pointsInfoLabel);
			
			// A single space keeps the label non-empty until sendRequest fills in the points.
			pointsLabel = new TitleLabel (" ", 50);

			rulesButton = new ButtonView ("zasady");
			rulesButton.button.Clicked += delegate(object sender, EventArgs e) {
				Navigation.PushAsync (new AboutPage ());
			};
			rankButton = new ButtonView ("sprawdź ranking");
			rankButton.button.Clicked += delegate(object sender, EventArgs e) {
				Navigation.PushAsync (new RankingPage ("Ranking"));
			};
			
			scanButton = new ButtonView ("Skanuj kod");
			scanButton.button.Clicked += delegate(object sender, EventArgs e) {
				Navigation.PushAsync (new QRPage ("QR"));
			};
			
			discountsButton = new ButtonView ("przejrzyj nagrody");
			discountsButton.button.Clicked += delegate(object sender, EventArgs e) {
				Navigation.PushAsync (new DiscountsPage ("Discounts"));
			};
			
			logoutButton = new PlainButtonView ("Wyloguj się");
			logoutButton.button.Clicked += onLogoutTap;
			
			columnStackLayout.Children.Add (pointsLabel);
			columnStackLayout.Children.Add (new StackLayout (){ HeightRequest = 20 });
			columnStackLayout.Children.Add (rulesButton);
			columnStackLayout.Children.Add (rankButton);
			columnStackLayout.Children.Add (discountsButton);
			columnStackLayout.Children.Add (scanButton);
			columnStackLayout.Children.Add (logoutButton);
			columnStackLayout.Children.Add (new StackLayout (){ HeightRequest = 20 });
		}

		/// <summary>
		/// Runs on every appearance, including a return from any pushed page, so the point total is
		/// reloaded each time the user comes back to the menu.
		/// </summary>
		protected override void OnAppearing ()
		{
			base.OnAppearing ();
			isLoading = true;
			sendRequest ();
		}

		public virtual async void sendRequest ()
		{
			// If the call yields null, the label keeps its previous text, for example the initial
			// space. isLoading is cleared either way.
			Points pointsData = await API.Instance.Points ();
			if (pointsData != null) {
				pointsLabel.Text = pointsData.points.ToString () + " pkt";
			}
			isLoading = false;
		}

		async void onLogoutTap (object sender, EventArgs e)
		{
			bool confirm = await DisplayAlert ("Wyloguj się", "Czy chcesz się wylogować?", "Tak", "Nie");
			if (confirm)
				sendLogoutRequest ();
		}

		async void sendLogoutRequest ()
		{
			isLoading = true;
			// If the logout call fails, the user stays on this page still marked as logged in, and
			// only the loading flag is reset.
			bool success = await API.Instance.Logout ();
			if (success) {
				AppModel.Instance.isLogged = false;
				AppModel.Instance.sessionKey = null;
				// Assigning a new MainPage drops the current navigation stack, so the user cannot
				// go back into the logged-in pages.
				Application.Current.MainPage = new NavigationPage (new StartPage ("Start", null));
			}
			isLoading = false;
		}
	}
}
