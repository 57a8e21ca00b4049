/*
 * Builds an account-activation screen and handles activation and resending of the code. A spacer
 * and logo go at the top of the base page's main layout, then a title, info text, a resend link, a
 * code field and an activate button are stacked in the column layout. Pressing activate runs
 * checkFields, and only if it passes posts the code as form data to the activation API. A returned
 * user marks the app as logged in and replaces the root page with a Home navigation stack. The
 * resend link prompts for an email and posts it to a second API call.
 */
using Xamarin.Forms;
using System;
using System.Collections.Generic;
using System.Net.Http;
using Newtonsoft.Json;
using System.Threading.Tasks;
using Acr.UserDialogs;

namespace PelmeZo
{
	public class ActivationPage : BasePage
	{
		ButtonView activateButton;
		CodeEntryView codeEntry;

		UnderlineButtonView sendAgain;

		IUserDialogs Dialogs;

		public ActivationPage (string title) : base(title)
		{
			//title image
			Image logo = new Image{ Source = ImageSource.FromFile("logo.png"),  HorizontalOptions = LayoutOptions.FillAndExpand };
			// Inserting at indexes 0 and 1 puts the spacer and then the logo ahead of whatever the
			// base page already placed in mainStackLayout.
			mainStackLayout.Children.Insert(0, new StackLayout{HeightRequest = 25} );
			mainStackLayout.Children.Insert(1, logo);

			columnStackLayout.Children.Add(new StackLayout{HeightRequest = 30});

			TitleLabel titleLabel = new TitleLabel("aktywacja konta",40);
			columnStackLayout.Children.Add(titleLabel);

			InfoLabel infoLabel = new InfoLabel("SPRAWDZ SWOJA SKRZYNKĘ POCZTOWĄ WPROWADŹ OTRZYMANY KOD AKTYWACYJNY");
			sendAgain = new UnderlineButtonView("Wyślij kod ponownie");
			sendAgain.button.Clicked += (sender, e) => {
				showAlert();
			};
			columnStackLayout.Children.Add(new StackLayout{HeightRequest = 20});
			columnStackLayout.Children.Add(infoLabel);
			columnStackLayout.Children.Add(sendAgain);

			codeEntry = new CodeEntryView(null);
			columnStackLayout.Children.Add(codeEntry);

			columnStackLayout.Children.Add(new StackLayout{HeightRequest = 5});
			activateButton = new ButtonView("aktywuj konto");
			columnStackLayout.Children.Add(activateButton);

			//button action
			activateButton.button.Clicked += (sender, e) => {

				if (checkFields())
				{
					sendRequest();
				}
			};
		}

		/// <summary>
		/// Returns at once while isLoading is set, so repeated taps during the await send a single
		/// request. On a null user the page stays as it is and isLoading is cleared, so the user
		/// can try again.
		/// </summary>
		public virtual async void sendRequest()
		{
			if (isLoading)
			{
				return;
			}
			isLoading = true;

			List<KeyValuePair<string, string>> postData = new List<KeyValuePair<string, string>>();
			postData.Add(new KeyValuePair<string, string>("activation_code", codeEntry.value));

			User u = await API.Instance.Activation(new FormUrlEncodedContent(postData));

			if(u != null)
			{
				AppModel.Instance.isLogged = true;

				// Replacing MainPage rather than pushing drops this page from the navigation
				// history, so back cannot return to activation.
				Xamarin.Forms.Application.Current.MainPage = new NavigationPage(new HomePage("Home"));
			}

			isLoading = false;
		}

		async void showAlert()
		{
			Dialogs = UserDialogs.Instance;

			// With IsCancellable false the prompt offers only its confirm button, and result.Text
			// is sent as the email value exactly as typed.
			var result = await Dialogs.PromptAsync(new PromptConfig
				{
					Title = "Podaj swój email",
					InputType = InputType.Email,
					IsCancellable = false,
				});

			Task.Delay(TimeSpan.FromSeconds(2));

			List<KeyValuePair<string, string>> postData = new List<KeyValuePair<string, string>>();
			postData.Add(new KeyValuePair<string, string>("email", result.Text));

			var check = await API.Instance.ActivationAgain(new FormUrlEncodedContent(postData));

			// A false result shows nothing, so the user gets no message when resending fails.
			if(check)
			{
				DisplayAlert("Informacja","Email został wysłany","ok");
			}
		}

		private bool checkFields()
		{
			// Messages accumulate here; any added message is longer than one character, so Length
			// > 1 below means a check failed and the alert blocks sendRequest.
			string errorMessage = string.Empty;

			// Only a null value is rejected; any non-null value the code entry reports passes.
			if (codeEntry.value == null)
			{
				errorMessage = errorMessage + "podaj kod który został wysłany emailem.\n";
			}

			if (errorMessage.Length > 1)
			{
				DisplayAlert("Error", errorMessage, "ok");
				return false;
			}

			return true;
		}
	}
}
