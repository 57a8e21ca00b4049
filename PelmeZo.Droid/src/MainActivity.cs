/*
 * Starts the shared Xamarin.Forms app inside an Android activity. It initialises Forms, registers
 * the device with XLabs' resolver, and sets up Acr dialogs and the ZXing scanner. Only after all
 * of these does it load App, so the app's code can use them.
 */
using Acr.UserDialogs;
using Android.App;
using Android.OS;
using XLabs.Ioc;
using XLabs.Platform.Device;
using ZXing.Mobile;

namespace PelmeZo.Droid
{
    /// <summary>
    /// Hosts the shared Xamarin.Forms app; SplashScreen starts it.
    /// </summary>
    [Activity(Label = "Pop Up Store", Theme = "@style/MyTheme")]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsApplicationActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            global::Xamarin.Forms.Forms.Init(this, bundle);

            var container = new SimpleContainer();
            container.Register<IDevice>(t => AndroidDevice.CurrentDevice);
            Resolver.SetResolver(container.GetResolver());

            UserDialogs.Init(this);
            MobileBarcodeScanner.Initialize(Application);

            LoadApplication(new App());
        }
    }
}
