// Stand-in for the app's REST server (API.base_url), which cannot be had here: the calls that
// API.cs makes, under /api/v1/, with users, sessions, codes and scans kept in memory. The legal
// URLs, the prizes of each edition and the codes that can be scanned come from data.json. An
// e-mail that the server would send is a line on its console: "mail to EMAIL: code NNNN".
// Start: dotnet run --project stubs/Server -- --urls http://127.0.0.1:5080
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

new PelmeZoServer(Console.Out).Build(args).Run();

public class PelmeZoServer
{
	class User
	{
		public int Id;
		public string FirstName, LastName, Email, Phone, BirthDate, Password, ActivationCode;
		public bool Active;
		public string Name => FirstName + " " + LastName;
	}

	class PasswordChange
	{
		public User User;
		public string Password, Code;
		public DateTime Sent;
	}

	class Scan
	{
		public User User;
		public int Points;
		public DateTime At;
	}

	class Prize
	{
		public int id { get; set; }
		public int min_rank { get; set; }
		public int max_rank { get; set; }
		public string name { get; set; }
		public string description { get; set; }
		public string image { get; set; }
	}

	class Data
	{
		public Dictionary<string, string> legal { get; set; }
		public List<List<Prize>> editions { get; set; }
		public Dictionary<string, int> codes { get; set; }
	}

	static readonly TimeSpan EditionLength = TimeSpan.FromDays(30);
	static readonly TimeSpan CodeLifetime = TimeSpan.FromMinutes(15);

	readonly Data data = JsonSerializer.Deserialize<Data>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")));
	readonly DateTime started = DateTime.UtcNow;
	readonly List<User> users = new List<User>();
	readonly Dictionary<string, User> sessions = new Dictionary<string, User>();
	readonly Dictionary<string, PasswordChange> passwordChanges = new Dictionary<string, PasswordChange>();
	readonly Dictionary<string, Scan> scans = new Dictionary<string, Scan>();
	readonly Dictionary<(int, int), string> prizeCodes = new Dictionary<(int, int), string>();
	readonly TextWriter mail;

	/// <summary>E-mails are written to mail.</summary>
	public PelmeZoServer(TextWriter mail)
	{
		this.mail = mail;
	}

	public WebApplication Build(string[] args)
	{
		var builder = WebApplication.CreateBuilder(args);
		builder.Logging.ClearProviders();
		var app = builder.Build();
		var api = app.MapGroup("/api/v1");
		api.MapGet("/legal", () => Results.Json(data.legal));
		api.MapPost("/user/register", Do(Register));
		api.MapPost("/user/activate", Do(Activate));
		api.MapPost("/user/resend_activation", Do(ResendActivation));
		api.MapPost("/user", Do(Login));
		api.MapPost("/user/logout", Do(WithUser((user, form) =>
		{
			foreach (var key in sessions.Where(s => s.Value == user).Select(s => s.Key).ToList())
				sessions.Remove(key);
			return Results.Json(new { });
		})));
		api.MapPost("/user/password", Do(ChangePassword));
		api.MapPost("/user/password/confirm", Do(ConfirmPassword));
		api.MapGet("/user/points", Do(WithUser((user, form) => Results.Json(new { points = PointsOf(user, -1) }))));
		api.MapPost("/code", Do(WithUser(RedeemCode)));
		api.MapGet("/ranking", Do(WithUser(Ranking)));
		api.MapGet("/discounts", () => Results.Json(Enumerable.Range(0, 4).Select(e => new
		{
			start = Start(e).ToString("yyyy-MM-dd"),
			end = End(e).ToString("yyyy-MM-dd"),
			discounts = data.editions[e],
		})));
		api.MapPost("/discounts/redeem", Do(WithUser(RedeemPrize)));
		return app;
	}

	/// <summary>Reads the form (with the session-key header as "session-key") and runs the call under the server's lock.</summary>
	Func<HttpRequest, Task<IResult>> Do(Func<Dictionary<string, string>, IResult> call)
	{
		return async request =>
		{
			var form = new Dictionary<string, string>();
			if (request.HasFormContentType)
			{
				foreach (var field in await request.ReadFormAsync())
					form[field.Key] = field.Value.ToString().Trim();
			}
			foreach (var field in request.Query)
				form[field.Key] = field.Value.ToString();
			form["session-key"] = request.Headers["session-key"].ToString();
			lock (this)
				return call(form);
		};
	}

	Func<Dictionary<string, string>, IResult> WithUser(Func<User, Dictionary<string, string>, IResult> call)
	{
		return form =>
		{
			if (form["session-key"] == "")
				return Detail("UNAUTHORIZED");
			if (!sessions.TryGetValue(form["session-key"], out var user))
				return Results.StatusCode(StatusCodes.Status403Forbidden);
			return call(user, form);
		};
	}

	static IResult Detail(string key)
	{
		return Results.Json(new { detail = key }, statusCode: StatusCodes.Status400BadRequest);
	}

	static string Field(Dictionary<string, string> form, string name)
	{
		return form.TryGetValue(name, out var value) ? value : "";
	}

	User FindUser(string email)
	{
		return users.FirstOrDefault(u => string.Equals(u.Email, email, StringComparison.OrdinalIgnoreCase));
	}

	static string NewKey()
	{
		return Convert.ToHexString(RandomNumberGenerator.GetBytes(20)).ToLowerInvariant();
	}

	string NewCode()
	{
		string code;
		do
			code = RandomNumberGenerator.GetInt32(10000).ToString("0000");
		while (users.Any(u => u.ActivationCode == code));
		return code;
	}

	void Mail(string email, string code)
	{
		mail.WriteLine("mail to " + email + ": code " + code);
		mail.Flush();
	}

	object Session(User user)
	{
		var key = NewKey();
		sessions[key] = user;
		return new
		{
			id = user.Id,
			first_name = user.FirstName,
			last_name = user.LastName,
			email = user.Email,
			birth_date = user.BirthDate,
			phone = user.Phone,
			session_key = key,
			points = PointsOf(user, -1),
		};
	}

	IResult Register(Dictionary<string, string> form)
	{
		var errors = new Dictionary<string, string[]>();
		foreach (var name in new[] { "first_name", "last_name", "email", "phone", "birth_date", "password" })
		{
			if (Field(form, name) == "")
				errors[name] = new[] { "To pole jest wymagane." };
		}
		if (!errors.ContainsKey("email") && FindUser(form["email"]) != null)
			errors["email"] = new[] { "Konto z tym adresem już istnieje." };
		if (!errors.ContainsKey("birth_date") && !DateTime.TryParseExact(form["birth_date"], "dd.MM.yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out _))
			errors["birth_date"] = new[] { "Podaj datę w formacie DD.MM.RRRR." };
		if (errors.Count > 0)
			return Results.Json(errors, statusCode: StatusCodes.Status400BadRequest);
		var user = new User
		{
			Id = users.Count + 1,
			FirstName = form["first_name"],
			LastName = form["last_name"],
			Email = form["email"],
			Phone = form["phone"],
			BirthDate = form["birth_date"],
			Password = form["password"],
			ActivationCode = NewCode(),
		};
		users.Add(user);
		Mail(user.Email, user.ActivationCode);
		return Results.Json(new { });
	}

	IResult Activate(Dictionary<string, string> form)
	{
		var user = users.FirstOrDefault(u => !u.Active && u.ActivationCode == Field(form, "activation_code"));
		if (user == null)
			return Detail("NOT FOUND");
		user.Active = true;
		user.ActivationCode = null;
		return Results.Json(Session(user));
	}

	IResult ResendActivation(Dictionary<string, string> form)
	{
		var user = FindUser(Field(form, "email"));
		if (user == null)
			return Detail("NOT FOUND");
		if (user.Active)
			return Detail("ACTIVE");
		user.ActivationCode = NewCode();
		Mail(user.Email, user.ActivationCode);
		return Results.Json(new { });
	}

	IResult Login(Dictionary<string, string> form)
	{
		var user = FindUser(Field(form, "email"));
		if (user == null || user.Password != Field(form, "password"))
			return Detail("NOT FOUND");
		if (!user.Active)
			return Detail("INACTIVE");
		return Results.Json(Session(user));
	}

	IResult ChangePassword(Dictionary<string, string> form)
	{
		var user = FindUser(Field(form, "email"));
		if (user == null)
			return Detail("NOT FOUND");
		if (!user.Active)
			return Detail("INACTIVE");
		var key = NewKey();
		var change = new PasswordChange { User = user, Password = Field(form, "password"), Code = NewCode(), Sent = DateTime.UtcNow };
		passwordChanges[key] = change;
		Mail(user.Email, change.Code);
		return Results.Json(new { session_key = key });
	}

	IResult ConfirmPassword(Dictionary<string, string> form)
	{
		if (form["session-key"] == "")
			return Detail("UNAUTHORIZED");
		if (!passwordChanges.TryGetValue(form["session-key"], out var change))
			return Results.StatusCode(StatusCodes.Status403Forbidden);
		if (change.Code != Field(form, "code"))
			return Detail("INVALID");
		if (DateTime.UtcNow - change.Sent > CodeLifetime)
			return Detail("EXPIRED");
		change.User.Password = change.Password;
		passwordChanges.Remove(form["session-key"]);
		return Results.Json(new { });
	}

	IResult RedeemCode(User user, Dictionary<string, string> form)
	{
		var code = Field(form, "code");
		if (!data.codes.TryGetValue(code, out var points))
			return Detail("NOT FOUND");
		if (scans.ContainsKey(code))
			return Detail("REDEEMED");
		scans[code] = new Scan { User = user, Points = points, At = DateTime.UtcNow };
		return Results.Json(new { points });
	}

	DateTime Start(int edition)
	{
		return started + EditionLength * (edition == 3 ? 0 : edition);
	}

	DateTime End(int edition)
	{
		return started + EditionLength * (edition == 3 ? 3 : edition + 1);
	}

	/// <summary>The user's points scanned in that edition (3: all three), or in all time for -1.</summary>
	int PointsOf(User user, int edition)
	{
		return scans.Values.Where(s => s.User == user && (edition < 0 || s.At >= Start(edition) && s.At < End(edition))).Sum(s => s.Points);
	}

	/// <summary>Users with points in the edition, best first; ties keep the order of registration.</summary>
	List<User> Standings(int edition)
	{
		return users.Where(u => PointsOf(u, edition) > 0).OrderByDescending(u => PointsOf(u, edition)).ToList();
	}

	Prize PrizeOf(int edition, int position)
	{
		return position == 0 ? null : data.editions[edition].FirstOrDefault(p => position >= p.min_rank && position <= p.max_rank);
	}

	string PrizeCode(User user, int edition)
	{
		if (!prizeCodes.TryGetValue((user.Id, edition), out var code))
		{
			code = new string(Enumerable.Range(0, 4).Select(i => "ABCDEFGHJKLMNPRSTUWXYZ23456789"[RandomNumberGenerator.GetInt32(30)]).ToArray());
			prizeCodes[(user.Id, edition)] = code;
		}
		return code;
	}

	static bool Edition(Dictionary<string, string> form, out int edition)
	{
		return int.TryParse(Field(form, "edition"), out edition) && edition >= 0 && edition <= 3;
	}

	IResult Ranking(User user, Dictionary<string, string> form)
	{
		if (!Edition(form, out var edition))
			return Detail("NOT FOUND");
		var standings = Standings(edition);
		var position = standings.IndexOf(user) + 1;
		var prize = PrizeOf(edition, position);
		return Results.Json(new
		{
			editions = Enumerable.Range(0, 3).Select(e => new
			{
				start = Start(e).ToString("yyyy-MM-dd"),
				end = End(e).ToString("yyyy-MM-dd"),
				is_active = DateTime.UtcNow >= Start(e) && DateTime.UtcNow < End(e),
			}),
			ranking = standings.Take(10).Select((u, i) => new
			{
				name = u.Name,
				points = PointsOf(u, edition),
				position = i + 1,
				is_winner = PrizeOf(edition, i + 1) != null,
			}),
			user = new { name = user.Name, points = PointsOf(user, edition), position, is_winner = prize != null },
			discount = prize == null ? null : new { prize.name, prize.description, prize.image, code = PrizeCode(user, edition) },
		});
	}

	IResult RedeemPrize(User user, Dictionary<string, string> form)
	{
		if (!Edition(form, out var edition))
			return Detail("NOT FOUND");
		var prize = PrizeOf(edition, Standings(edition).IndexOf(user) + 1);
		if (prize == null)
			return Detail("NOT FOUND");
		return Results.Json(new { prize.id, title = prize.name, detail_info = prize.description, discount_code = PrizeCode(user, edition) });
	}
}
