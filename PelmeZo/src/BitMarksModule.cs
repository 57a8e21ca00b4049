/*
 * Builds the app's reusable Xamarin.Forms controls: a text field, three button styles, a four-box
 * code entry, a horizontal selectable menu and a title label, plus shared colour and size
 * constants. The layout-based controls each stack children in an AbsoluteLayout: a full-width
 * background strip first, sometimes a black box inset by one unit so the strip shows as a thin
 * frame, then the interactive child on top. ConfigAlrabex heights size the strips and ColorAlrabex
 * supplies their fills. Callers read typed text through the value properties, attach handlers to
 * the exposed button fields, and listen to the menu's ValueChanged event.
 */
using System;
using Xamarin.Forms;
using XLabs.Forms.Controls;

namespace PelmeZo
{
	public class ColorAlrabex
	{
		public static readonly Color backgroundColor = Color.FromHex("000000");
		/// <summary>
		/// Background of ButtonView; rankBarColor fills both the menu strip and its unselected
		/// cells.
		/// </summary>
		public static readonly Color navigationBarColor = Color.FromHex("ab2328");
		public static readonly Color rankBarColor = Color.FromHex("e9e9d9");
	}

	/// <summary>
	/// Single-line text field drawn as white-framed black box with centred white text; callers read
	/// the result through value and pick masking or keyboard type through the setters below.
	/// </summary>
	public class FieldView:AbsoluteLayout{

		ExtendedEntry entry;

		public FieldView(string placeholder){

			BoxView triangleView = new BoxView {
				BackgroundColor = Color.White,
				HeightRequest = ConfigAlrabex.ItemHeight
			};

			// Only width is proportional here, so width 1 means the full layout width while x, y
			// and height stay absolute units.
			SetLayoutFlags (triangleView, AbsoluteLayoutFlags.WidthProportional);
			SetLayoutBounds(triangleView, new Rectangle (0, 0, 1, triangleView.Height));

			BoxView blackView = new BoxView {
				BackgroundColor = Color.Black
			};

			SetLayoutFlags (blackView, AbsoluteLayoutFlags.All);
			SetLayoutBounds(blackView, new Rectangle (0, 0, 1, 1));

			// The one-unit padding keeps the black fill off the edges, so the white strip
			// underneath shows as a one-unit frame.
			AbsoluteLayout blackBox = new AbsoluteLayout {
				Padding = new Thickness(1.0, 1.0, 1.0, 1.0),
				Children = {blackView}
			};

			SetLayoutFlags (blackBox, AbsoluteLayoutFlags.All);
			SetLayoutBounds(blackBox, new Rectangle (0, 0, 1, 1));

			entry = new DINOT_CondExtendedEntry {
				HasBorder = false,
				BackgroundColor = Color.Transparent,
				XAlign = TextAlignment.Center,
				TextColor = Color.White,
				Font = Font.OfSize("DINOT-Cond",16),
				PlaceholderTextColor = Color.White,
				Placeholder = placeholder.ToUpper()
			};

			// Text is forced to upper case as it is typed, but password input is left as entered;
			// value later lower-cases non-password text, so the field shows upper case while
			// callers read lower case.
			entry.TextChanged += (object sender, TextChangedEventArgs e) => {
				if(!isPassword)
					entry.Text = entry.Text.ToUpper();
			};



			SetLayoutFlags (entry, AbsoluteLayoutFlags.All);
			SetLayoutBounds(entry, new Rectangle (0, 0, 1, 1));

			Children.Add(triangleView);
			Children.Add(blackBox);

			Children.Add(entry);
		}


		/// <summary>
		/// Empty or null text both give null; anything else is returned lower-cased, so "ABC" typed
		/// shows as "ABC" but reads as "abc". A password is returned as typed.
		/// </summary>
		public string value
		{
			get{
				if (entry.Text == null)
					return null;
				else if (entry.Text.Length == 0)
					return null;
				else
					return isPassword ? entry.Text : entry.Text.ToLower ();
			}
		}

		public bool isPassword{
			get{
				return entry.IsPassword;
			}
			set{
				entry.IsPassword = value;
			}
		}

		/// <summary>
		/// Only true changes the keyboard; setting false leaves whatever keyboard was already set.
		/// </summary>
		public bool isPhone{
			set{
				if(value)
					entry.Keyboard = Keyboard.Numeric;
			}
		}

		public bool isEmail{
			set{
				if(value)
					entry.Keyboard = Keyboard.Email;
			}
		}
	}

	/// <summary>
	/// Upper-cased button over a full-width strip in the navigation bar red, ItemHeight tall.
	/// </summary>
	public class ButtonView:AbsoluteLayout{

		/// <summary>
		/// Exposed so callers can attach Clicked handlers or change the text after construction.
		/// </summary>
		public Button button;

		public ButtonView(string text){

			BoxView triangleView = new BoxView {
				BackgroundColor = ColorAlrabex.navigationBarColor,
				HeightRequest = ConfigAlrabex.ItemHeight
			};

			SetLayoutFlags (triangleView, AbsoluteLayoutFlags.WidthProportional);
			SetLayoutBounds(triangleView, new Rectangle (0, 0, 1, triangleView.Height));

			button = new CustomButton {
				Text = text.ToUpper(),
				Font = Font.OfSize("DINOT-Cond",16),
				TextColor = Color.White,
				BackgroundColor = Color.Transparent
			};

			SetLayoutFlags (button, AbsoluteLayoutFlags.All);
			SetLayoutBounds(button, new Rectangle (0, 0, 1, 1));

			Children.Add(triangleView);
			Children.Add(button);

		}
    }

	/// <summary>
	/// Like PlainButtonView but with a one-unit white line drawn under the centred label.
	/// </summary>
	public class UnderlineButtonView:AbsoluteLayout{

		public Button button;

		public UnderlineButtonView(string text){

			BoxView triangleView = new BoxView {
				BackgroundColor = Color.Black,
				HeightRequest = ConfigAlrabex.ItemHeight
			};

			SetLayoutFlags (triangleView, AbsoluteLayoutFlags.WidthProportional);
			SetLayoutBounds(triangleView, new Rectangle (0, 0, 1, triangleView.Height));

			button = new CustomButton {
				Text = text.ToUpper(),
				Font = Font.OfSize("DINOT-Cond",16),
				TextColor = Color.White,
				BackgroundColor = Color.Transparent
			};

			SetLayoutFlags (button, AbsoluteLayoutFlags.All);
			SetLayoutBounds(button, new Rectangle (0, 0, 1, 1));

			var bv = new BoxView {
				BackgroundColor = Color.White,
				HeightRequest = 1.0
			};

			// Line width is estimated from character count, not measured: "LOGIN" gives 5 × 5.9 =
			// 29.5 units.
			var width = button.Text.Length * 5.9; 

			SetLayoutFlags (bv, AbsoluteLayoutFlags.PositionProportional);
			// Position is proportional but size is absolute: x 0.5 centres the line horizontally
			// and y 0.78 places it about three quarters of the way down, while width and height
			// remain units.
			SetLayoutBounds(bv, new Rectangle (0.5, 0.78, width, 1.0));

			Children.Add(triangleView);
			Children.Add(button);
			Children.Add(bv);

		}
	}

	/// <summary>
	/// Upper-cased transparent button over a black ItemHeight strip, with no frame or underline.
	/// </summary>
	public class PlainButtonView:AbsoluteLayout{

		public Button button;

		public PlainButtonView(string text){

			BoxView triangleView = new BoxView {
				BackgroundColor = Color.Black,
				HeightRequest = ConfigAlrabex.ItemHeight
			};

			SetLayoutFlags (triangleView, AbsoluteLayoutFlags.WidthProportional);
			SetLayoutBounds(triangleView, new Rectangle (0, 0, 1, triangleView.Height));

			button = new CustomButton {
				Text = text.ToUpper(),
				Font = Font.OfSize("DINOT-Cond",16),
				TextColor = Color.White,
				BackgroundColor = Color.Transparent
			};

			SetLayoutFlags (button, AbsoluteLayoutFlags.All);
			SetLayoutBounds(button, new Rectangle (0, 0, 1, 1));

			Children.Add(triangleView);
			Children.Add(button);
		}
	}



	/// <summary>
	/// Shared heights in layout units; the code entry strip is taller than the standard item strip.
	/// </summary>
	public class ConfigAlrabex
	{
		public static readonly int ItemHeight = 55;
		public static readonly int RankBarHeight = 50;
		public static readonly int CodeEntryHeight = 65;
		public static readonly int TopMarginWhenBackButton = 55;
	}

	/// <summary>
	/// Four one-character boxes side by side inside a white frame; typing a character moves focus
	/// to the next box, and value joins whatever the boxes hold.
	/// </summary>
	public class CodeEntryView:AbsoluteLayout{

		ExtendedEntry[] entries;

		public CodeEntryView(string code = null){

			BoxView triangleView = new BoxView {
				BackgroundColor = Color.White,
				HeightRequest = ConfigAlrabex.CodeEntryHeight
			};

			SetLayoutFlags (triangleView, AbsoluteLayoutFlags.WidthProportional);
			SetLayoutBounds(triangleView, new Rectangle (0, 0, 1, triangleView.Height));

			BoxView blackView = new BoxView {
				BackgroundColor = Color.Black
			};

			SetLayoutFlags (blackView, AbsoluteLayoutFlags.All);
			SetLayoutBounds(blackView, new Rectangle (0, 0, 1, 1));

			AbsoluteLayout blackBox = new AbsoluteLayout {
				Padding = new Thickness(1.0, 1.0, 1.0, 1.0),
				Children = {blackView}
			};

			SetLayoutFlags (blackBox, AbsoluteLayoutFlags.All);
			SetLayoutBounds(blackBox, new Rectangle (0, 0, 1, 1));

			Children.Add(triangleView);
			Children.Add(blackBox);

			// The box count comes from this array's length, so the prefill indexing, the divider
			// check and the focus chain all follow it.
			entries = new [] {new ExtendedEntry(), new ExtendedEntry(),new ExtendedEntry(),new ExtendedEntry()};

			int count = 0;

			var mainBox = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand, Orientation = StackOrientation.Horizontal, Padding = new Thickness(0.0, 0.0, 0.0, 0.0) };

			foreach (var entry in entries) {

				entry.HasBorder = false;
				entry.HorizontalOptions = LayoutOptions.FillAndExpand;
				entry.BackgroundColor = Color.Transparent;
				entry.XAlign = TextAlignment.Center;
				entry.TextColor = Color.White;
				entry.Font = Font.OfSize("DINOT-Cond",25);

				entry.PlaceholderTextColor = Color.White;

				// Each box takes one character; a non-null code is copied one character per box,
				// so it must have at least four characters or the indexing throws. Prefilled text
				// is set before the handler is attached, so it does not move focus.
				entry.MaxLength = 1;
				if (code != null)
					entry.Text = code [count].ToString ();

				// After a character is typed, this upper-cases it, finds the box's index, then
				// focuses and clears the next box; the last box just drops focus. Example: typing
				// in box 1 focuses box 2 and empties it.
				entry.TextChanged += (object sender, TextChangedEventArgs e) => {
					// Clearing the next box raises its own TextChanged with empty text; this early
					// return stops that from chaining focus further along.
					if(entry.Text.Length == 0)
						return;

					entry.Text = entry.Text.ToUpper();

					int num = 0;
					foreach(var en in entries){
						if(en == entry){

							int descNum = num + 1;

							if(descNum >= entries.Length){
								entry.Unfocus();
								return;
							}

							var descEntry = entries[descNum];

							descEntry.Focus();

							if(descEntry.Text!=null)
								descEntry.Text = string.Empty;
						}
						num++;
					}

				};

				mainBox.Children.Add (entry);
				// Dividers go only between boxes, so four boxes get three. They are two units
				// shorter than the strip so they fit inside the one-unit frame.
				if (count != entries.Length - 1) {
					var divider = new BoxView {
						HeightRequest = ConfigAlrabex.CodeEntryHeight - 2, 
						WidthRequest = 1,
						BackgroundColor = Color.White
					};
					mainBox.Children.Add (divider);
				}
				count++;
			}

			SetLayoutFlags (mainBox, AbsoluteLayoutFlags.All);
			SetLayoutBounds(mainBox, new Rectangle (0, 0, 1, 1));

			Children.Add(mainBox);

			// With a prefilled code, a transparent full-size layout is added last, so it sits
			// above the entries.
			if (code != null) {
				var faultBox = new StackLayout {
					BackgroundColor = Color.Transparent
				};

				SetLayoutFlags (faultBox, AbsoluteLayoutFlags.All);
				SetLayoutBounds(faultBox, new Rectangle (0, 0, 1, 1));

				Children.Add (faultBox);
			}
		}

		/// <summary>
		/// Joins box texts in order, skipping null ones, so the result can be shorter than four
		/// characters: boxes "A", empty, "C", "D" give "ACD".
		/// </summary>
		public string value{
			get{
				string val = string.Empty;
				foreach (var en in entries) {
					if(en.Text!=null)
						val += en.Text;
				}
				return val;
			}
		}

	}

	/// <summary>
	/// Horizontal row of equal cells, one per item, where the selected cell fades in a black frame;
	/// selection by tap or select() raises ValueChanged with the item's index.
	/// </summary>
	public class CaruselMenuView:AbsoluteLayout{

		BoxView[] blackBoxes;

		public event EventHandler<int> ValueChanged;

		string[] items;

		public CaruselMenuView(string[] items){
			this.items = items;

			// The strip is three units taller than RankBarHeight, for example 50 + 3 = 53.
			BoxView triangleView = new BoxView {
				BackgroundColor = ColorAlrabex.rankBarColor,
				HeightRequest = ConfigAlrabex.RankBarHeight + 3
			};

			SetLayoutFlags (triangleView, AbsoluteLayoutFlags.WidthProportional);
			SetLayoutBounds(triangleView, new Rectangle (0, 0, 1, triangleView.Height));

			StackLayout mainBox = new StackLayout { 
				HorizontalOptions = LayoutOptions.CenterAndExpand, 
				Orientation = StackOrientation.Horizontal, 
				Padding = new Thickness(2.0, 2.0, 2.0, 2.0),
				Spacing = 0
			};

			// One highlight box for each item.
			blackBoxes = new BoxView[items.Length];

			int num = 0;

			foreach (var item in items) {
				var box = new BoxView {
					BackgroundColor = ColorAlrabex.rankBarColor
				};

				// Invisible black highlight underneath each cell; fading it to opacity 1 shows it
				// around the inset rank-coloured box as a border.
				blackBoxes [num] = new BoxView {
					BackgroundColor = Color.Black,
					Opacity = 0
				};

				var button = new CustomButton {
					BackgroundColor = Color.Transparent,
					TextColor = Color.Black,
					HorizontalOptions = LayoutOptions.CenterAndExpand,
					Font = Font.OfSize("DINOT-Cond",16), 
					Text = item.ToUpper()
				};

				// Matches by comparing the button's text with each upper-cased item, so items that
				// differ only in case, or repeat, all light up and each raises ValueChanged. The
				// matching cell fades in over 250 ms and the rest fade out over 100 ms.
				button.Clicked += (object sender, EventArgs e) => {
					var btn = sender as Button;
					for(int i = 0;i<items.Length;i++){
						if(btn.Text.CompareTo(items[i].ToUpper()) == 0){
							blackBoxes[i].FadeTo(1,250,null);
							ValueChanged?.Invoke(this,i);
						}
						else
							blackBoxes[i].FadeTo(0,100,null);
					}

				};

				// One-unit padding keeps the coloured box off the edges, so the highlight below
				// shows through as a frame.
				AbsoluteLayout boxLayout = new AbsoluteLayout {
					Padding = new Thickness(1.0, 1.0, 1.0, 1.0),
					Children = {box}
				};

				AbsoluteLayout mainLayout = new AbsoluteLayout {
					HorizontalOptions = LayoutOptions.FillAndExpand,
					Padding = new Thickness(0.0, 0.0, 0.0, 0.0),
					Children = {blackBoxes[num], boxLayout, button}
				};

				SetLayoutFlags (blackBoxes[num], AbsoluteLayoutFlags.All);
				SetLayoutBounds(blackBoxes[num], new Rectangle (0, 0, 1, 1));

				SetLayoutFlags (box, AbsoluteLayoutFlags.All);
				SetLayoutBounds(box, new Rectangle (0, 0, 1, 1));

				SetLayoutFlags (boxLayout, AbsoluteLayoutFlags.All);
				SetLayoutBounds(boxLayout, new Rectangle (0, 0, 1, 1));

				SetLayoutFlags (button, AbsoluteLayoutFlags.All);
				SetLayoutBounds(button, new Rectangle (0, 0, 1, 1));

				mainBox.Children.Add (mainLayout);

				num++;
			}

			SetLayoutFlags (mainBox, AbsoluteLayoutFlags.All);
			SetLayoutBounds(mainBox, new Rectangle (0, 0, 1, 1));

			Children.Add(triangleView);
			Children.Add(mainBox);
		}

		/// <summary>
		/// Same effect as tapping the item at index num; an index outside the items fades every
		/// highlight out and raises no event.
		/// </summary>
		public void select(int num){
			for (int i = 0; i < items.Length; i++) {
				if(num == i){
					blackBoxes[i].FadeTo(1,250,null);
					ValueChanged?.Invoke(this,i);
				}
				else
					blackBoxes[i].FadeTo(0,100,null);
			}
		}

	}

	public class Testpage:BasePage{
		public Testpage():base(null){
		}
	}

	/// <summary>
	/// Upper-cased, centred white title in the "Q Stencil" font, shrunk on narrow displays.
	/// </summary>
	public class TitleLabel:TitleExtendedLabel{

		public TitleLabel(string text, int size = 40){

			int fontSize = size;


			// Only the value 40, default or passed explicitly, is adjusted: on a display narrower
			// than 750 it becomes 30, while any other size is used unchanged.
			if (size == 40) {
				var device = XLabs.Ioc.Resolver.Resolve<XLabs.Platform.Device.IDevice> ();
				if(device.Display.Width < 750)
					fontSize = 30;
			}
			this.Text = text.ToUpper ();
			this.TextColor = Color.White;
			this.HorizontalTextAlignment = TextAlignment.Center;
			this.HorizontalOptions = LayoutOptions.FillAndExpand;
			this.Font = Font.OfSize("Q Stencil",fontSize);
		}
	}
}
