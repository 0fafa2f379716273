namespace StudioMobile.ViewModels
{
    /// <summary>
    /// A property row of the properties page.
    /// </summary>
    public class PropertyItem
    {
    }
}
