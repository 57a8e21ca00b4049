/*
 * Text entry control whose constructor requests a height of 50 layout units.
 */
using Xamarin.Forms;

namespace PelmeZo
{
    public class FormEntry : Entry
    {
        public FormEntry ()
        {
			this.HeightRequest = 50;
        }
    }
}
