/*
 * Declares a Button subclass that adds no behaviour of its own.
 */
using Xamarin.Forms;

namespace PelmeZo
{
	public class CustomButton : Button
	{
		public CustomButton ()
		{
		}


	}
}
