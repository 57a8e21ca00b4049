// Stand-in for XLabs (XLabs.Forms, XLabs.Ioc, XLabs.Platform), which no package registry serves:
// the extended label and entry with the properties the pages set, their Android renderers, the
// resolver and the device with its display.
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using XLabs.Forms.Controls;

[assembly: ExportRenderer(typeof(ExtendedLabel), typeof(ExtendedLabelRender))]
[assembly: ExportRenderer(typeof(ExtendedEntry), typeof(ExtendedEntryRenderer))]

namespace XLabs.Forms.Controls
{
	public class ExtendedLabel : Label
	{
	}

	public class ExtendedEntry : Entry
	{
		public bool HasBorder { get; set; } = true;

		public TextAlignment XAlign
		{
			get { return HorizontalTextAlignment; }
			set { HorizontalTextAlignment = value; }
		}

		public Font Font
		{
			get { return Font.OfSize(FontFamily, FontSize); }
			set
			{
				FontFamily = value.FontFamily;
				FontSize = value.FontSize;
			}
		}

		public Color PlaceholderTextColor
		{
			get { return PlaceholderColor; }
			set { PlaceholderColor = value; }
		}
	}

	public class ExtendedLabelRender : LabelRenderer
	{
	}

	/// <summary>
	/// With no body, this renderer adds nothing to Xamarin's entry renderer, so HasBorder has no
	/// effect here, unlike XLabs, whose renderer removes the border when it is false.
	/// </summary>
	public class ExtendedEntryRenderer : EntryRenderer
	{
	}
}

namespace XLabs.Ioc
{
	public interface IResolver
	{
		T Resolve<T>() where T : class;
	}

	/// <summary>Holds a factory for each registered type.</summary>
	public class SimpleContainer : IResolver
	{
		readonly Dictionary<Type, Func<IResolver, object>> factories = new Dictionary<Type, Func<IResolver, object>>();

		public SimpleContainer Register<T>(Func<IResolver, T> factory) where T : class
		{
			factories[typeof(T)] = factory;
			return this;
		}

		public IResolver GetResolver()
		{
			return this;
		}

		public T Resolve<T>() where T : class
		{
			return factories.TryGetValue(typeof(T), out var factory) ? (T)factory(this) : null;
		}
	}

	public static class Resolver
	{
		static IResolver current;

		public static void SetResolver(IResolver resolver)
		{
			current = resolver;
		}

		public static T Resolve<T>() where T : class
		{
			return current.Resolve<T>();
		}
	}
}

namespace XLabs.Platform.Device
{
	public interface IDisplay
	{
		/// <summary>The screen's width in pixels.</summary>
		int Width { get; }
	}

	public interface IDevice
	{
		IDisplay Display { get; }
	}

	public class AndroidDevice : IDevice, IDisplay
	{
		public static IDevice CurrentDevice { get; } = new AndroidDevice();

		public IDisplay Display => this;

		/// <summary>
		/// Width is fixed at 1080 in this stub, whereas the XLabs device reports the real display's
		/// width.
		/// </summary>
		public int Width => 1080;
	}
}
