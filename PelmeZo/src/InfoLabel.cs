/*
 * Uppercased, white, centred, word-wrapped labels in DINOT-Cond at 16.5; the medium variant keeps
 * all of that but switches to DINOT-CondMedium at 22.
 */
using System;
using Xamarin.Forms;

namespace PelmeZo
{
	public class InfoLabel: CustomInfoLabel
	{
		public InfoLabel (string text)
		{
			Text = text.ToUpper ();
			TextColor = Color.White;
			LineBreakMode = LineBreakMode.WordWrap;
			HorizontalTextAlignment = TextAlignment.Center;
			Font = Font.OfSize ("DINOT-Cond", 16.5);
		}
	}

	public class InfoLabelMedium: InfoLabel
	{
		public InfoLabelMedium (string text): base (text)
		{
			Font = Font.OfSize ("DINOT-CondMedium", 22);
		}
	}


}
