/*
 * Login screen that collects an email and a password, checks that both have values, and posts them
 * form-encoded through the API. A successful response sets the shared login flag and session key
 * and replaces the navigation stack with the home page. A reminder link pushes the password
 * reminder page. Layout, the spinner and the handling of API error messages come from BasePage.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using Xamarin.Forms;

namespace PelmeZo
{
	public class LoginPage : BasePage
	{
		private FieldView emailEntry;
		private FieldView passwordEntry;

		private ButtonView submitButton;

		private UnderlineButtonView passwordReminder;

        /// <summary>
        /// When an optional info message is given, it is shown in an alert while the page is being
        /// built.
        /// </summary>
        public LoginPage(string title, string info = null) : base(title)
		{
            if (info != null)
            {
                DisplayAlert("Info", info, "ok");
            }

            emailEntry = new FieldView("email");

            passwordEntry = new FieldView("hasło");
            passwordEntry.isPassword = true;

			submitButton = new ButtonView("zaloguj się");
			submitButton.button.Clicked += (sender, e) => {
				if(checkFields())
				{
					sendRequest();
				}
			};

			passwordReminder = new UnderlineButtonView("nie pamiętasz hasła?");
			passwordReminder.button.Clicked += (sender, e) => {
                Navigation.PushAsync(new PasswordReminderPage("Password Reminder Page"));
			};

			// Empty stack layouts of fixed height act as vertical spacers between the controls.
			columnStackLayout.Children.Add(new StackLayout { HeightRequest = 120});

			columnStackLayout.Children.Add(new TitleLabel("Logowanie", 40));

			columnStackLayout.Children.Add(new StackLayout { HeightRequest = 5});
			columnStackLayout.Children.Add(emailEntry);
			columnStackLayout.Children.Add(passwordEntry);
			columnStackLayout.Children.Add(new StackLayout { HeightRequest = 5 });

			columnStackLayout.Children.Add(submitButton);

			// EndAndExpand pushes the reminder link toward the bottom of the column.
			columnStackLayout.Children.Add(new StackLayout
			{
				VerticalOptions = LayoutOptions.EndAndExpand,
				Children = { passwordReminder },
			});
		}

		/// <summary>
		/// Uses the same busy guard as BasePage's logout, so taps made while a login is pending are
		/// ignored. A null result leaves the user on this page with the spinner stopped.
		/// </summary>
		private async void sendRequest()
		{
			if (isLoading)
			{
				return;
			}

			isLoading = true;

			var values = new List<KeyValuePair<string, string>>();
			values.Add(new KeyValuePair<string, string>("email", emailEntry.value));
			values.Add(new KeyValuePair<string, string>("password", passwordEntry.value));

			var result = await API.Instance.Login(new FormUrlEncodedContent(values));

			if (result != null)
			{
				AppModel.Instance.isLogged = true;
				AppModel.Instance.sessionKey = result.session_key;
				Application.Current.MainPage = new NavigationPage(new HomePage("Home"));
			}

			isLoading = false;
		}

        /// <summary>
        /// Checks only for null values and adds one line per missing field. Any collected text
        /// (length over 1) is shown in a single combined alert and blocks the request. For example,
        /// with both values null it builds two lines and returns false.
        /// </summary>
        bool checkFields()
        {
            string err = string.Empty;

            if (passwordEntry.value == null)
            {
                err += "pole hasło jest wymagane!\n";
            }

            if (emailEntry.value == null)
            {
                err += "podaj poprawny adres email.\n";
            }

            if(err.Length > 1)
            {
                DisplayAlert("Error", err, "ok");
                return false;
            }

            return true;
        }

		protected override void OnAppearing()
		{
			base.OnAppearing();
		}
	}
}
