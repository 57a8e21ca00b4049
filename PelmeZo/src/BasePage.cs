/*
 * Supplies the shared layout and session handling for app pages: a scrolling column of content
 * with a loading spinner centred over it inside an absolute layout. Subclasses add their controls
 * to columnStackLayout and set isLoading around network calls, which also makes repeated requests
 * return early. While a page is on screen it listens for API error messages, showing alerts, or
 * clearing the session and returning to the start page when the token is rejected. On iOS a back
 * arrow is added whenever the navigation stack holds more than one page, both at construction and
 * on each appearance.
 */
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using Xamarin.Forms;
using System.Threading.Tasks;
using System.Collections.Generic;
using Acr.UserDialogs;

namespace PelmeZo
{
	public class BasePage : ContentPage
    {
        public Label title;

        /// <summary>
        /// Outer content of the scroll view; showTitleBar raises its top padding to 64 so content
        /// starts below the title bar.
        /// </summary>
        public StackLayout mainStackLayout;
		/// <summary>
		/// Column that subclasses fill; the 53-unit side padding keeps their controls away from the
		/// screen edges.
		/// </summary>
		public StackLayout columnStackLayout;

        public ScrollView scroll;
		
		private ActivityIndicator activity;

		/// <summary>
		/// Current back arrow, kept so a later showBackButtonIfNeeded call can remove it together
		/// with its wrapper before adding a new one.
		/// </summary>
		private Image arrow;

		/// <summary>
		/// Reads the indicator's visibility, so the spinner doubles as a busy flag; the setter
		/// switches enabled, running and visible together.
		/// </summary>
		public bool isLoading
		{
			get
			{
                return activity.IsVisible;
			}
			set
			{
                activity.IsEnabled = value;
                activity.IsRunning = value;
                activity.IsVisible = value;
			}
		}

		/// <summary>
		/// Builds the view tree: mainStackLayout holds columnStackLayout, the scroll view fills the
		/// absolute layout, and the 30-by-30 indicator sits on top of it. The native navigation bar
		/// is hidden for this page.
		/// </summary>
		public BasePage(string t = null)
		{
            BackgroundColor = ColorAlrabex.backgroundColor;

            NavigationPage.SetHasNavigationBar(this, false);
            
			mainStackLayout = new StackLayout();
			mainStackLayout.Padding = new Thickness(0, 0, 0, 0);

			columnStackLayout = new StackLayout();
			columnStackLayout.Padding = new Thickness(53, 0, 53, 0);

			mainStackLayout.Children.Add(columnStackLayout);

            Title = t;

            scroll = new ScrollView
            {
                Content = mainStackLayout,
            };

			activity = new ActivityIndicator
			{
                IsRunning = true, 
                Color = Color.Red,
                WidthRequest = 30,
                HeightRequest = 30,
			};

            // The indicator is created running but starts hidden; this setter turns off all three
            // properties at once.
            isLoading = false;

			AbsoluteLayout.SetLayoutFlags(scroll, AbsoluteLayoutFlags.All);
            // With all-proportional flags, the bounds 0,0,1,1 stretch the scroll view over the
            // whole layout.
            AbsoluteLayout.SetLayoutBounds(scroll, new Rectangle(0f, 0f, 1f, 1f));

            AbsoluteLayout.SetLayoutFlags(activity, AbsoluteLayoutFlags.PositionProportional);
            // Only the position is proportional, so 0.5,0.5 centres the indicator while its size
            // stays at an absolute 30 by 30.
            AbsoluteLayout.SetLayoutBounds(activity, new Rectangle(0.5, 0.5, 30, 30));

            var layout = new AbsoluteLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children = {
                    scroll,
                    activity,
                },
            };

            Content = layout;

            // The logout item asks for confirmation and calls sendRequest only when the user picks
            // the accept button.
            this.ToolbarItems.Add(new ToolbarItem("Logout", "Enter-100.png", async () =>
            {
                var result = await DisplayAlert("Wyloguj się", "Czy chesz się wylogować?", "Tak", "Nie");
                if (result)
                {
                    sendRequest();
                }
            }));

            if (Device.OS == TargetPlatform.iOS)
            {
                showBackButtonIfNeeded();
            }
        }

        /// <summary>
        /// Logs out through the API, returning at once if a request is already pending. On success
        /// it clears the model's login flag and session key and replaces the whole navigation stack
        /// with a new start page. On failure the page stays and only the spinner stops.
        /// </summary>
        private async void sendRequest()
		{
			if (isLoading)
			{
				return;
			}

			isLoading = true;

			var result = await API.Instance.Logout();

			if (result)
			{
				AppModel.Instance.isLogged = false;
                AppModel.Instance.sessionKey = null;
				Application.Current.MainPage = new NavigationPage(new StartPage("Start"));
			}

			isLoading = false;
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

            if (Device.OS == TargetPlatform.iOS)
            {
                showBackButtonIfNeeded();
            }

			// Subscriptions are made on every appearance and removed in OnDisappearing, so only a
			// page currently on screen reacts to API messages.
			MessagingCenter.Subscribe<API, string>(this, "INPUT_ERROR", (sender, arg) =>
			{
                showAlert(arg);
			});

			// A token error is treated like a logout without contacting the server: the session
			// state is cleared and the start page replaces the stack.
			MessagingCenter.Subscribe<API, string>(this, "TOKEN_ERROR", (sender, arg) =>
			{
				AppModel.Instance.isLogged = false;
                AppModel.Instance.sessionKey = null;
				Application.Current.MainPage = new NavigationPage(new StartPage("Start"));
			});

            MessagingCenter.Subscribe<API, string>(this, "GENERIC_ERROR", (sender, arg) =>
            {
                DisplayAlert("Error", "Check your internet connection.", "ok");
            });
		}
		protected override void OnDisappearing()
		{
			base.OnDisappearing();

			MessagingCenter.Unsubscribe<API, string>(this, "INPUT_ERROR");
			MessagingCenter.Unsubscribe<API, string>(this, "TOKEN_ERROR");
            MessagingCenter.Unsubscribe<API, string>(this, "GENERIC_ERROR");
		}

		/// <summary>
		/// Fades in a full-width bar 70 units high with an upper-cased, centred title over the
		/// content. It then raises mainStackLayout's top padding to 64 so the scrolled content
		/// begins beneath them.
		/// </summary>
		protected void showTitleBar(string title)
        {
            BoxView titleBar = new BoxView
            {
                BackgroundColor = ColorAlrabex.navigationBarColor,
                Opacity = 0,
            };

			AbsoluteLayout.SetLayoutFlags(titleBar, AbsoluteLayoutFlags.WidthProportional);
            AbsoluteLayout.SetLayoutBounds(titleBar, new Rectangle(0f, 0f, 1, 70));

            AbsoluteLayout layout = Content as AbsoluteLayout;

            layout.Children.Insert(10, titleBar);

			var labelTitle = new CustomInfoLabel
			{
                TextColor = Color.White,
				LineBreakMode = LineBreakMode.WordWrap,
                HorizontalTextAlignment = TextAlignment.Center,
                Font = Font.OfSize("DINOT-CondMedium", 25),
                Text = title.ToUpper(),
                Opacity = 0
			};

            AbsoluteLayout.SetLayoutFlags(labelTitle, AbsoluteLayoutFlags.XProportional);
			// X is proportional, so 0.5 centres the label, while Y stays at an absolute 30.
			AbsoluteLayout.SetLayoutBounds(labelTitle, new Rectangle(0.5, 30, labelTitle.Width, labelTitle.Height));

            layout.Children.Insert(11, labelTitle);

			labelTitle.FadeTo(1, 250);
            titleBar.FadeTo(1, 250);

            mainStackLayout.Padding = new Thickness(mainStackLayout.Padding.Left, 64, mainStackLayout.Padding.Right, mainStackLayout.Padding.Bottom);
        }

        /// <summary>
        /// Only when the model reports a logged-in user, adds a tappable image at the layout's
        /// top-right corner (proportional position 1,0). Tapping it goes through the same
        /// confirmation as onLogoutTap.
        /// </summary>
        protected void showLogoutButtonIfNeeded()
        {
            if (AppModel.Instance.isLogged)
            {
                Image logout = new Image
                {
                    Aspect = Aspect.AspectFit,
                };

                logout.Source = ImageSource.FromFile("arrow_button.png");

                var singleTap = new TapGestureRecognizer();
				singleTap.Tapped += onLogoutTap;
				logout.GestureRecognizers.Add(singleTap);

                AbsoluteLayout.SetLayoutFlags(logout, AbsoluteLayoutFlags.PositionProportional);
                AbsoluteLayout.SetLayoutBounds(logout, new Rectangle(1, 0, logout.Width, logout.Height));

                AbsoluteLayout layout = Content as AbsoluteLayout;

                layout.Children.Add(logout);
            }
        }

		/// <summary>
		/// Adds a back arrow only on pages that have another page below them. The arrow fades in
		/// inside a StackLayout with zero padding, which is then appended to the absolute layout.
		/// </summary>
		protected async void showBackButtonIfNeeded()
		{
            //iOS fix
            await Task.WhenAll(Task.Delay(50));

			// A count above 1 means there is a page below this one for the pop to return to.
			if (Navigation.NavigationStack.Count > 1)
			{
				if (arrow != null)
                {
                    AbsoluteLayout layout = Content as AbsoluteLayout;

                    layout.Children.Remove(arrow.Parent as View);
                    arrow = null;
                }
                arrow = new Image
				{
					Aspect = Aspect.AspectFit,
                    Opacity = 0,
                };

                arrow.Source = ImageSource.FromFile("arrow_button.png");

				var singleTap = new TapGestureRecognizer();
				singleTap.Tapped += onBackTap;
				arrow.GestureRecognizers.Add(singleTap);

				StackLayout view = new StackLayout
				{
					Padding = new Thickness(0, 0, 0, 0),
				};

				view.Children.Add(arrow);

                await arrow.FadeTo(1, 250);

				AbsoluteLayout layout2 = Content as AbsoluteLayout;

				// The arrow's wrapper is added on every call, and removed with the arrow on the
				// next one.
				layout2.Children.Add(view);
			}
		}

		private void onBackTap(object sender, System.EventArgs e)
		{
			// The animated pop is dispatched to the main thread, and its task is not awaited.
			Device.BeginInvokeOnMainThread(
			() => Navigation.PopAsync(true)
			);
		}

		private async void onLogoutTap(object sender, System.EventArgs e)
		{
            var result = await DisplayAlert("Wyloguj się", "Czy chesz się wylogować?", "Tak", "Nie");
			if (result)
			{
				sendRequest();
			}
		}

        /// <summary>
        /// Shows the text carried by an INPUT_ERROR message unchanged.
        /// </summary>
        private async void showAlert(string arg)
		{
			await DisplayAlert("Błąd", arg, "ok");
		}
	}
}
