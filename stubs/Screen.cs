// Stand-in for the phone's screen and touch input: prints the page shown on standard output, a
// line a view, and takes commands one a line (tap N, type N TEXT, toggle N, date N DD.MM.YYYY,
// back, quit); type clears the entry, then types TEXT a character at a time into the focused one. Alerts, the prompt and the camera take the next line as their answer. Each view
// shown gets the renderer registered for its type, so the app's renderers run; a view whose
// native control got a typeface shows the font file's name beside it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using TextView = Android.Widget.TextView;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Stubs
{
	public static class Screen
	{
		class Dialog
		{
			public string Text;
			/// <summary>Takes the answer (null for the back button); false leaves the dialog open.</summary>
			public Func<string, bool> Answer;
		}

		static readonly object subscriber = new object();
		static readonly List<Dialog> dialogs = new List<Dialog>();
		static readonly List<string> notices = new List<string>();
		static readonly List<object> items = new List<object>();
		static readonly ConditionalWeakTable<View, IVisualElementRenderer> renderers = new ConditionalWeakTable<View, IVisualElementRenderer>();
		static readonly ConditionalWeakTable<VisualElement, object> hooked = new ConditionalWeakTable<VisualElement, object>();
		static Application app;
		static Page shown;
		static VisualElement focused;
		static StringBuilder text;

		public static bool DialogOpen => dialogs.Count > 0;

		/// <summary>True once the app is closed: quit, or back on its first page.</summary>
		public static bool Closed { get; private set; }

		public static void Show(Application application)
		{
			Hide();
			app = application;
			Closed = false;
			MessagingCenter.Subscribe<Page, AlertArguments>(subscriber, Page.AlertSignalName, OnAlert);
		}

		public static void Hide()
		{
			MessagingCenter.Unsubscribe<Page, AlertArguments>(subscriber, Page.AlertSignalName);
			shown?.SendDisappearing();
			shown = null;
			focused = null;
			app = null;
			dialogs.Clear();
			notices.Clear();
		}

		public static void Notice(string line)
		{
			notices.Add(line);
		}

		public static void Crash(Exception e)
		{
			Console.Error.WriteLine(e);
			Notice("app error: " + e.GetType().Name + ": " + e.Message);
		}

		public static void Open(string title, Func<string, bool> answer)
		{
			dialogs.Add(new Dialog { Text = title, Answer = answer });
		}

		static void OnAlert(Page page, AlertArguments alert)
		{
			Element root = page;
			while (root.Parent != null)
				root = root.Parent;
			if (root != app)
				return;
			var buttons = new[] { alert.Accept, alert.Cancel }.Where(b => b != null).ToArray();
			Open("alert: " + alert.Title + ": " + alert.Message.TrimEnd() + " " + string.Join(" ", buttons.Select(b => "[" + b + "]")), answer =>
			{
				if (answer != null && !buttons.Contains(answer, StringComparer.OrdinalIgnoreCase))
					return false;
				alert.SetResult(answer != null && string.Equals(answer, alert.Accept, StringComparison.OrdinalIgnoreCase));
				return true;
			});
		}

		/// <summary>Shows the page now on top: the one it hides disappears, the new one appears.</summary>
		public static void Update()
		{
			if (app?.MainPage == null)
				return;
			Page page = app.MainPage.Navigation.ModalStack.LastOrDefault() ?? app.MainPage;
			while (page is IPageContainer<Page> container && container.CurrentPage != null)
				page = container.CurrentPage;
			if (page == shown)
				return;
			shown?.SendDisappearing();
			shown = page;
			focused = null;
			page.IsPlatformEnabled = true;
			page.SendAppearing();
		}

		public static string Render()
		{
			text = new StringBuilder();
			items.Clear();
			try
			{
				if (shown != null)
				{
					foreach (var element in ((IElementController)shown).Descendants().OfType<VisualElement>())
						Hook(element);
					text.AppendLine("== " + (shown.Title ?? shown.GetType().Name) + " ==");
					Walk(shown);
					if (focused is DatePicker picker && !items.Contains(picker))
						Item(picker, "date picker open: " + picker.Date.ToString("dd.MM.yyyy"), null);
				}
			}
			catch (Exception e)
			{
				Crash(e);
			}
			foreach (var notice in notices)
				text.AppendLine(notice);
			notices.Clear();
			if (dialogs.Count > 0)
				text.AppendLine("-- " + dialogs[0].Text);
			return text.ToString();
		}

		static void Walk(Element element)
		{
			if (element is VisualElement visual && !visual.IsVisible)
				return;
			var font = element is View view ? Render(view) : null;
			switch (element)
			{
				case Label label:
					if (!string.IsNullOrWhiteSpace(label.Text))
						Line(label.Text.Trim(), font);
					return;
				case Button button:
					Item(button, button.Text, font);
					return;
				case Entry entry:
					var value = string.IsNullOrEmpty(entry.Text) ? (string.IsNullOrEmpty(entry.Placeholder) ? "_" : "(" + entry.Placeholder + ")")
						: entry.IsPassword ? new string('•', entry.Text.Length) : entry.Text;
					Item(entry, "entry: " + value, font);
					return;
				case Switch toggle:
					Item(toggle, "switch: " + (toggle.IsToggled ? "on" : "off"), font);
					return;
				case DatePicker picker:
					Item(picker, "date: " + picker.Date.ToString("dd.MM.yyyy"), font);
					return;
				case Image image:
					Line("image: " + Describe(image.Source), font);
					return;
				case WebView web:
					Line("web: " + (web.Source as UrlWebViewSource)?.Url, font);
					return;
				case ActivityIndicator activity:
					if (activity.IsRunning)
						Line("busy", font);
					return;
				case ListView list:
					foreach (var row in list.ItemsSource ?? new object[0])
					{
						var cell = (ViewCell)list.ItemTemplate.CreateContent();
						cell.BindingContext = row;
						Item(new KeyValuePair<ListView, object>(list, row), "row: " + string.Join(" ", Shown(cell.View)), null);
					}
					return;
			}
			foreach (var child in ((IElementController)element).LogicalChildren.ToList())
				Walk(child);
		}

		/// <summary>The texts of a row's visible labels and the names of its visible images, in the cell's order.</summary>
		static IEnumerable<string> Shown(Element element)
		{
			if (element is VisualElement visual && !visual.IsVisible)
				return new string[0];
			switch (element)
			{
				case Label label:
					return string.IsNullOrWhiteSpace(label.Text) ? new string[0] : new[] { label.Text.Trim() };
				case Image image:
					return new[] { Describe(image.Source) };
			}
			return ((IElementController)element).LogicalChildren.SelectMany(Shown);
		}

		/// <summary>Creates the view's renderer once and gives back the font file its native control got.</summary>
		static string Render(View view)
		{
			if (!renderers.TryGetValue(view, out var renderer))
			{
				if (Registrar.Registered.GetHandlerTypeForObject(view) == null)
					return null;
				renderer = Registrar.Registered.GetHandlerForObject<IVisualElementRenderer>(view);
				renderers.Add(view, renderer);
				renderer.SetElement(view);
			}
			return (renderer.View as TextView)?.Typeface?.Name;
		}

		static string Describe(ImageSource source)
		{
			switch (source)
			{
				case FileImageSource file:
					var drawables = Path.Combine(AppContext.BaseDirectory, "Resources", "drawable");
					var found = Directory.Exists(drawables) && Directory.GetFiles(drawables)
						.Any(f => Path.GetFileName(f) == file.File || Path.GetFileNameWithoutExtension(f) == file.File);
					return file.File + (found ? "" : " (missing)");
				case UriImageSource uri:
					return uri.Uri.ToString();
				default:
					return "(none)";
			}
		}

		static void Line(string line, string font)
		{
			text.AppendLine(font == null ? line : line + "  {" + font + "}");
		}

		static void Item(object item, string line, string font)
		{
			items.Add(item);
			Line("[" + items.Count + "] " + line, font);
		}

		static void Hook(VisualElement element)
		{
			if (hooked.TryGetValue(element, out _))
				return;
			hooked.Add(element, null);
			((IVisualElementController)element).FocusChangeRequested += (sender, args) =>
			{
				if (args.Focus && focused != element)
				{
					if (focused != null)
						SetFocused(focused, false);
					focused = element;
				}
				else if (!args.Focus && focused == element)
				{
					focused = null;
				}
				SetFocused(element, args.Focus);
				args.Result = true;
			};
		}

		static void SetFocused(VisualElement element, bool value)
		{
			((IElementController)element).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, value);
		}

		public static void Command(string line)
		{
			if (dialogs.Count > 0)
			{
				var dialog = dialogs[0];
				if (dialog.Answer(line == "back" ? null : line))
					dialogs.Remove(dialog);
				else
					Notice("no such answer: " + line);
				return;
			}
			var words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
			var command = words.Length > 0 ? words[0] : "";
			if (command == "quit")
			{
				Closed = true;
				return;
			}
			if (command == "back")
			{
				if (!app.MainPage.SendBackButtonPressed())
				{
					Closed = true;
					Notice("the app is closed");
				}
				return;
			}
			object item = null;
			if (words.Length > 1 && int.TryParse(words[1], out var number) && number >= 1 && number <= items.Count)
				item = items[number - 1];
			var argument = words.Length > 2 ? words[2] : "";
			switch (command, item)
			{
				case ("tap", Button button):
					((IButtonController)button).SendClicked();
					break;
				case ("tap", KeyValuePair<ListView, object> row):
					// A tap only sets SelectedItem, so ItemSelected fires only when the row
					// changes; on a phone Xamarin.Forms' ListView also raises ItemTapped on every
					// tap, which this stub never does.
					row.Key.SelectedItem = row.Value;
					break;
				case ("tap", VisualElement element):
					element.Focus();
					break;
				case ("toggle", Switch toggle):
					toggle.IsToggled = !toggle.IsToggled;
					break;
				case ("type", Entry entry):
					entry.Focus();
					entry.Text = "";
					foreach (var c in argument)
					{
						if (focused is Entry into && (into.Text ?? "").Length < into.MaxLength)
							into.Text = (into.Text ?? "") + c;
					}
					break;
				case ("date", DatePicker picker):
					if (!DateTime.TryParseExact(argument, "dd.MM.yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
					{
						Notice("not a date: " + argument);
						break;
					}
					picker.Focus();
					picker.Date = date;
					picker.Unfocus();
					break;
				default:
					Notice("no such command: " + line);
					break;
			}
		}
	}
}
