/*
 * Declares a Button subclass that adds no behavior of its own.
 */
using Xamarin.Forms;

namespace StudioMobile
{
    public class SwButton: Button
	{
		public SwButton() : base()
		{
		}
	}
}
