/*
 * A ListView subclass that adds no behaviour of its own.
 */
using Xamarin.Forms;

namespace StudioMobile
{
	public class DetailListView : ListView
	{
        public DetailListView()
        {
        }
	}
}
