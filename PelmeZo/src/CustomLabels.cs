/*
 * Declares two ExtendedLabel subclasses that add no members or behaviour of their own.
 */
using XLabs.Forms.Controls;

namespace PelmeZo
{
	public class TitleExtendedLabel :ExtendedLabel
	{
		public TitleExtendedLabel ()
		{
			
		}
	}
	
	public class CustomInfoLabel : ExtendedLabel
	{
		public CustomInfoLabel ()
		{
		}
	}
}
