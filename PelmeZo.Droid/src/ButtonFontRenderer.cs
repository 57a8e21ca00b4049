[assembly: Xamarin.Forms.ExportRenderer(typeof(PelmeZo.CustomButton), typeof(PelmeZo.Droid.ButtonFontRenderer))]
namespace PelmeZo.Droid
{
    using Android.Graphics;
    using Xamarin.Forms.Platform.Android;

    /// <summary>
    /// Fonts renderer for button on Android
    /// </summary>
    public class ButtonFontRenderer : ButtonRenderer
    {
        /// <summary>
        /// Rendering event handler
        /// </summary>
        /// <param name="e">Event arguments</param>
        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Button> e)
        {  
            // Control is only set after the base call has created the native view, so it must run
            // first.
            base.OnElementChanged(e);

            // Get native control
            var button = Control;

            // Load a custom font to Typeface
            Typeface nFont = Typeface.CreateFromAsset(Xamarin.Forms.Forms.Context.Assets, "DINOT-Cond.otf");
            // The font file must be present in the Android assets folder, or CreateFromAsset
            // fails.
            button.Typeface = nFont;
        }
    }
}
