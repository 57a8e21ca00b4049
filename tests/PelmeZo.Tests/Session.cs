using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Hosting;
using Stubs;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PelmeZo.Tests
{
	/// <summary>
	/// The server stand-in on a free loopback port, a fresh documents folder, and the app started
	/// as the launcher starts it, driven through the screen's commands.
	/// </summary>
	public sealed class Session : IDisposable
	{
		readonly StringWriter mail = new StringWriter();
		readonly WebApplication server;
		public readonly string Documents = Directory.CreateTempSubdirectory("pelmezo-").FullName;
		public string Screen;

		public Session()
		{
			server = new PelmeZoServer(mail).Build(new[] { "--urls", "http://127.0.0.1:0" });
			server.Start();
			Url = server.Urls.First() + "/api/v1/";
			API.base_url = Url;
			Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", Documents);
		}

		public string Url { get; }

		/// <summary>An API address on a loopback port that nothing listens on.</summary>
		public static string UnreachableUrl()
		{
			var unused = new TcpListener(IPAddress.Loopback, 0);
			unused.Start();
			unused.Stop();
			return "http://" + unused.LocalEndpoint + "/api/v1/";
		}

		public string Start()
		{
			return Screen = Phone.Start(Assembly.Load("PelmeZo.Droid"));
		}

		/// <summary>Runs each command in turn; the screen after the last is returned.</summary>
		public string Send(params string[] commands)
		{
			foreach (var command in commands)
				Screen = Phone.Send(command);
			return Screen;
		}

		/// <summary>The number of the screen's item whose line holds the text.</summary>
		public int Item(string text)
		{
			var match = Regex.Match(Screen, @"^\[(\d+)\] [^\n]*" + Regex.Escape(text), RegexOptions.Multiline);
			Assert.True(match.Success, "no item " + text + " on\n" + Screen);
			return int.Parse(match.Groups[1].Value);
		}

		public string Tap(string text)
		{
			return Send("tap " + Item(text));
		}

		public string Type(string text, string value)
		{
			return Send("type " + Item(text) + " " + value);
		}

		/// <summary>The code last mailed to that address.</summary>
		public string Code(string email)
		{
			return Regex.Matches(mail.ToString(), "mail to " + Regex.Escape(email) + @": code (\d+)").Last().Groups[1].Value;
		}

		public string Post(string path, string sessionKey, params string[] fields)
		{
			var request = new HttpRequestMessage(HttpMethod.Post, Url + path)
			{
				Content = new FormUrlEncodedContent(fields.Select(f => f.Split('=', 2)).Select(f => new KeyValuePair<string, string>(f[0], f[1]))),
			};
			if (sessionKey != null)
				request.Headers.Add("session-key", sessionKey);
			return new HttpClient().Send(request).Content.ReadAsStringAsync().Result;
		}

		/// <summary>Registers a user through the server; an active one is also activated. Gives the session key.</summary>
		public string Account(string first, string email, string password, bool active = true)
		{
			Post("user/register", null, "first_name=" + first, "last_name=Test", "email=" + email, "phone=500600700", "birth_date=01.02.1990", "password=" + password);
			if (!active)
				return null;
			var user = Post("user/activate", null, "activation_code=" + Code(email));
			return Regex.Match(user, "\"session_key\":\"(\\w+)\"").Groups[1].Value;
		}

		public void Scan(string sessionKey, string code)
		{
			Post("code", sessionKey, "code=" + code);
		}

		/// <summary>Logs in through the login page.</summary>
		public string LogIn(string email, string password)
		{
			Tap("ZALOGUJ SIĘ");
			Type("(EMAIL)", email);
			Type("(HASŁO)", password);
			return Tap("ZALOGUJ SIĘ");
		}

		/// <summary>Fills the register page with the terms accepted and sends it; a null date is left unpicked.</summary>
		public string Register(string email, string password, string retype, string date)
		{
			Tap("ZAŁÓŻ KONTO");
			Send("toggle " + Item("switch: off"));
			Type("(IMIĘ)", "anna");
			Type("(NAZWISKO)", "nowak");
			Type("(EMAIL)", email);
			Type("(TELEFON)", "600100200");
			if (date != null)
			{
				Tap("DATA URODZENIA");
				Send("date " + Item("date picker open") + " " + date);
			}
			Type("(HASŁO)", password);
			Type("(POWTÓRZ HASŁO)", retype);
			return Tap("ZAŁÓŻ KONTO");
		}

		public void Dispose()
		{
			Phone.Stop();
			server.StopAsync().Wait();
			Directory.Delete(Documents, true);
		}
	}
}
