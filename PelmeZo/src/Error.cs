/*
 * Holds a static two-level lookup of user-facing messages. The outer key is a request path such as
 * "user/activate", and the inner key is a status such as "NOT FOUND". The table stays empty until
 * init() runs, and indexing it before then throws KeyNotFoundException.
 */
using System.Collections.Generic;

namespace PelmeZo
{
	public class Error
	{
		public Error ()
		{
		}

		/// <summary>
		/// Not every path has every status. For example, "user/points" holds only "UNAUTHORIZED",
		/// so indexing it with "NOT FOUND" throws KeyNotFoundException.
		/// </summary>
		public static Dictionary<string,Dictionary<string,string>> s = new Dictionary<string, Dictionary<string, string>>();

		public static void init(){
			// Replacing the dictionary first lets init run more than once. Adding to the old
			// instance would throw ArgumentException on the existing "user" key.
			s = new Dictionary<string, Dictionary<string, string>> ();
			s.Add ("user", new Dictionary<string, string> () {
				{"INACTIVE", "Sprawdź e-mail i wpisz wysłany przez nas kod."},
				{"NOT FOUND", "Ups… Błędny e-mail lub hasło."}
			});
			s.Add ("user/activate", new Dictionary<string, string> () {
				{"NOT FOUND", "Kod jest nieprawidłowy. Spróbuj jeszcze raz."}
			});
			s.Add ("user/logout", new Dictionary<string, string> () {
				{"UNAUTHORIZED", "Nie jestes zalogowany. Zaloguj się."}
			});
			s.Add ("user/password", new Dictionary<string, string> () {
				{"NOT FOUND", "Sprawdź adres e-mail."},
				{"INACTIVE" , "Aktywuj konto."}
			});
			s.Add ("user/password/confirm", new Dictionary<string, string> () {
				{"EXPIRED", "Wygasł kod aktywujący. Spróbuj jeszcze raz."},
				{"INVALID", "Błędny kod. Spróbuj jeszcze raz."}
			});
			s.Add ("user/points", new Dictionary<string, string> () {
				{"UNAUTHORIZED", "Zaloguj się, żeby pobrać punkty."}
			});
			s.Add ("ranking", new Dictionary<string, string> () {
				{"UNAUTHORIZED", "Zaloguj się, aby zobaczyć ranking."},
				{"NOT FOUND", "Ta edycja nie istnieje."}
			});
			s.Add ("code", new Dictionary<string, string> () {
				{"UNAUTHORIZED", "Zaloguj się, aby zgarnąć punkty."},
				{"REDEEMED", "Ten kod już został zeskanowany."},
				{"NOT FOUND", "Ten kod został usunięty."}
			});
			s.Add ("user/resend_activation", new Dictionary<string, string> () {
				{"ACTIVE", "Użytkownik z takim adresem jest już aktywny."},
				{"NOT FOUND", "Ten email nie jest powiązany z żadnym użytkownikiem"}
			});
		}
	}
}
