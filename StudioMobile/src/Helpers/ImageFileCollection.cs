/*
 * Holds the logical name passed to either constructor.
 */
using Xamarin.Forms;

namespace StudioMobile.Helpers
{
	public class ImageFileCollection
	{
		public string LogicalName = string.Empty;
		public ImageFileCollection (string strName)
		{
			LogicalName = strName;
		}

		public ImageFileCollection (string strName, ImageSource src)
		{
			LogicalName = strName;
		}
	}
}
