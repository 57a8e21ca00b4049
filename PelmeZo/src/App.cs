/*
 * Picks the first screen at startup from the shared app model's login flag: a start page when no
 * user is logged in, otherwise the home page. Either page is wrapped in a navigation page so later
 * pages can be pushed onto it.
 */
using Xamarin.Forms;
using ZXing;
using ZXing.Common;
using ZXing.Mobile;
using System.Net.Http;

namespace PelmeZo
{
    public class App : Application
    {
        public App()
        {
            Error.init();

			if (!AppModel.Instance.isLogged)
            {
                StartPage startPage = new StartPage("Start");
                this.MainPage = new NavigationPage(startPage) { BarTextColor = Color.White };
            }
            else
            {
                HomePage homePage = new HomePage("Home");
                this.MainPage = new NavigationPage(homePage);
            }
		}

		protected override void OnStart()
        {
		}

		protected override void OnSleep()
        {
		}

		protected override void OnResume()
        {
		}          
    }
}
