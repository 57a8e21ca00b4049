/*
 * Shows rewards grouped by month: a four-label carousel sits above a list, and choosing a carousel
 * entry fills the list with that group's discounts. The constructor starts one fetch of all
 * groups; when it finishes the carousel is shown and the remembered index is selected so the view
 * reopens on the last chosen group. Tapping a row marks its model as selected through SetColors
 * and pushes a description page with its name, text and image. On Android the constructor also
 * swaps the base page's scroll view for mainStackLayout inside the absolute layout.
 */
using Xamarin.Forms;
using System;
using System.Collections.Generic;
using System.Net.Http;
using Newtonsoft.Json;
using System.ComponentModel;
using XLabs;

namespace PelmeZo
{
	public class DiscountsPage : BasePage
	{
		ListView listView;
		CaruselMenuView carusel;
		List<DiscountItem> discountItems;
		DiscountItem current;
		DiscountItemModel selectedModel = null;
		/// <summary>
		/// Index of the last chosen carousel page, starting at the first group; sendRequest
		/// reselects it after loading.
		/// </summary>
		int currentPageIndex = 0;

		public DiscountsPage (string title) : base(title)
		{
			showTitleBar("Nagrody");

			carusel = new CaruselMenuView(new string[]{"1 miesiąc","2 miesiąc","3 miesiąc","zbiorczy"});
			carusel.IsVisible = false;
			carusel.ValueChanged += (sender, e) => {
				// Index e comes from the carousel; discountItems must hold at least as many entries
				// as carousel labels, or this indexing throws. Before the rewards have loaded
				// there is nothing to show.
				if(discountItems == null)
					return;
				current = discountItems[e];
				currentPageIndex = e;
				List<DiscountItemModel> list = new List<DiscountItemModel>();
				int id = 0;
				foreach(DiscountListContent o in current.discounts)
				{
					// Numbering follows position in the group, not any value from the server: the
					// first discount gets "1 msc", the third "3 msc".
					list.Add(new DiscountItemModel{ name = o.name, no = (id+1)+" msc", description = o.description, imageURL = o.image});
					id++;
				}
				listView.ItemsSource = list;
			};

			// Index 1 places the carousel right after the first child already in mainStackLayout.
			mainStackLayout.Children.Insert(1, carusel);

			listView = new ListView();
			listView.BackgroundColor = Color.Black;

			listView.SeparatorVisibility = SeparatorVisibility.None;

			listView.RowHeight = 55;

			if(Device.OS == TargetPlatform.Android)
			{
				listView.Footer = new StackLayout{HeightRequest = 200,BackgroundColor = Color.Black};
			}

			listView.ItemSelected += (sender, e) =>
			{
				// The previous model is reset before the new one is taken, so only one row is
				// marked as selected at a time.
				if(selectedModel != null)
				{
					selectedModel.SetColors(false);
				}

				selectedModel = listView.SelectedItem as DiscountItemModel;
				selectedModel.SetColors(true);

				Navigation.PushAsync(new DiscountDescriptionPage(selectedModel.name,selectedModel.description,selectedModel.imageURL));
			};

			// Each row is built by DiscountCell from a DiscountItemModel, the type the
			// ItemSelected handler casts SelectedItem to.
			listView.ItemTemplate  = new DataTemplate(typeof(DiscountCell));

			mainStackLayout.Children.Add(listView);

			sendRequest();

			if (Device.OS == TargetPlatform.Android)
			{
				AbsoluteLayout layout;
				layout = (AbsoluteLayout)this.Content;
				// Walks the absolute layout's children for the base page's scroll view, removes
				// it, appends mainStackLayout at the end and stops at the first match; if scroll
				// is not a direct child nothing changes.
				for (int i = 0; i < layout.Children.Count; i++)
				{
					var child = layout.Children[i];

					if(child == scroll)
					{
						layout.Children.RemoveAt(i);
						layout.Children.Add (mainStackLayout);
						break;
					}
				}
			}
		}

		async void sendRequest()
		{
			// The list stays hidden during the fetch and is shown again only when the fetch
			// returns a non-empty list.
			isLoading = true;
			listView.IsVisible = false;

			// A null result leaves discountItems unchanged, yet the carousel is still shown and a
			// month selected below; with no rewards loaded yet the list then stays empty.
			List<DiscountItem> list = await API.Instance.Discounts();

			if(list != null)
			{
				discountItems = list;

				if(list.Count == 0)
				{
					listView.IsVisible = false;
				}
				else
				{
					listView.IsVisible = true;
				}
			}

			carusel.IsVisible = true;

			isLoading = false;

			carusel.select(currentPageIndex);
		}


		protected override void OnAppearing ()
		{
			base.OnAppearing ();
		}

		public class DiscountItemModel : INotifyPropertyChanged
		{
			Color _backgroundColor;

			public string name { get; set; }
			public string no { get; set; }
			public string imageURL { get; set; }
			public string description { get; set; }
			public event PropertyChangedEventHandler PropertyChanged;

			/// <summary>
			/// Raising PropertyChanged lets a bound cell pick up a new background when SetColors
			/// changes it on an item already shown.
			/// </summary>
			public Color BackgroundColor 
			{
				get { return _backgroundColor;  }
				set
				{ 
					_backgroundColor = value;

					if (PropertyChanged != null)
					{
						PropertyChanged(this, new PropertyChangedEventArgs("BackgroundColor"));
					}
				}
			}

			public void SetColors(bool isSelected)
			{
				if (isSelected)
				{
					BackgroundColor = Color.Black;
				}
				else
				{
					BackgroundColor = Color.Black;
				}
			}
		}
	}

}
