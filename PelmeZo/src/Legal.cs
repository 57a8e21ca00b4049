/*
 * A plain data holder with two settable string properties, tos and privacy.
 */
namespace PelmeZo
{
	public class Legal
	{
		public string tos { get; set; }
		public string privacy { get; set; }

		public Legal ()
		{
		}
	}
}
