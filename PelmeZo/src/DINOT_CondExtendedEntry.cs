/*
 * Declares an ExtendedEntry subclass that adds nothing to its base class.
 */
using XLabs.Forms.Controls;

namespace PelmeZo
{
	public class DINOT_CondExtendedEntry : ExtendedEntry
	{
		public DINOT_CondExtendedEntry ()
		{
		}
	}
}
