// Stand-in for the Android platform, which cannot run here: the few classes of Android.App,
// Android.Content, Android.OS, Android.Graphics and Android.Widget that the Android head calls.
// Activities run on the phone stand-in's main loop (Phone.cs); fonts are opened from the app's
// Assets/ folder beside the program, as a phone opens them from the package.
using System;
using System.IO;

namespace Android.OS
{
	public class Bundle
	{
	}
}

namespace Android.Content.Res
{
	public class AssetManager
	{
		public string Folder { get; } = Path.Combine(AppContext.BaseDirectory, "Assets");

		public Stream Open(string name)
		{
			return File.OpenRead(Path.Combine(Folder, name));
		}
	}
}

namespace Android.Content
{
	public class Context
	{
		public Res.AssetManager Assets { get; } = new Res.AssetManager();
	}

	public class Intent
	{
		public Intent(Context packageContext, Type type)
		{
			Type = type;
		}

		public Type Type { get; }
	}
}

namespace Android.App
{
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ActivityAttribute : Attribute
	{
		public string Label { get; set; }
		public string Theme { get; set; }
		public bool MainLauncher { get; set; }
		public bool NoHistory { get; set; }
	}

	public class Application : Content.Context
	{
	}

	public class Activity : Content.Context
	{
		static readonly Application application = new Application();

		public Application Application => application;

		protected virtual void OnCreate(OS.Bundle savedInstanceState)
		{
		}

		public void StartActivity(Content.Intent intent)
		{
			Start(intent.Type);
		}

		/// <summary>Ends the activity; the stand-in keeps no back stack of activities.</summary>
		public void Finish()
		{
		}

		/// <summary>Creates the activity of that type and runs its OnCreate, as the system does.</summary>
		public static Activity Start(Type type)
		{
			var activity = (Activity)Activator.CreateInstance(type);
			activity.OnCreate(null);
			return activity;
		}
	}
}

namespace Android.Graphics
{
	public class Typeface
	{
		Typeface(string name)
		{
			Name = name;
		}

		/// <summary>The font file's name.</summary>
		public string Name { get; }

		/// <summary>Opens the font from the app's assets; a missing file throws, as on a phone.</summary>
		public static Typeface CreateFromAsset(Content.Res.AssetManager mgr, string path)
		{
			using (mgr.Open(path))
			{
			}
			return new Typeface(path);
		}
	}
}

namespace Android.Views
{
	public class View
	{
		public object Background { get; set; } = new object();

		public void SetPadding(int left, int top, int right, int bottom)
		{
		}
	}
}

namespace Android.Widget
{
	public class TextView : Views.View
	{
		public Graphics.Typeface Typeface { get; set; }
	}

	public class Button : TextView
	{
	}

	public class EditText : TextView
	{
	}
}
