/*
 * A ListView subclass that adds nothing to the base control.
 */
using Xamarin.Forms;

namespace PelmeZo
{
	public class RankListView : ListView
	{
		public RankListView ()
		{
		}
	}
}
