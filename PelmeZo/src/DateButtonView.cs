/*
 * Turns the inherited button into a birth-date field. A click focuses a hidden DatePicker, and
 * when the picker loses focus the chosen date is written into the button as dd.MM.yyyy. The
 * constructor also layers a white strip and a black box by rearranging the inherited Children.
 * value returns null until a date has been written.
 */
using System;
using Xamarin.Forms;

namespace PelmeZo
{
	public class DateButtonView : ButtonView
	{
		public DatePicker datePicker;

		string initValue = "Data urodzenia".ToUpper ();

		public DateButtonView (string text): base(text)
		{
			datePicker = new DatePicker { Date = DateTime.Now, HeightRequest = 50 };
			// The text passed to the base is replaced by the uppercased placeholder, which value
			// compares against to tell that no date was chosen yet.
			button.Text = initValue;


			datePicker.Unfocused += (object sender, FocusEventArgs e) => {
				// For 5 March 2001 this gives "05.03.2001".
				button.Text = string.Format("{0:00}.{1:00}.{2:0000}", datePicker.Date.Day, datePicker.Date.Month, datePicker.Date.Year);
			};

			button.Clicked += (object sender, EventArgs e) => {
				// If the picker still reports focus, Unfocus fires the handler above, writing the
				// current date into the button before Focus is requested again.
				if(datePicker.IsFocused) datePicker.Unfocus();
				datePicker.Focus();
			};

			datePicker.IsVisible = false;


			var overlayShadowView = new BoxView { 
				BackgroundColor = Color.White,
				HeightRequest = ConfigAlrabex.ItemHeight
			};
			AbsoluteLayout.SetLayoutFlags(overlayShadowView, AbsoluteLayoutFlags.WidthProportional);
			AbsoluteLayout.SetLayoutBounds(overlayShadowView, new Rectangle(0,0, 1, overlayShadowView.Height));

			var overlayBorderView = new BoxView { 
				BackgroundColor = Color.Black
			};
			AbsoluteLayout.SetLayoutFlags(overlayBorderView, AbsoluteLayoutFlags.All);
			AbsoluteLayout.SetLayoutBounds(overlayBorderView, new Rectangle(0,0, 1, 1));

			var paddingLayout = new AbsoluteLayout {Padding = new Thickness(1, 1, 1, 1)};
			paddingLayout.Children.Add (overlayBorderView);

			AbsoluteLayout.SetLayoutFlags(paddingLayout, AbsoluteLayoutFlags.All);
			AbsoluteLayout.SetLayoutBounds(paddingLayout, new Rectangle(0,0, 1, 1));

			AbsoluteLayout.SetLayoutFlags(datePicker, AbsoluteLayoutFlags.All);
			AbsoluteLayout.SetLayoutBounds(datePicker, new Rectangle(0,0, 1, 1));



			Children.Insert (1, overlayShadowView);
			Children.Insert (2, paddingLayout);

			// Inserting at 1 and 2 needs the base to hold at least one child; removing index 0
			// then drops that child, and button and picker are appended last.
			Children.RemoveAt (0);
			Children.Add (button);
			Children.Add (datePicker);
		}

		public string value
		{
			get{
				if (button.Text.CompareTo(initValue) == 0) {
					return null;
				} else {
					return String.Format ("{0:00}.{1:00}.{2:0000}", datePicker.Date.Day, datePicker.Date.Month, datePicker.Date.Year);
				}
			}
		}
	}
}
