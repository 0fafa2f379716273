namespace StudioMobile.Models
{
    /// <summary>
    /// The result of IPhoneFunctions.TakePicture.
    /// </summary>
    public class CameraResult
    {
    }
}
