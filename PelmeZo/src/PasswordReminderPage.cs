/*
 * Password-change form with email, password and repeat-password fields and a confirm button under
 * a title. Confirm runs checkFields and, only when it passes, posts the email and new password as
 * form data. A returned session key is passed to a PasswordReminderActivationPage pushed onto the
 * navigation stack. The repeated password is compared locally and is not sent.
 */
using Xamarin.Forms;
using System;
using System.Collections.Generic;
using System.Net.Http;
using Newtonsoft.Json;

namespace PelmeZo
{
	public class PasswordReminderPage : BasePage
	{
		FieldView emailEntry;
		FieldView passwordEntry;
		FieldView retypePasswordEntry;
		ButtonView submitButton;

		public PasswordReminderPage (string title) : base(title)
		{
			emailEntry = new FieldView("email");
			passwordEntry = new FieldView("hasło");
			passwordEntry.isPassword = true;
			retypePasswordEntry = new FieldView("powtórz hasło");
			retypePasswordEntry.isPassword = true;
			submitButton = new ButtonView("potwierdź");

			submitButton.button.Clicked += (sender,e) => {
				if(checkFields())
				{
					sendRequest();
				}
			};

			columnStackLayout.Children.Add(new StackLayout{HeightRequest = 120});
			columnStackLayout.Children.Add(new TitleLabel("Zmiana hasła",40));
			columnStackLayout.Children.Add(new StackLayout{HeightRequest = 5});
			columnStackLayout.Children.Add(emailEntry);
			columnStackLayout.Children.Add(passwordEntry);
			columnStackLayout.Children.Add(retypePasswordEntry);
			columnStackLayout.Children.Add(new StackLayout{HeightRequest = 5});
			columnStackLayout.Children.Add(submitButton);
		}

		async void sendRequest()
		{
			// Ignores taps while a request is pending; isLoading is cleared only after the API
			// call and any push finish, whether or not a key came back.
			if(isLoading)
				return;
			
			isLoading = true;

			List<KeyValuePair<string, string>> postData = new List<KeyValuePair<string, string>>();
			postData.Add(new KeyValuePair<string, string>("email", emailEntry.value));
			postData.Add(new KeyValuePair<string, string>("password", passwordEntry.value));

			SessionKey k = await API.Instance.PasswordChange(new FormUrlEncodedContent(postData));

			if(k != null)
			{
				await Navigation.PushAsync(new PasswordReminderActivationPage("Password Reminder Activation",k.session_key));
			}

			isLoading = false;
		}

		private bool checkFields()
		{
			string errorMessage = string.Empty;

			// The email check is independent of the password checks, so its message can appear
			// together with one password message.
			if (emailEntry.value == null)
			{
				errorMessage = errorMessage + "podaj poprawny adres email.\n";
			}

			// The three password checks are chained: the retype and match checks run only when a
			// password is present, so at most one password message is added.
			if (passwordEntry.value == null)
			{
				errorMessage = errorMessage + "pole hasło jest wymagane!\n";
			}
			else if (retypePasswordEntry.value == null)
			{
				errorMessage = errorMessage + "powtórz hasło aby sprawdzić jego poprawność!\n";
			}
			else if (passwordEntry.value.CompareTo(retypePasswordEntry.value) != 0)
			{
				errorMessage = errorMessage +  "hasła nie są jednakowe\n";
			}

			// Any added message is longer than one character, so Length > 1 means at least one
			// check failed and the request is not sent.
			if (errorMessage.Length > 1)
			{
				DisplayAlert("Error", errorMessage, "ok");
				return false;
			}

			return true;
		}
	}
}
