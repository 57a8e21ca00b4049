/*
 * Builds a static information screen on the inherited page layouts. A spacer and a logo image go
 * at the top of mainStackLayout, and two text labels plus a bottom spacer are appended to
 * columnStackLayout.
 */
using Xamarin.Forms;

namespace PelmeZo
{
	public class AboutPage : BasePage
	{
		public AboutPage () : base (null){

			Image img = new Image {
				Source = ImageSource.FromFile ("logo.png"),
				HorizontalOptions = LayoutOptions.FillAndExpand
			};

			// Inserting at index 0 and then 1 puts the spacer above the logo, and both above any
			// children already in the layout.
			this.mainStackLayout.Children.Insert(0,new StackLayout{ HeightRequest = 25 });
			this.mainStackLayout.Children.Insert(1,img);

			InfoLabelMedium label = new InfoLabelMedium ("Zbieraj punkty za zakupy i treningi w Pop Up Store. Wymieniaj punkty na nagrody.");
			// The \n breaks inside one string make the label show one entry per line.
			InfoLabel prizesLabel = new InfoLabel ("Mamy dla Was 80 nagród. \n" +
				"1 x Challenge - 10 punktów\n" +
				"1 x Paragon powyżej 100,00 zł - 100 punktów\n" +
				"1 x Paragon powyżej 300,00 zł - 300 punktów\n" +
				"1 x Paragon powyżej 500,00 zł - 500 punktów\n" +
				"1 x Trening - 50 punktów\n" +
				"1 x Event - 100 punktów");
			
			this.columnStackLayout.Children.Add (label);
			this.columnStackLayout.Children.Add (prizesLabel);
		
			this.columnStackLayout.Children.Add (new StackLayout{ HeightRequest = 25 });

		}


	}
}
