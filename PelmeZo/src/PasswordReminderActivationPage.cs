/*
 * Shows a screen where the user enters an emailed activation code to change a password. Tapping
 * the button first runs checkFields, then sendRequest posts the code with the temporary session
 * key through the shared API instance and returns to the root page on success.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Xamarin.Forms;

namespace PelmeZo
{
	public class PasswordReminderActivationPage : BasePage
	{
		ButtonView submitButton;
		CodeEntryView codeEntry;
		/// <summary>
		/// Key passed in by the caller and handed unchanged to PasswordActivation alongside the
		/// code.
		/// </summary>
		string tSessionKey;

		public PasswordReminderActivationPage(string title, string temporarySessionKey) : base(title)
		{
			this.tSessionKey = temporarySessionKey;

			var image = new Image{
				Source = ImageSource.FromFile("logo.png"),
				HorizontalOptions=LayoutOptions.FillAndExpand
			};

			// Indexes 0 and 1 put the spacer and logo above whatever the base page already placed
			// in mainStackLayout.
			mainStackLayout.Children.Insert(0, new StackLayout { HeightRequest=25 });
			mainStackLayout.Children.Insert(1, image);

			columnStackLayout.Children.Add(new StackLayout { HeightRequest=30 });
			columnStackLayout.Children.Add(new TitleLabel("zmiana hasła", 40));

			var infoLabel=new InfoLabel("SPRAWDZ SWOJA SKRZYNKE POCZTOWA\u0003I WPROWADZ OTRZYMANY KOD AKTYWACYJNY");
			columnStackLayout.Children.Add(new StackLayout { HeightRequest=20});
			columnStackLayout.Children.Add(infoLabel);

			codeEntry = new CodeEntryView(null);
			columnStackLayout.Children.Add(codeEntry);

			columnStackLayout.Children.Add(new StackLayout { HeightRequest=5 });

			submitButton = new ButtonView("potwierdź");
			columnStackLayout.Children.Add(submitButton);

			submitButton.button.Clicked += (sender, e) => { 
				if(checkFields())
				{
					sendRequest();
				}
			};
		}

		async void sendRequest()
		{
			// isLoading, from BasePage, ignores taps while a request is pending; it is cleared
			// only after the await finishes.
			if (isLoading)
				return;

			isLoading=true;

			var formData = new List<KeyValuePair<string, string>>();
			formData.Add(new KeyValuePair<string, string>("code", codeEntry.value));

			// The page returns to the start screen only once the server accepted the code; a
			// refused code is reported and can be retyped here.
			bool result = await API.Instance.PasswordActivation(new FormUrlEncodedContent(formData), tSessionKey);

			if (result)
				await Navigation.PopToRootAsync();

			isLoading=false;
		}

		bool checkFields()
		{
			string errorMessage=string.Empty;

			// Only a null value fails here; an empty string passes on to the request.
			if (codeEntry.value == null) {
				errorMessage += "podaj kod który został wysłany emailem.\n";
			}

			if (errorMessage.Length > 1) {
				DisplayAlert("Error", errorMessage, "ok");
				return false;
			}
			return true;
		}
	}
}
