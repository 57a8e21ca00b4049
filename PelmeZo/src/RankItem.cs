/*
 * Data classes for the ranking reply. Their lower-case, underscored property names match the JSON
 * keys exactly, so Newtonsoft.Json can fill them through the public setters without attributes.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace PelmeZo
{
	public class RankItem
	{
		public RankItem ()
		{
		}
	
	public List<Edition> editions { get; set; }

	public List<Ranking> ranking { get; set; }
	public RankUser user { get; set; }
	public Discount discount { get; set; }

	}

	public class Edition{
		public Edition(){}
		public bool is_active { get; set; }
		public string start { get; set; }
		public string end { get; set; }
	}

	public class Ranking{
		public Ranking(){}
		public string name { get; set; }
		public int points { get; set; }
		public int position { get; set; }
		public bool is_winner { get; set; }
	}

	public class RankUser{
		public RankUser(){}
		public string name { get; set; }
		public int points { get; set; }
		public int position { get; set; }
		public bool is_winner { get; set; }
	}

	/// <summary>
	/// A non-null discount makes RankingPage show its prize button; image is passed on to
	/// PrizeDetailPage as a URL.
	/// </summary>
	public class Discount{
		public Discount(){}
		public string name { get; set; }
		public string description { get; set; }
		public string image { get; set; }
		public string code { get; set; }

	}
}
