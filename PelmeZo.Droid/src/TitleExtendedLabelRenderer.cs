/*
 * Renders each TitleExtendedLabel on Android with a stencil font from the app's assets, set on the
 * native view once the XLabs extended label renderer has created it.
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

[assembly: ExportRenderer(typeof(TitleExtendedLabel), typeof(TitleExtendedLabelRenderer))]
namespace PelmeZo.Droid
{
    public class TitleExtendedLabelRenderer : ExtendedLabelRender
    {
        public TitleExtendedLabelRenderer() : base()
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);
            var control = Control;
            // The name is an asset path, so it must match the bundled font file exactly, including
            // the space.
            var font = Typeface.CreateFromAsset(Xamarin.Forms.Forms.Context.Assets, "Q Stencil.otf");
            control.Typeface = font;
        }

    }
}
