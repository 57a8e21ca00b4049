/*
 * The rules and error paths the page flows depend on are checked directly here: field error texts,
 * the unknown-error fallback, DataSave defaults and the register form's checks.
 */
using System.Collections.Generic;
using System.Net.Http;
using PelmeZo.Droid;
using Xunit;

namespace PelmeZo.Tests
{
	/// <summary>The rules and error paths that the jobs rest on.</summary>
	public class RuleTests
	{
		[Fact]
		public void FieldErrorsAreListedWithTheirPolishNames()
		{
			using var session = new Session();
			session.Account("Jan", "jan@x.pl", "haslo");
			session.Start();
			Assert.Contains("alert: Błąd: email: Konto z tym adresem już istnieje. [ok]", session.Register("JAN@x.pl", "a", "a", "01.01.2000"));
		}

		[Fact]
		public void AKeyWithNoTextForTheEndpointGivesTheUnknownError()
		{
			using var session = new Session();
			session.Account("Jan", "jan@x.pl", "haslo");
			session.Start();
			session.LogIn("jan@x.pl", "haslo");
			DiscountContent content = null;
			// For this user the call gives null and shows the generic unknown-error alert instead
			// of content.
			var screen = Stubs.Phone.Run(async () => content = await API.Instance.DiscountContent(new FormUrlEncodedContent(new[] { new KeyValuePair<string, string>("edition", "0") })));
			Assert.Null(content);
			Assert.Contains("alert: Błąd: Wystąpił nieznany błąd.", screen);
		}

		[Fact]
		public void DataSaveFallsBackWhenNothingIsSaved()
		{
			using var session = new Session();
			var save = new DataSave();
			// With nothing saved, the status getters give 0 and the session key gives the string
			// "0".
			Assert.Equal(0, save.GetLoginStatus());
			Assert.Equal(0, save.GetWaitingForRegistartionCode());
			Assert.Equal("0", save.GetSessionKey());
		}

		[Fact]
		public void RegisterFormRefusesDifferingPasswordsAndAMissingBirthDate()
		{
			using var session = new Session();
			session.Start();
			var screen = session.Register("jan@x.pl", "a", "b", null);
			Assert.Contains("hasła nie są jednakowe", screen);
			Assert.Contains("pole data urodzenia jest wymagane!", screen);
			// Register always fills the first name, so only the two faulty fields are reported.
			Assert.DoesNotContain("pole imię", screen);
		}
	}
}
