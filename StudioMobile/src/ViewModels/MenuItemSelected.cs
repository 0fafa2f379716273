/*
 * A plain holder that pairs an identifier object with a selected string and object.
 */
namespace StudioMobile.ViewModels
{
    public class MenuItemSelected
    {
		public object objectIdentifier { get; set;}
		public string selectedString { get; set;}
		public object selectedObject { get; set;}
    }
}
