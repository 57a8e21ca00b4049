/*
 * Launcher activity shown with the splash theme that immediately opens MainActivity and closes
 * itself.
 */
using Android.App;
using Android.Content;
using Android.OS;

namespace PelmeZo.Droid
{
    [Activity(Label = "Pop Up Store", Theme = "@style/MyTheme.Splash", MainLauncher = true, NoHistory = true)]
    public class SplashScreen : Activity
    {
        public SplashScreen()
            : base()
        {
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            var intent = new Intent(this, typeof(MainActivity));
            StartActivity(intent);
            // Together with NoHistory, finishing here keeps Back from returning to the splash
            // screen.
            Finish();
        }

    }
}
