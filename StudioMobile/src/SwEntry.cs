/*
 * Entry subtype with no added behaviour; it only calls the base constructor.
 */
using Xamarin.Forms;
using StudioMobile;
using StudioMobile.Helpers;

namespace StudioMobile
{
	public class SwEntry : Entry {
		public SwEntry () : base ()
		{
			
		}
	}
}
