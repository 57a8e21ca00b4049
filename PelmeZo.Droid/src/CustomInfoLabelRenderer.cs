/*
 * Gives every CustomInfoLabel on Android a condensed font loaded from the app's assets, applied
 * after the XLabs extended label renderer builds the native view.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using PelmeZo;
using PelmeZo.Droid;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using XLabs.Forms;

using XLabs.Forms.Controls;

[assembly: ExportRenderer(typeof(CustomInfoLabel), typeof(CustomInfoLabelRenderer))]
namespace PelmeZo.Droid
{
    public class CustomInfoLabelRenderer : ExtendedLabelRender
    {
        public CustomInfoLabelRenderer() : base()
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            // Called first so the base renderer has set Control before its typeface is replaced.
            base.OnElementChanged(e);
            var control = Control;
            var font = Typeface.CreateFromAsset(Xamarin.Forms.Forms.Context.Assets, "DINOT-Cond.otf");
            control.Typeface = font;
        }

    }
}
