/*
 * Wraps the app's HTTP endpoints as async methods on a shared API object. Each method builds one
 * request against base_url, adds the stored session key where it applies, and sends it. A 200
 * response is either deserialized with Json.NET into the method's result type or reduced to true.
 * Any other status has its body parsed as a JSON object and passed to handleStatusCode, and the
 * caller gets null or false. handleStatusCode turns errors into MessagingCenter messages
 * (INPUT_ERROR, SCAN_ERROR, GENERIC_ERROR) or, on 403, clears the login state and resets the main
 * page. Session state lives in AppModel.Instance: most calls read sessionKey, Activation writes it
 * with the user, and Legal caches its result there.
 */
using System;
using System.Threading.Tasks;
using System.Net.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using Xamarin.Forms;
using System.Net;

namespace PelmeZo
{
	public sealed class API
	{
		/// <summary>
		/// Instance returns this object, created once when the type is initialized. The constructor
		/// is public, so other instances can exist, but all of them share the static base_url and
		/// the AppModel state.
		/// </summary>
		private static readonly API instance = new API(); 

		public API()
		{ 
		}
		public static API Instance
		{
			get
			{
				return instance;
			}
		}
		/// <summary>
		/// Every endpoint URI is this string plus a relative path, so the trailing slash is needed
		/// for the paths to join. The field is mutable, and a change applies only to requests built
		/// after it.
		/// </summary>
		public static string base_url = "https://discount-api.example/api/v1/";
		#region public methods
		/// <summary>
		/// Fetches user/points and returns the parsed Points on 200, otherwise null once the error
		/// is handled. The methods below repeat this same shape and differ only in path, verb, form
		/// body and result type.
		/// </summary>
		public async Task<Points> Points()
		{
			try
			{
				var client = new HttpClient();

				var request = new HttpRequestMessage()
				{
					RequestUri = new Uri(API.base_url + "user/points"),
					Method = HttpMethod.Get
				};

				// The header is added only when a key is stored, so while none is stored the
				// request goes out without it and the reply status alone decides the outcome
				// below.
				if (AppModel.Instance.sessionKey != null)
				{
					request.Headers.Add("session-key", AppModel.Instance.sessionKey);
				}

				logRequest(request, "user/points");


				HttpResponseMessage response = await client.SendAsync(request);

				logResponse(response, "user/points");

				// Only 200 counts as success, so a 201 or 204 reply takes the error branch and
				// returns null.
				if (response.StatusCode == HttpStatusCode.OK)
				{
					String result = response.Content.ReadAsStringAsync().Result;

					var content = JsonConvert.DeserializeObject<Points>(result);

					return content;
				}
				else
				{

					// The error body is expected to be a JSON object. An empty or non-JSON body
					// makes content null or throws. A null content then fails in handleStatusCode
					// when the status is 400.
					String result = response.Content.ReadAsStringAsync().Result;

					var content = JsonConvert.DeserializeObject<IDictionary<string, object>>(result);

					handleStatusCode(response.StatusCode, content, "user/points");

					return null;
				}
			}
			catch (Exception error)
			{
				// Network failures, JSON parse errors and any exception raised while handling an
				// error status all land here. The caller gets null instead of an exception, and
				// the UI gets the exception text through GENERIC_ERROR.
				MessagingCenter.Send(this, "GENERIC_ERROR", error.Message);
				return null;
			}
		}
		public async Task<Legal> Legal()
		{
			try
			{
				var client = new HttpClient();

				var request = new HttpRequestMessage()
				{
					RequestUri = new Uri(API.base_url + "legal"),
					Method = HttpMethod.Get
				};

				if (AppModel.Instance.sessionKey != null)
				{
					request.Headers.Add("session-key", AppModel.Instance.sessionKey);
				}

				logRequest(request, "legal");


				HttpResponseMessage response = await client.SendAsync(request);

				logResponse(response, "legal");

				if (response.StatusCode == HttpStatusCode.OK)
				{
					String result = response.Content.ReadAsStringAsync().Result;

					// The parsed result is cached on AppModel.Instance.legal before being
					// returned. A failed call never reaches this assignment, so the previously
					// cached value stays in place.
					AppModel.Instance.legal = JsonConvert.DeserializeObject<Legal>(result);

					return AppModel.Instance.legal;
				}
				else
				{

					String result = response.Content.ReadAsStringAsync().Result;

					var content = JsonConvert.DeserializeObject<IDictionary<string, object>>(result);

					handleStatusCode(response.StatusCode, content, "legal");

					return null;
				}
			}
			catch (Exception error)
			{
				MessagingCenter.Send(this, "GENERIC_ERROR", error.Message);
				return null;
			}
		}
		/// <summary>
		/// Posts the given form parameters to discounts/redeem and returns the parsed
		/// DiscountContent, or null on any failure.
		/// </summary>
		public async Task<DiscountContent> DiscountContent(FormUrlEncodedContent parameters)
		{
			try
			{
				var client = new HttpClient();
				
				var request = new HttpRequestMessage()
				{
					RequestUri = new Uri(API.base_url + "discounts/redeem"),
					Method = HttpMethod.Post,
					Content = parameters
				};
				
				if (AppModel.Instance.sessionKey != null)
				{
					request.Headers.Add("session-key", AppModel.Instance.sessionKey);
				}
				
				// Logging and error-text lookups for this call use the name
				// discounts/generate_code rather than the request path. Error texts for it must
				// therefore be keyed under that name.
				logRequest(request,"discounts/generate_code");
				
				
				HttpResponseMessage response = await client.SendAsync(request);
				
				logResponse(response,"discounts/generate_code");
				
				if (response.StatusCode == HttpStatusCode.OK)
				{
					String result = response.Content.ReadAsStringAsync().Result;
					
					var content = JsonConvert.DeserializeObject<DiscountContent>(result);
					
					return content;
				}
				else
				{
					
					String result = response.Content.ReadAsStringAsync().Result;
					
					var content = JsonConvert.DeserializeObject<IDictionary<string, object>>(result);
					
					handleStatusCode(response.StatusCode, content, "discounts/generate_code");
					
					return null;
				}
			}
			catch (Exception error)
			{
				MessagingCenter.Send(this, "GENERIC_ERROR", error.Message);
				return null;
			}
		}
		/// <summary>
		/// Posts to the code endpoint and parses a 200 reply as Points. Because of this endpoint
		/// name, a 400 reply is published as SCAN_ERROR instead of INPUT_ERROR.
		/// </summary>
		public async Task<Points> CodeCheck(FormUrlEncodedContent parameters)
		{
			try
			{
				var client = new HttpClient();

				var request = new HttpRequestMessage()
				{
					RequestUri = new Uri(API.base_url + "code"),
					Method = HttpMethod.Post,
					Content = parameters
				};

				if (AppModel.Instance.sessionKey != null)
				{
					request.Headers.Add("session-key", AppModel.Instance.sessionKey);
				}

				logRequest(request, "code");


				HttpResponseMessage response = await client.SendAsync(request);

				logResponse(response, "code");

				if (response.StatusCode == HttpStatusCode.OK)
				{
					String result = response.Content.ReadAsStringAsync().Result;

					var content = JsonConvert.DeserializeObject<Points>(result);

					return content;
				}
				else
				{

					String result = response.Content.ReadAsStringAsync().Result;

					var content = JsonConvert.DeserializeObject<IDictionary<string, object>>(result);

					handleStatusCode(response.StatusCode, content, "code");

					return null;
				}
			}
			catch (Exception error)
			{
				MessagingCenter.Send(this, "GENERIC_ERROR", error.Message);
				return null;
			}
		}
		public async Task<RankItem> Rank(int edition)
		{
			try
			{
				var client = new HttpClient();

				// The edition is appended to the query string as an integer, so edition 3 requests
				// ranking?edition=3.
				var request = new HttpRequestMessage()
				{
					RequestUri = new Uri(API.base_url + "ranking?edition=" + edition),
					Method = HttpMethod.Get
				};

				if (AppModel.Instance.sessionKey != null)
				{
					request.Headers.Add("session-key", AppModel.Instance.sessionKey);
				}

				logRequest(request, "ranking");


				HttpResponseMessage response = await client.SendAsync(request);

				logResponse(response, "ranking");

				if (response.StatusCode == HttpStatusCode.OK)
				{
					String result = response.Content.ReadAsStringAsync().Result;

					var content = JsonConvert.DeserializeObject<RankItem>(result);

					return content;
				}
				else
				{
					String result = response.Content.ReadAsStringAsync().Result;

					var content = JsonConvert.DeserializeObject<IDictionary<string, object>>(result);

					handleStatusCode(response.StatusCode, content, "ranking");

					return null;
				}
			}
			catch (Exception error)
			{
				MessagingCenter.Send(this, "GENERIC_ERROR", error.Message);
				return null;
			}
		}

		/// <summary>
		/// Returns null, not an empty list, on any failure, so a null result and an empty discount
		/// list mean different things.
		/// </summary>
		public async Task<List<DiscountItem>> Discounts()
		{
			try
			{
				var client = new HttpClient();

				var request = new HttpRequestMessage()
				{
					RequestUri = new Uri(API.base_url + "discounts"),
					Method = HttpMethod.Get
				};

				if (AppModel.Instance.sessionKey != null)
				{
					request.Headers.Add("session-key", AppModel.Instance.sessionKey);
				}

				logRequest(request, "discounts");


				HttpResponseMessage response = await client.SendAsync(request);

				logResponse(response, "discounts");

				if (response.StatusCode == HttpStatusCode.OK)
				{
					String result = response.Content.ReadAsStringAsync().Result;

					// The body must be a JSON array. An object body makes DeserializeObject throw,
					// and the method then returns null through the catch.
					var content = JsonConvert.DeserializeObject<List<DiscountItem>>(result);

					return content;
				}
				else
				{
					String result = response.Content.ReadAsStringAsync().Result;

					var content = JsonConvert.DeserializeObject<IDictionary<string, object>>(result);

					handleStatusCode(response.StatusCode, content, "discounts");

					return null;
				}
			}
			catch (Exception error)
			{
				MessagingCenter.Send(this, "GENERIC_ERROR", error.Message);
				return null;
			}
		}

		/// <summary>
		/// Reports only success or failure; the body of a 200 reply is never read.
		/// </summary>
		public async Task<Boolean> Register(FormUrlEncodedContent parameters)
		{
			try
			{
				var client = new HttpClient();
				
				var request = new HttpRequestMessage()
				{
					RequestUri = new Uri(API.base_url + "user/register"),
					Method = HttpMethod.Post,
					Content = parameters
				};
				
				if (AppModel.Instance.sessionKey != null)
				{
					request.Headers.Add("session-key", AppModel.Instance.sessionKey);
				}
				
				logRequest(request,"user/register");
				
				
				HttpResponseMessage response = await client.SendAsync(request);
				
				logResponse(response,"user/register");
				
				if (response.StatusCode == HttpStatusCode.OK)
				{
					return true;
				}
				else
				{
					
					String result = response.Content.ReadAsStringAsync().Result;
					
					var content = JsonConvert.DeserializeObject<IDictionary<string, object>>(result);
					
					handleStatusCode(response.StatusCode, content, "user/register");
					
					return false;
				}
			}
			catch (Exception error)
			{
				MessagingCenter.Send(this, "GENERIC_ERROR", error.Message);
				return false;
			}
		}
		public async Task<User> Login(FormUrlEncodedContent parameters)
		{
			try
			{
				// No session-key header is sent here. Unlike Activation, this method does not
				// store the returned User or its key in AppModel, so code that needs them must
				// keep them from the return value.
				var client = new HttpClient();
				
				var request = new HttpRequestMessage()
				{
					RequestUri = new Uri(API.base_url + "user"),
					Method = HttpMethod.Post,
					Content = parameters
				};
				
				logRequest(request, "user");
				
				
				HttpResponseMessage response = await client.SendAsync(request);
				
				logResponse(response, "user");
				
				if (response.StatusCode == HttpStatusCode.OK)
				{
					String result = response.Content.ReadAsStringAsync().Result;

					var content = JsonConvert.DeserializeObject<User>(result);

					return content;
				}
				else
				{
					String result = response.Content.ReadAsStringAsync().Result;
					
					var content = JsonConvert.DeserializeObject<IDictionary<string, object>>(result);
					
					handleStatusCode(response.StatusCode, content, "user");
					
					return null;
				}
			}
			catch (Exception error)
			{
				MessagingCenter.Send(this, "GENERIC_ERROR", error.Message);
				return null;
			}
		}
		/// <summary>
		/// Returns true on 200 but does not itself clear AppModel's sessionKey or isLogged; only
		/// the 403 branch of handleStatusCode does that.
		/// </summary>
		public async Task<Boolean> Logout()
		{
			try
			{
				var client = new HttpClient();
				
				var request = new HttpRequestMessage()
				{
					RequestUri = new Uri(API.base_url + "user/logout"),
					Method = HttpMethod.Post
				};
				
				if (AppModel.Instance.sessionKey != null)
				{
					request.Headers.Add("session-key", AppModel.Instance.sessionKey);
				}
				
				logRequest(request, "user/logout");
				
				HttpResponseMessage response = await client.SendAsync(request);
				
				logResponse(response, "user/logout");
				
				if (response.StatusCode == HttpStatusCode.OK)
				{
					return true;
				}
				else
				{
					String result = response.Content.ReadAsStringAsync().Result;
					
					var content = JsonConvert.DeserializeObject<IDictionary<string, object>>(result);

					handleStatusCode(response.StatusCode, content, "user/logout");

					return false;
				}
			}
			catch (Exception error)
			{
				MessagingCenter.Send(this, "GENERIC_ERROR", error.Message);
				return false;
			}
		}
		
///////////// ACTIVATION ////////////////
		
		public async Task<Boolean> ActivationAgain(FormUrlEncodedContent parameters)
		{
			// Posts to user/resend_activation and reports only whether the status was 200.
			try
			{
				var client = new HttpClient();
				
				var request = new HttpRequestMessage()
				{
					RequestUri = new Uri(API.base_url + "user/resend_activation"),
					Method = HttpMethod.Post,
					Content = parameters
				};
				
				
				if (AppModel.Instance.sessionKey != null)
				{
					request.Headers.Add("session-key", AppModel.Instance.sessionKey);
				}

				logRequest(request, "user/resend_activation");
				
				
				HttpResponseMessage response = await client.SendAsync(request);
				
				logResponse(response, "user/resend_activation");
				
				if (response.StatusCode == HttpStatusCode.OK)
				{
					return true;
				}
				else
				{
					
					String result = response.Content.ReadAsStringAsync().Result;
					
					var content = JsonConvert.DeserializeObject<IDictionary<string, object>>(result);
					
					handleStatusCode(response.StatusCode, content, "user/resend_activation");
					
					return  false;
				}
			}
			catch (Exception error)
			{
				MessagingCenter.Send(this, "GENERIC_ERROR", error.Message);
				return false;
			}
		}


		public async Task<User> Activation(FormUrlEncodedContent parameters)
		{
			try
			{
				var client = new HttpClient();

				var request = new HttpRequestMessage()
				{
					RequestUri = new Uri(API.base_url + "user/activate"),
					Method = HttpMethod.Post,
					Content = parameters
				};
				
				if (AppModel.Instance.sessionKey != null)
				{
					request.Headers.Add("session-key", AppModel.Instance.sessionKey);
				}
				
				logRequest(request, "user/activate");
				
				
				HttpResponseMessage response = await client.SendAsync(request);
				
				logResponse(response, "user/activate");
				
				if (response.StatusCode == HttpStatusCode.OK)
				{				
					String result = response.Content.ReadAsStringAsync().Result;
					
					var content = JsonConvert.DeserializeObject<User>(result);
					
					// The user and its session key are both stored before returning, so every
					// later call in this class sends the new key in its header.
					AppModel.Instance.user = content;
					// A body of JSON null makes content null and this line throw, which ends in
					// the catch with a null result.
					AppModel.Instance.sessionKey = content.session_key;
					
					return content;
				}
				else
				{
					
					String result = response.Content.ReadAsStringAsync().Result;
					
					var content = JsonConvert.DeserializeObject<IDictionary<string, object>>(result);
					
					handleStatusCode(response.StatusCode, content, "user/activate");
					
					return null;
				}
			}
			catch (Exception error)
			{
				MessagingCenter.Send(this, "GENERIC_ERROR", error.Message);
				return null;
			}
		}
		
///////////// PASSWORD ////////////////
		
		public async Task<SessionKey> PasswordChange(FormUrlEncodedContent parameters)
		{
			try
			{
				var client = new HttpClient();
				
				var request = new HttpRequestMessage()
				{
					RequestUri = new Uri(API.base_url + "user/password"),
					Method = HttpMethod.Post,
					Content = parameters
				};
				
				// Sends no stored session key. The returned SessionKey is handed back to the
				// caller and not saved in AppModel.
				logRequest(request, "user/password");
				
				
				HttpResponseMessage response = await client.SendAsync(request);
				
				logResponse(response, "user/password");
				
				if (response.StatusCode == HttpStatusCode.OK)
				{
					String result = response.Content.ReadAsStringAsync().Result;
					
					var content = JsonConvert.DeserializeObject<SessionKey>(result);
					
					return content;
				}
				else
				{
					String result = response.Content.ReadAsStringAsync().Result;
					
					var content = JsonConvert.DeserializeObject<IDictionary<string, object>>(result);
					
					handleStatusCode(response.StatusCode, content, "user/password");
					
					return null;
				}
			}
			catch (Exception error)
			{
				MessagingCenter.Send(this, "GENERIC_ERROR", error.Message);
				return null;
			}
		}


		public async Task<Boolean> PasswordActivation(FormUrlEncodedContent parameters, string temporarySessionKey)
		{
			try
			{
				var client = new HttpClient();
				
				var request = new HttpRequestMessage()
				{
					RequestUri = new Uri(API.base_url + "user/password/confirm"),
					Method = HttpMethod.Post,
					Content = parameters
				};

				// Always sends the passed key and never AppModel's stored one, so this call can be
				// made while no session key is stored.
				request.Headers.Add("session-key", temporarySessionKey);
				
				logRequest(request, "user/password/confirm");
				
				
				HttpResponseMessage response = await client.SendAsync(request);
				
				logResponse(response, "user/password/confirm");
				
				if (response.StatusCode == HttpStatusCode.OK)
				{
					return true;
				}
				else
				{
					
					String result = response.Content.ReadAsStringAsync().Result;
					
					var content = JsonConvert.DeserializeObject<IDictionary<string, object>>(result);
					
					handleStatusCode(response.StatusCode, content, "user/password/confirm");
					
					return false;
				}
			}
			catch (Exception error)
			{
				MessagingCenter.Send(this, "GENERIC_ERROR", error.Message);
				return false;
			}
		}
		#endregion
		
///////////// INTERNAL FUNCTIONS ////////////////
		#region internal functions
		private String parseErrorMessage(string endpoint, string key)
		{
			// Looks up the text by endpoint, then by key. Any exception in that lookup, such as a
			// missing entry, yields the fixed fallback text, so callers always receive a string.
			try{
				return Error.s[endpoint][key];
			}
			catch(Exception)
			{
				return "Wystąpił nieznany błąd.";
			}
		}
		private async void logRequest(HttpRequestMessage request, String name = "")
		{
			if (request.Content != null)
			{
			}
		}
		
		/// <summary>
		/// Maps a non-200 status and its parsed body to UI effects. It is called only from the
		/// error branches above, so any exception thrown here is caught by the calling method and
		/// published as GENERIC_ERROR.
		/// </summary>
		private void handleStatusCode(HttpStatusCode status, IDictionary<string, object> result, String endpoint)
		{
			
			switch(status)
			{
			case HttpStatusCode.Forbidden: // FORBIDDEN - PRZEKIEROWANIE NA START W WYPADKU 403 (sprawdzenie sessionKey)
				AppModel.Instance.isLogged = false;
				// With the key cleared, later requests in this class go without the session-key
				// header until a new key is stored, for example by Activation.
				AppModel.Instance.sessionKey = null;
				
				// Replacing MainPage discards the whole current navigation stack, so the user
				// cannot go back to the page that failed.
				Application.Current.MainPage = new NavigationPage(new StartPage("Start"));
				break;
			case HttpStatusCode.BadRequest: //BAD_REQUEST - WYŚWIETLENIE ALERTU Z TREŚCIĄ BŁĘDU!
				String message = String.Empty;

				// The two arrays are parallel: the field name at index i is shown under the label
				// at the same index. For example, a body of {"password": ["too short"]} yields
				// "hasło: too short\n".
				String[] keysToCheck = {"phone", "first_name", "last_name", "email", "password", "birth_date"};
				String[] keysToView = {"telefon", "imię", "nazwisko", "email", "hasło", "data urodzenia"};

				// A detail entry takes precedence. Its value is used as the key into this
				// endpoint's error texts, and any field errors in the same body are ignored.
				if(result.ContainsKey("detail"))
				{
					message += parseErrorMessage(endpoint, result["detail"].ToString());
				}
				else
				{

					foreach(string s in keysToCheck)
					{
						if(result.ContainsKey(s))
						{
							// Each field value must be a JSON array, which Json.NET yields as
							// JArray. Any other shape makes the cast throw, and an empty array
							// makes errors[0] throw. Only the first message is shown, so ["a","b"]
							// displays just a.
							JArray errors = (JArray)result[s];
							message += keysToView[Array.IndexOf(keysToCheck, s)] + ": " + errors[0] + "\n";
						}
					}
				}
				
				// Fields appear in keysToCheck order, whatever their order in the body. If the
				// body has neither detail nor any listed field, an empty message is still sent.
				MessagingCenter.Send(this, endpoint == "code" ? "SCAN_ERROR" : "INPUT_ERROR", message);
				break;
			// Handles every other status, such as 401, 404 or 500. For example, a 500 with
			// {"detail": "x"} publishes the text stored for this endpoint under x.
			default:
				// A body without a "detail" key, or a null body, gives the generic "unknown error"
				// text.
				MessagingCenter.Send(this, "GENERIC_ERROR", this.parseErrorMessage(endpoint, result != null && result.ContainsKey("detail") ? result["detail"].ToString() : string.Empty));
				break;
			}
			
			
			
		}
		
		private async void logResponse(HttpResponseMessage response, String name = "")
		{
			if (response.Content != null)
			{
			}
		}
		
		#endregion
	}
}
