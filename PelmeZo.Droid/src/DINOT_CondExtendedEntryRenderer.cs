/*
 * Registers this renderer for the shared entry type, so Android draws it as a borderless native
 * text field with the DINOT-Cond asset font and extra top padding.
 */
[assembly: Xamarin.Forms.ExportRenderer(typeof(PelmeZo.DINOT_CondExtendedEntry), typeof(PelmeZo.Droid.DINOT_CondExtendedEntryRenderer))]
namespace PelmeZo.Droid
{
    using Android.Graphics;
    using Android.Widget;
    using Xamarin.Forms.Platform.Android;
    using XLabs.Forms.Controls;

    /// <summary>
    /// DINOT_Cond extended entry renderer for Android
    /// </summary>
    public class DINOT_CondExtendedEntryRenderer : ExtendedEntryRenderer
    {
        /// <summary>
        /// Render event handler
        /// </summary>
        /// <param name="e">Event arguments</param>
        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Entry> e)
        {
            // The base call must run first, because it creates the native control read from
            // Control below.
            base.OnElementChanged(e);
            EditText native = Control;
            // Removes the default EditText background drawable, so no native underline or frame is
            // drawn.
            native.Background = null;

            // DINOT-Cond font
            Typeface nFont = Typeface.CreateFromAsset(Xamarin.Forms.Forms.Context.Assets, "DINOT-Cond.otf");
            native.Typeface = nFont;
            // Padding is in pixels: 50 at the top and none on the other sides.
            native.SetPadding(0, 50, 0, 0);
        }
    }
}
