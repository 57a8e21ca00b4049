using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using Xunit;

namespace PelmeZo.Tests
{
	/// <summary>One test a job, run through the app's pages on the screen.</summary>
	public class JobTests
	{
		/// <summary>
		/// Two sessions run here: the first has nothing saved, and the second has a login saved
		/// before the app starts.
		/// </summary>
		[Fact]
		public void StartShowsTheStartPageWithLegalTextsAndASavedLoginOpensHome()
		{
			using (var session = new Session())
			{
				var screen = session.Start();
				Assert.Contains("[1] ZALOGUJ SIĘ", screen);
				Assert.Contains("[2] ZAŁÓŻ KONTO", screen);
				Assert.Contains("[3] AKTYWUJ KONTO", screen);
				// The legal texts are loaded into AppModel while the Start page opens.
				Assert.Equal("https://discount-api.example/legal/regulamin.pdf", AppModel.Instance.legal.tos);
			}
			using (var session = new Session())
			{
				var key = session.Account("Jan", "jan@x.pl", "haslo");
				session.Scan(key, "TRENING-01");
				// Both files must be on disk before Start launches the app; it reads them at
				// launch, and without them the Start page would show instead of Home.
				File.WriteAllText(Path.Combine(session.Documents, "is_logged.txt"), "1");
				File.WriteAllText(Path.Combine(session.Documents, "sessionkey.txt"), key);
				var screen = session.Start();
				Assert.Contains("== Home ==", screen);
				// The 50 points are those of the TRENING-01 scan seeded over HTTP.
				Assert.Contains("50 pkt", screen);
			}
		}

		[Fact]
		public void RegisterRefusesUntilTermsAndFieldsAreGivenThenOpensActivation()
		{
			using var session = new Session();
			session.Start();
			session.Tap("ZAŁÓŻ KONTO");
			// The first tap on ZAŁÓŻ KONTO opens the register page; this second one hits that
			// page's own button while the terms switch is still off.
			Assert.Contains("alert: Błąd: Musisz zaakceptować regulamin.", session.Tap("ZAŁÓŻ KONTO"));
			// "ok" closes the alert; the switch is then found by its "switch: off" line.
			session.Send("ok", "toggle " + session.Item("switch: off"));
			Assert.Contains("pole imię jest wymagane!", session.Tap("ZAŁÓŻ KONTO"));
			// Going back lets Register start again from the Start page.
			session.Send("ok", "back");
			Assert.Contains("AKTYWACJA KONTA", session.Register("Anna@X.pl", "tajne", "tajne", "05.03.1990"));
			Assert.Matches("^[0-9]{4}$", session.Code("anna@x.pl"));
		}

		[Fact]
		public void ActivationResendsTheCodeAndTheMailedCodeOpensHome()
		{
			using var session = new Session();
			// An inactive account gets no session key and has only the first code mailed.
			session.Account("Ola", "ola@x.pl", "haslo", active: false);
			var first = session.Code("ola@x.pl");
			session.Start();
			session.Tap("AKTYWUJ KONTO");
			Assert.Contains("-- prompt: Podaj swój email", session.Tap("WYŚLIJ KOD PONOWNIE"));
			Assert.Contains("alert: Informacja: Email został wysłany", session.Send("ola@x.pl"));
			session.Send("ok");
			var code = session.Code("ola@x.pl");
			// Resending mails a new code, so only the latest one may activate.
			Assert.NotEqual(first, code);
			// The empty code entry is found by its "entry: _" line.
			session.Send("type " + session.Item("entry: _") + " " + code);
			var screen = session.Tap("AKTYWUJ KONTO");
			Assert.Contains("== Home ==", screen);
			Assert.Contains("0 pkt", screen);
		}

		[Fact]
		public void LogInRefusesAWrongPasswordAndOpensHomeWithThePoints()
		{
			using var session = new Session();
			session.Scan(session.Account("Jan", "jan@x.pl", "Haslo"), "PARAGON300-01");
			session.Start();
			// The stored password is "Haslo", so "haslo" is refused: the check is case-sensitive.
			Assert.Contains("alert: Błąd: Ups… Błędny e-mail lub hasło.", session.LogIn("jan@x.pl", "haslo"));
			session.Send("ok");
			// The email typed before the refusal stays, so only the masked password entry is
			// retyped.
			session.Type("••", "Haslo");
			var screen = session.Tap("ZALOGUJ SIĘ");
			Assert.Contains("== Home ==", screen);
			Assert.Contains("300 pkt", screen);
		}

		[Fact]
		public void PasswordChangeTakesTheMailedCodeAndTheNewPasswordLogsIn()
		{
			using var session = new Session();
			session.Account("Ewa", "ewa@x.pl", "stare");
			session.Start();
			session.Tap("ZALOGUJ SIĘ");
			session.Tap("NIE PAMIĘTASZ HASŁA?");
			session.Type("(EMAIL)", "ewa@x.pl");
			session.Type("(HASŁO)", "nowe");
			session.Type("(POWTÓRZ HASŁO)", "nowe");
			Assert.Contains("ZMIANA HASŁA", session.Tap("POTWIERDŹ"));
			var code = session.Code("ewa@x.pl");
			// The wrong code is the mailed one plus one, wrapped to four digits: 0412 gives 0413
			// and 9999 gives 0000, so it always differs from the real code.
			session.Send("type " + session.Item("entry: _") + " " + ((int.Parse(code) + 1) % 10000).ToString("D4"));
			Assert.Contains("alert: Błąd: Błędny kod.", session.Tap("POTWIERDŹ"));
			Assert.Contains("ZMIANA HASŁA", session.Send("ok"));
			// This assumes the code entry is item 1 of the password change page.
			session.Send("type 1 " + code);
			Assert.Contains("== Start ==", session.Tap("POTWIERDŹ"));
			Assert.Contains("== Home ==", session.LogIn("ewa@x.pl", "nowe"));
		}

		[Fact]
		public void HomeShowsThePointsAndTheRules()
		{
			using var session = new Session();
			var key = session.Account("Jan", "jan@x.pl", "haslo");
			session.Scan(key, "CHALLENGE-01");
			session.Scan(key, "EVENT-01");
			session.Start();
			// CHALLENGE-01 gives 10 points (see Ala in the ranking test), so EVENT-01 must give
			// 100 to reach 110.
			Assert.Contains("110 pkt", session.LogIn("jan@x.pl", "haslo"));
			var rules = session.Tap("ZASADY");
			Assert.Contains("MAMY DLA WAS 80 NAGRÓD.", rules);
			Assert.Contains("1 X TRENING - 50 PUNKTÓW", rules);
		}

		[Fact]
		public void ScanAddsThePointsAndTheSameCodeAgainIsRefused()
		{
			using var session = new Session();
			session.Account("Jan", "jan@x.pl", "haslo");
			session.Start();
			session.LogIn("jan@x.pl", "haslo");
			Assert.Contains("-- camera:", session.Tap("SKANUJ KOD"));
			Assert.Contains("GRATULACJE! DODANO 50 PUNKTÓW!", session.Send("TRENING-02"));
			Assert.Contains("50 pkt", session.Tap("POWRÓT"));
			session.Tap("SKANUJ KOD");
			// The same code a second time is refused, and the page offers another scan.
			var screen = session.Send("TRENING-02");
			Assert.Contains("TEN KOD JUŻ ZOSTAŁ ZESKANOWANY.", screen);
			Assert.Contains("SKANUJ PONOWNIE", screen);
			Assert.Contains("== Home ==", session.Tap("POWRÓT"));
		}

		[Fact]
		public void RankingShowsTheEditionTheOwnRowAndThePrize()
		{
			using var session = new Session();
			session.Scan(session.Account("Jan", "jan@x.pl", "haslo"), "PARAGON100-01");
			session.Scan(session.Account("Ewa", "ewa@x.pl", "haslo"), "PARAGON500-01");
			session.Scan(session.Account("Ola", "ola@x.pl", "haslo"), "PARAGON300-01");
			session.Scan(session.Account("Ala", "ala@x.pl", "haslo"), "CHALLENGE-01");
			session.Start();
			session.LogIn("jan@x.pl", "haslo");
			var screen = session.Tap("SPRAWDŹ RANKING");
			// With 500, 300, 100 and 10 points the order is Ewa, Ola, Jan, Ala; the first three
			// rows carry award_mark and the fourth does not.
			Assert.Contains("row: award_mark 1. EWA TEST 500 pkt.", screen);
			Assert.Contains("row: award_mark 3. JAN TEST 100 pkt.", screen);
			Assert.Contains("row: 4. ALA TEST 10 pkt.", screen);
			var prize = session.Tap("WYGRAŁEŚ NAGRODĘ!");
			Assert.Contains("BIDON", prize);
			// The prize page shows the code as four entries holding one character each.
			Assert.Matches(@"\[1\] entry: \w\n\[2\] entry: \w\n\[3\] entry: \w\n\[4\] entry: \w", prize);
			session.Send("back");
			Assert.Contains("TA EDYCJA JESZCZE NIE JEST AKTYWNA", session.Tap("2 MIESIĄC"));
			// An inactive edition shows no ranking rows at all.
			Assert.DoesNotContain("row:", session.Screen);
		}

		[Fact]
		public void RewardsListTheEditionsPrizesAndOpenTheirDescription()
		{
			using var session = new Session();
			session.Account("Jan", "jan@x.pl", "haslo");
			session.Start();
			session.LogIn("jan@x.pl", "haslo");
			// The server is made unreachable in the middle of the session, after login.
			API.base_url = Session.UnreachableUrl();
			var offline = session.Tap("PRZEJRZYJ NAGRODY");
			Assert.Contains("-- alert: Error: Check your internet connection. [ok]", offline);
			// Both the rewards page and its ZBIORCZY tab must report the failure without an "app
			// error" line.
			Assert.DoesNotContain("app error", offline);
			session.Send("ok");
			Assert.DoesNotContain("app error", session.Tap("ZBIORCZY"));
			// base_url is set back before the same pages are opened again.
			API.base_url = session.Url;
			session.Send("back");
			Assert.Contains("row: 1 msc Karnet miesięczny", session.Tap("PRZEJRZYJ NAGRODY"));
			Assert.Contains("row: 1 msc Zegarek sportowy", session.Tap("ZBIORCZY"));
			var screen = session.Tap("Zegarek sportowy");
			Assert.Contains("ZEGAREK SPORTOWY", screen);
			Assert.Contains("ZEGAREK Z PULSOMETREM DLA ZWYCIĘZCY CAŁEJ EDYCJI.", screen);
		}

		[Fact]
		public void LogOutAndARefusedKeyGoBackToTheStartPage()
		{
			using var session = new Session();
			var key = session.Account("Jan", "jan@x.pl", "haslo");
			session.Start();
			session.LogIn("jan@x.pl", "haslo");
			Assert.Contains("[Tak] [Nie]", session.Tap("WYLOGUJ SIĘ"));
			Assert.Contains("== Start ==", session.Send("Tak"));
			Assert.False(AppModel.Instance.isLogged);
			session.LogIn("jan@x.pl", "haslo");
			// The key is logged out on the server behind the app's back, so the next ranking
			// request is refused and the app returns to Start.
			session.Post("user/logout", AppModel.Instance.sessionKey);
			Assert.Contains("== Start ==", session.Tap("SPRAWDŹ RANKING"));
		}

		[Fact]
		public void TheHeadsRenderersGiveTheViewsTheirFonts()
		{
			using var session = new Session();
			// The font file name in braces after an item is the one its renderer gave the view.
			Assert.Contains("[1] ZALOGUJ SIĘ  {DINOT-Cond.otf}", session.Start());
			var login = session.Tap("ZALOGUJ SIĘ");
			Assert.Contains("LOGOWANIE  {Q Stencil.otf}", login);
			Assert.Contains("[1] entry: (EMAIL)  {DINOT-Cond.otf}", login);
			Assert.Contains("NIE PAMIĘTASZ HASŁA?  {DINOT-Cond.otf}", login);
		}

		[Fact]
		public void DiscountContentGivesTheWinnersPrizeCode()
		{
			using var session = new Session();
			session.Scan(session.Account("Jan", "jan@x.pl", "haslo"), "PARAGON500-02");
			session.Start();
			session.LogIn("jan@x.pl", "haslo");
			session.Tap("SPRAWDŹ RANKING");
			// The single characters of the prize page's entries are joined into the code shown to
			// the user.
			var code = string.Concat(Regex.Matches(session.Tap("WYGRAŁEŚ NAGRODĘ!"), @"entry: (\w)").Select(m => m.Groups[1].Value));
			DiscountContent content = null;
			Stubs.Phone.Run(async () => content = await API.Instance.DiscountContent(new FormUrlEncodedContent(new[] { new KeyValuePair<string, string>("edition", "0") })));
			Assert.Equal("Karnet miesięczny", content.title);
			Assert.Equal(code, content.discount_code);
		}

		[Fact]
		public void AnUnreachableServerIsReportedAndTheStartPageStaysUsable()
		{
			using var session = new Session();
			API.base_url = Session.UnreachableUrl();
			var screen = session.Start();
			// The failure shows as an alert on the Start page; once it is closed, the login page
			// still opens.
			Assert.Contains("-- alert: Error: Check your internet connection. [ok]", screen);
			session.Send("ok");
			Assert.Contains("LOGOWANIE", session.Tap("ZALOGUJ SIĘ"));
		}
	}
}
