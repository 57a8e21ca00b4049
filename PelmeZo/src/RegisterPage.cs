/*
 * Registration form that collects name, surname, email, phone, birth date and the password twice,
 * plus a terms switch. Submit checks the switch first, then checkFields, and only then
 * sendRequest. sendRequest posts the values as URL-encoded form data and opens the activation page
 * on success. The terms link opens the URI held in AppModel's legal data.
 */
using System;
using System.Net.Http;
using System.Collections.Generic;
using Xamarin.Forms;

namespace PelmeZo
{
	public class RegisterPage : BasePage
	{
		FieldView nameEntry;
		FieldView lastEntry;
		FieldView emailEntry;
		FieldView passwordEntry;
		FieldView retypePasswordEntry;
		FieldView phoneEntry;
		DateButtonView birthDatePicker;
		Switch checkbox;
		UnderlineButtonView checkboxLabelButton;
		ButtonView submitButton;

		public RegisterPage (string title) : base (title)
		{
			nameEntry = new FieldView ("imię");
			lastEntry = new FieldView ("nazwisko");
			emailEntry = new FieldView ("email");
			emailEntry.isEmail = true;
			passwordEntry = new FieldView ("hasło");
			passwordEntry.isPassword = true;
			retypePasswordEntry = new FieldView ("powtórz hasło");
			retypePasswordEntry.isPassword = true;
			phoneEntry = new FieldView ("telefon");
			phoneEntry.isPhone = true;
			birthDatePicker = new DateButtonView ("XX.XX.XXXX");
			checkbox = new Switch { IsToggled = false, VerticalOptions = LayoutOptions.Center };
			checkboxLabelButton = new UnderlineButtonView ("akceptuję regulamin.");
			checkboxLabelButton.button.Clicked += onPDFTap;
			submitButton = new ButtonView ("Załóż konto");
			submitButton.button.Clicked += delegate(object sender, EventArgs e) {
				if (!checkbox.IsToggled) {
					DisplayAlert ("Błąd", "Musisz zaakceptować regulamin.", "ok");
					return;
				}
				if (!checkFields ())
					return;
				sendRequest ();
			};

			columnStackLayout.Children.Add (new StackLayout () { HeightRequest = ConfigAlrabex.TopMarginWhenBackButton });
			columnStackLayout.Children.Add (new TitleLabel ("rejestracja", 40));
			columnStackLayout.Children.Add (new StackLayout () { HeightRequest = 5 });
			columnStackLayout.Children.Add (nameEntry);
			columnStackLayout.Children.Add (lastEntry);
			columnStackLayout.Children.Add (emailEntry);
			columnStackLayout.Children.Add (phoneEntry);
			columnStackLayout.Children.Add (birthDatePicker);
			columnStackLayout.Children.Add (passwordEntry);
			columnStackLayout.Children.Add (retypePasswordEntry);
			// The switch sits in a vertical stack with a 12-unit spacer above it, which lowers it
			// beside the underlined terms label in this 60-unit-high row.
			columnStackLayout.Children.Add (new StackLayout () {
				HeightRequest = 60,
				Orientation = StackOrientation.Horizontal,
				Children = {
					new StackLayout () {
						Orientation = StackOrientation.Vertical,
						Children = {
							new StackLayout () { HeightRequest = 12 },
							checkbox,
						}
					},
					checkboxLabelButton
				}
			});
			columnStackLayout.Children.Add (new StackLayout () { HeightRequest = 28 });
			columnStackLayout.Children.Add (new StackLayout () {
				VerticalOptions = LayoutOptions.EndAndExpand,
				Children = { submitButton }
			});
		}

		public virtual async void sendRequest ()
		{
			// Guards against a second tap while a registration request is still pending. The flag
			// is cleared only after the call returns, and after the activation page push when it
			// succeeds.
			if (isLoading)
				return;
			isLoading = true;
			List<KeyValuePair<string,string>> values = new List<KeyValuePair<string, string>> ();
			values.Add (new KeyValuePair<string, string> ("first_name", nameEntry.value));
			values.Add (new KeyValuePair<string, string> ("last_name", lastEntry.value));
			values.Add (new KeyValuePair<string, string> ("email", emailEntry.value));
			// Formats the picker's date as day.month.year with zero padding, so 5 March 1990 gives
			// 05.03.1990. It reads datePicker.Date, not the value member that checkFields tests.
			string dateString = String.Format("{0:00}.{1:00}.{2:0000}", birthDatePicker.datePicker.Date.Day,birthDatePicker.datePicker.Date.Month, birthDatePicker.datePicker.Date.Year);
			values.Add (new KeyValuePair<string, string> ("birth_date", dateString));
			values.Add (new KeyValuePair<string, string> ("phone", phoneEntry.value));
			values.Add (new KeyValuePair<string, string> ("password", passwordEntry.value));
			bool success = await API.Instance.Register (new FormUrlEncodedContent (values));
			if (success) {
				await Navigation.PushAsync (new ActivationPage ("Activation"));
			}
			isLoading = false;
		}

		void onPDFTap (object sender, EventArgs e)
		{
			// Does nothing until AppModel.Instance.legal has been set. new Uri throws if tos is
			// not a valid absolute URI.
			if (AppModel.Instance.legal != null)
				Device.OpenUri (new Uri (AppModel.Instance.legal.tos));
		}

		bool checkFields ()
		{
			// Collects every problem into one message rather than stopping at the first. Only
			// nulls are reported, so whether a blank entry counts as missing depends on how
			// FieldView produces its value.
			string error = String.Empty;
			if (nameEntry.value == null)
				error += "pole imię jest wymagane!\n";
			if (lastEntry.value == null)
				error += "pole nazwisko jest wymagane!\n";
			if (emailEntry.value == null)
				error += "podaj poprawny adres email.\n";
			if (passwordEntry.value == null) {
				error += "pole hasło jest wymagane!\n";
			} else if (retypePasswordEntry.value == null) {
				error += "powtórz hasło aby sprawdzić jego poprawność!\n";
			} else if (passwordEntry.value.CompareTo (retypePasswordEntry.value) != 0) {
				error += "hasła nie są jednakowe\n";
			}
			if (phoneEntry.value == null)
				error += "pole telefon jest wymagane!\n";
			if (birthDatePicker.value == null)
				error += "pole data urodzenia jest wymagane!\n";
			// Every message is longer than one character, so any single error makes the check
			// fail. The alert is not awaited, so false is returned while the alert is still
			// showing.
			if (error.Length > 1) {
				DisplayAlert ("Error", error, "ok");
				return false;
			}
			return true;
		}
	}
}
