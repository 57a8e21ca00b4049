/*
 * Shows the ranking for one of four editions chosen in a carousel. Each selection calls
 * sendRequest, which fetches a RankItem and drops replies that are no longer the latest. It turns
 * the ranking into display strings and toggles the notice and prize button. RankCell draws each
 * row.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using XLabs.Forms.Controls;
using Newtonsoft.Json;

namespace PelmeZo
{

	public class RankItemModel{
		public RankItemModel(){}
		public string user { get; set; }
		public string points { get; set; }
		public string no { get; set; }
		public bool is_winner { get; set; }
	}

	public class RankingPage : BasePage
	{
		/// <summary>
		/// Edition of the last accepted reply, starting at 0; only sendRequest changes it, and only
		/// after a non-null reply.
		/// </summary>
		int currentRankIndex;
		/// <summary>
		/// The edition asked for last; a reply for another edition arriving after it is dropped.
		/// </summary>
		int requestedRankIndex;
		ListView listView;
		CaruselMenuView carusel;
		InfoLabelMedium info;
		ButtonView prizeButton;
		/// <summary>
		/// Latest accepted reply, read when the prize button is clicked, so the prize opened
		/// belongs to the edition last loaded.
		/// </summary>
		RankItem rankItem;

		public RankingPage (string title): base(title)
		{
			prizeButton = new ButtonView ("WYGRAŁEŚ NAGRODĘ! KLIKNIJ I DOWIEDZ SIĘ WIĘCEJ...".ToUpper ());
			prizeButton.IsVisible = false;
			prizeButton.button.Clicked += (object sender, EventArgs e) => {
				Navigation.PushAsync (new PrizeDetailPage ("PrizeDetailPage", rankItem.discount.code, rankItem.discount.description, rankItem.discount.image, rankItem.discount.name));
			};
			info = new InfoLabelMedium ("Ta edycja jeszcze nie jest aktywna");

			showTitleBar ("ranking");
			carusel = new CaruselMenuView (new string[]	{"1 miesiąc", "2 miesiąc",  "3 miesiąc", "zbiorczy" });
			carusel.ValueChanged += (object sender, int e) => {
				sendRequest(e);
			};
			mainStackLayout.Children.Insert (1, carusel);

			listView = new ListView () {
				BackgroundColor = Color.Black,
				SeparatorVisibility = SeparatorVisibility.None,
				RowHeight = 55,
				HasUnevenRows = true,
				ItemTemplate = new DataTemplate (typeof(RankCell))
			};
			if (Device.OS == TargetPlatform.iOS) {
				listView.Footer = new StackLayout () {
					HeightRequest = 200,
					BackgroundColor = Color.Black
				};
			}

			mainStackLayout.Children.Add (info);
			mainStackLayout.Children.Add (listView); 
			info.IsVisible = false;
			mainStackLayout.Children.Insert (2, new StackLayout () { Children= {
					prizeButton
				}, Padding = new Thickness(17,5,17,5)
			});

			if (Device.OS == TargetPlatform.iOS) {
				// On iOS Content must be an AbsoluteLayout; the first child that is scroll is
				// removed and mainStackLayout appended last, and the loop breaks because the
				// collection changed.
				var container = (AbsoluteLayout)Content;
				for (int i = 0; i < container.Children.Count; i++) {
					var x = container.Children[i];
					if (x == scroll) {
						container.Children.RemoveAt (i);
						container.Children.Add (mainStackLayout);
						break;
					}
				}
			}
		}

		/// <summary>
		/// A newer call can start while this one awaits. A null reply leaves the list, labels,
		/// button and currentRankIndex as they were.
		/// </summary>
		async void sendRequest(int edition) {
			isLoading = true;		
			requestedRankIndex = edition;
			var rankItem = await API.Instance.Rank (edition);
			// A later selection has overwritten requestedRankIndex, so this reply is stale;
			// returning here leaves clearing isLoading to that later call.
			if (edition != requestedRankIndex)
				return;
			if (rankItem != null) {
				currentRankIndex = edition;
				this.rankItem = rankItem;
				List<RankItemModel> rankList = new List<RankItemModel> ();
				if (rankItem.ranking.Count == 0) {
					// An empty ranking shows the notice and binds an empty list below.
					info.IsVisible = true;
				} else {						
					listView.IsVisible = true;
					info.IsVisible = false;
					foreach (var rank in rankItem.ranking) {
						// Numbers become text, e.g. points 120 and position 3 give "120 pkt." and
						// "3."; RankCell later shows position 0 as "-".
						rankList.Add (new RankItemModel () {
							user = rank.name.ToUpper (),
							points = rank.points + " pkt.",
							no = rank.position + ".",
							is_winner = rank.is_winner
						});
					}

					// The user is matched by position, not name. With positions 1 to 10 listed and
					// the user at 37, an eleventh row "37." is appended.
					bool jestNaLiscie = false;
					foreach (var rank in rankItem.ranking) {
						if (rank.position == rankItem.user.position) {
							jestNaLiscie = true;
						}
					}
					if (jestNaLiscie == false) {
						rankList.Add (new RankItemModel () {
							user = rankItem.user.name.ToUpper (),
							points = rankItem.user.points + " pkt.",
							no = rankItem.user.position + ".",
							is_winner = rankItem.user.is_winner
						});
					}
				} 

				listView.ItemsSource = rankList;
				if (rankList.Count > 0) {				
					listView.ScrollTo (rankList [0], ScrollToPosition.Start, true);
				}

				if (rankItem.discount != null) {
					prizeButton.IsVisible = true;
				} else {					
					prizeButton.IsVisible = false;
				}
			}
			isLoading = false;
		}

		protected override void OnAppearing (){
			base.OnAppearing ();
			// Re-selects the last loaded edition, 0 before any load, whenever the page appears.
			carusel.select (currentRankIndex);
		}
	}

	/// <summary>
	/// A ranking row. Cells can be reused, and each binding change replaces the child it inserted
	/// at index 0.
	/// </summary>
	public class RankCell : ViewCell
	{
		TitleExtendedLabel pktLabel;
		TitleExtendedLabel placeNoLabel;
		XLabs.Forms.Controls.ExtendedLabel winnerLabel;
		StackLayout horizontalLayout;
		View mark;

		public RankCell() {
			var v = new StackLayout() { 
				Padding = new Thickness(17, 0, 17, 0),
			};

			horizontalLayout = new StackLayout() { 
				Spacing = 10,
				Padding = new Thickness(10, 0, 10, 0),
				VerticalOptions = LayoutOptions.Center,
				HeightRequest = 55
			};
			placeNoLabel = new TitleExtendedLabel() { 
				VerticalOptions = LayoutOptions.Center,
				Font = Font.OfSize("Q Stencil",23),
    		};


			// Hidden; it only carries the bound is_winner value as text for
			// OnBindingContextChanged, and its placeholder is replaced by the binding.
			winnerLabel = new CustomInfoLabel {
				TextColor = Color.White,
				Text = "xxxx"
			};

			var userLabel = new CustomInfoLabel() { 
				VerticalOptions = LayoutOptions.CenterAndExpand,
				XAlign = TextAlignment.Center,
				Font = Font.OfSize("DINOT-Cond",18),
			};
			pktLabel = new TitleExtendedLabel() { 
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.EndAndExpand,
				XAlign = TextAlignment.Center,
				Font = Font.OfSize("Q Stencil",23),
			};

			userLabel.SetBinding(Label.TextProperty, "user");
			pktLabel.SetBinding(Label.TextProperty, "points");
			placeNoLabel.SetBinding(Label.TextProperty, "no");
			winnerLabel.SetBinding(Label.TextProperty, "is_winner");

			v.BackgroundColor = Color.FromHex("#000000");
			horizontalLayout.Orientation = StackOrientation.Horizontal;
			placeNoLabel.TextColor = Color.FromHex("#ffffff");
			userLabel.TextColor = Color.FromHex("#ffffff");
			pktLabel.TextColor = Color.FromHex("#ffffff");
			horizontalLayout.Children.Add (new StackLayout{ WidthRequest = 1 });
			horizontalLayout.Children.Add (placeNoLabel);
			horizontalLayout.Children.Add (new StackLayout { WidthRequest = 5 });
			horizontalLayout.Children.Add (userLabel);
			horizontalLayout.Children.Add (pktLabel);
			horizontalLayout.Children.Add (winnerLabel);
			winnerLabel.IsVisible = false;
			v.Children.Add (horizontalLayout);

			v.Children.Add (new BoxView () { HeightRequest = 1, Color = Color.FromHex("#a7a7a7")});

			View = v;
			View.GestureRecognizers.Clear();
			View.GestureRecognizers.Add(new TapGestureRecognizer());
			
		}

		protected override void OnBindingContextChanged ()
		{
			// The base call pushes the new context into the bindings first, so the texts read
			// below belong to the new row.
			base.OnBindingContextChanged ();
			// Position 0 arrives as "0." and is shown as "-".
			if (placeNoLabel.Text != null && placeNoLabel.Text.CompareTo ("0.") == 0) {				
				placeNoLabel.Text = "-";
			}

			// A reused cell still holds the mark inserted for its previous row; removing it first
			// stops marks from piling up.
			if (mark != null)
				horizontalLayout.Children.Remove (mark);
			if (winnerLabel.Text == null) {
				return;
			}
			// The bound bool arrives as text, so a winner reads "True" and gets the 25-wide award
			// image. Any other text gets a 22-wide empty spacer, keeping a similar indent.
			if (winnerLabel.Text.CompareTo ("True") == 0) {
				var winnerImage = new Image { 
					Source = ImageSource.FromFile("award_mark"),
					Aspect = Aspect.AspectFill,
					WidthRequest = 25,
					HorizontalOptions = LayoutOptions.Start,
					VerticalOptions = LayoutOptions.Center
				};
			 	
				horizontalLayout.Children.Insert (0, mark = winnerImage);
			} else {				
				horizontalLayout.Children.Insert (0, mark = new StackLayout{ WidthRequest = 22 });
			}
		}

	}
}
