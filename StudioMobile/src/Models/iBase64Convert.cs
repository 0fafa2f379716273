/*
 * Converts an image source to Base64 text and back to an Image.
 */
using Xamarin.Forms;

namespace StudioMobile.Models
{
    public interface IBase64Convert
    {
        string ToBase64String(string strImgSource);
        Image FromBase64String(string strImgEncoded);
    }
}
