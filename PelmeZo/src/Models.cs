/*
 * Holds the data shapes for the user, points, session key and discount lists, plus AppModel, a
 * single shared instance for app state. AppModel keeps the user and legal objects in memory, but
 * its session key and login flag live in the platform IDataSave service and are read or written
 * there on every access.
 */
using System;
using System.Collections.Generic;

namespace PelmeZo
{
	public class User{

	public User () {}

	    /// <summary>
	    /// Property names are snake_case and match the casing used by the other data classes here.
	    /// </summary>
	    public int id { get; set; }
	    public string first_name { get; set; }
		public string last_name { get; set; }
		public string email { get; set; }
		public string birth_date { get; set; }
		public string phone { get; set; }
	    public string session_key { get; set; }
		public int points { get; set; }
	}

	public class AppModel {

		public User user;

		public Legal legal;

		/// <summary>
		/// Nothing is cached: each get and set resolves IDataSave through DependencyService.
		/// </summary>
		public string sessionKey {
			get {
				return Xamarin.Forms.DependencyService.Get<IDataSave> ().GetSessionKey();
			}
			set {
				Xamarin.Forms.DependencyService.Get<IDataSave> ().SetSessionKey(value);
			}
		}

		public bool isLogged {
			get {
				return Convert.ToBoolean(Xamarin.Forms.DependencyService.Get<IDataSave> ().GetLoginStatus());
			}
			set {
				// The flag is stored as 1 for true and 0 for false; the getter converts the stored
				// value back to bool.
				Xamarin.Forms.DependencyService.Get<IDataSave> ().SetLoginStatus(Convert.ToInt16(value));
			}
		}

		/// <summary>
		/// Created once when the type is initialised, so every caller of Instance shares the same
		/// user, legal and settings accessors.
		/// </summary>
		static readonly AppModel instance = new AppModel();

		public static AppModel Instance
		{
			get
			{
				return instance;
			}
		}

	}

	public class Points{

	public Points () {}
			public int points { get; set; }
		}

	public class SessionKey{

	public SessionKey () {}
	    public string session_key { get; set; }
	}
	public class DiscountItem{

	public DiscountItem () {}
	    public string start { get; set; }
	    public string end { get; set; }
		public List<DiscountListContent> discounts {get;set;}
	}
	public class DiscountListContent{

	public DiscountListContent () {}
			public int min_rank {get;set;}
			public string  image {get;set;}
			public int max_rank {get;set;}
			public string  name{get;set;}
			public string  description{get;set;}
	}
	public class DiscountContent{

	public DiscountContent () {}
			public string title { get; set; }
			public int id{get;set;}
			public string  detail_info  {get;set;}
		public string discount_code {get;set;}
	}
}
