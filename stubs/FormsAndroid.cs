// Stand-in for Xamarin.Forms' Android platform (Xamarin.Forms.Platform.Android), which needs a
// phone: Forms.Init, FormsApplicationActivity, ExportRenderer and the button, label and entry
// renderers. Forms.Init gives Xamarin.Forms the platform services of the phone stand-in
// (Phone.cs) and registers every renderer exported with [assembly: ExportRenderer].
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(Label), typeof(LabelRenderer))]
[assembly: ExportRenderer(typeof(Button), typeof(ButtonRenderer))]
[assembly: ExportRenderer(typeof(Entry), typeof(EntryRenderer))]

namespace Xamarin.Forms
{
	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
	public sealed class ExportRendererAttribute : HandlerAttribute
	{
		public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
		{
		}
	}

	public static class Forms
	{
		public static global::Android.Content.Context Context { get; private set; }

		public static void Init(global::Android.Content.Context activity, global::Android.OS.Bundle bundle)
		{
			Context = activity;
			Device.PlatformServices = new AndroidPlatformServices();
			Device.SetIdiom(TargetIdiom.Phone);
			DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
			Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
		}

		class SystemResourcesProvider : ISystemResourcesProvider
		{
			public IResourceDictionary GetSystemResources()
			{
				// Gives an empty dictionary; on a phone Xamarin.Forms fills it with device styles
				// such as Device.Styles.TitleStyle, so those keys find nothing in this stub.
				return new ResourceDictionary();
			}
		}

		class AndroidPlatformServices : IPlatformServices
		{
			public bool IsInvokeRequired => !Stubs.Phone.IsMainThread;

			/// <summary>
			/// Always dark here, while a phone reports the theme its system settings choose.
			/// </summary>
			public OSAppTheme RequestedTheme => OSAppTheme.Dark;

			public string RuntimePlatform => Device.Android;

			public void BeginInvokeOnMainThread(Action action)
			{
				Stubs.Phone.Post(action);
			}

			public Ticker CreateTicker()
			{
				return new MainLoopTicker();
			}

			public System.Reflection.Assembly[] GetAssemblies()
			{
				return AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).ToArray();
			}

			public string GetHash(string input)
			{
				return GetMD5Hash(input);
			}

			public string GetMD5Hash(string input)
			{
				return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();
			}

			public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
			{
				return size switch
				{
					NamedSize.Micro => 10,
					NamedSize.Small => 14,
					NamedSize.Large => 22,
					_ => 18,
				};
			}

			public Color GetNamedColor(string name)
			{
				return Color.Default;
			}

			public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
			{
				return await new HttpClient().GetStreamAsync(uri, cancellationToken);
			}

			public IIsolatedStorageFile GetUserStoreForApplication()
			{
				return new AppStorage();
			}

			public void OpenUriAction(Uri uri)
			{
				// Only prints a notice; on a phone Xamarin.Forms opens the URI in another app
				// through an intent.
				Stubs.Screen.Notice("browser: " + uri);
			}

			public void StartTimer(TimeSpan interval, Func<bool> callback)
			{
				Task.Delay(interval).ContinueWith(t => Stubs.Phone.Post(() =>
				{
					if (callback())
						StartTimer(interval, callback);
				}));
			}

			public void QuitApplication()
			{
				Stubs.Phone.Stop();
			}

			public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
			{
				// Measures nothing: every platform view sizes as zero here, unlike on a phone,
				// where the native view is measured.
				return new SizeRequest(new Size(0, 0));
			}
		}

		/// <summary>The app's own files, in a folder of the temporary directory.</summary>
		class AppStorage : IIsolatedStorageFile
		{
			static readonly string root = Path.Combine(Path.GetTempPath(), "pelmezo-storage");

			string Full(string path) => Path.Combine(root, path);

			public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));

			public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

			public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

			public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

			public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);

			public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
		}

		/// <summary>Runs animations on the main loop; each tick ends every running animation, as the screen shows only their end.</summary>
		class MainLoopTicker : Ticker
		{
			bool enabled;

			protected override void EnableTimer()
			{
				enabled = true;
				Stubs.Phone.Post(Tick);
			}

			protected override void DisableTimer()
			{
				enabled = false;
			}

			void Tick()
			{
				if (!enabled)
					return;
				// Passes 60000 ms per tick, where a phone passes the time since its last frame.
				SendSignals(60000);
				if (enabled)
					Stubs.Phone.Post(Tick);
			}
		}
	}
}

namespace Xamarin.Forms.Platform.Android
{
	public interface IVisualElementRenderer : IRegisterable
	{
		global::Android.Views.View View { get; }

		void SetElement(VisualElement element);
	}

	public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
	{
		public ElementChangedEventArgs(TElement oldElement, TElement newElement)
		{
			OldElement = oldElement;
			NewElement = newElement;
		}

		public TElement OldElement { get; }

		public TElement NewElement { get; }
	}

	public abstract class ViewRenderer<TView, TNativeView> : IVisualElementRenderer
		where TView : View where TNativeView : global::Android.Views.View, new()
	{
		public TView Element { get; private set; }

		public TNativeView Control { get; private set; }

		public global::Android.Views.View View => Control;

		public void SetElement(VisualElement element)
		{
			var oldElement = Element;
			Element = (TView)element;
			OnElementChanged(new ElementChangedEventArgs<TView>(oldElement, Element));
		}

		/// <summary>Creates the native view for the first element, before an override reads Control.</summary>
		protected virtual void OnElementChanged(ElementChangedEventArgs<TView> e)
		{
			// Xamarin.Forms' own ViewRenderer leaves Control null until a renderer calls
			// SetNativeControl; this stub creates it itself.
			if (Control == null && e.NewElement != null)
				Control = new TNativeView();
		}
	}

	public class LabelRenderer : ViewRenderer<Label, global::Android.Widget.TextView>
	{
	}

	public class ButtonRenderer : ViewRenderer<Button, global::Android.Widget.Button>
	{
	}

	public class EntryRenderer : ViewRenderer<Entry, global::Android.Widget.EditText>
	{
	}

	public class FormsApplicationActivity : global::Android.App.Activity
	{
		/// <summary>Shows the application on the phone's screen.</summary>
		public void LoadApplication(Application application)
		{
			Stubs.Screen.Show(application);
		}
	}
}
