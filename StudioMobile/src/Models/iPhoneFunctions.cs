/*
 * Device services for shared code, resolved through DependencyService; the push listener uses it
 * this way to call BuildDeviceInfo after registration. It also covers app version, network and
 * root checks, dialing, device identity, the camera, opening files, screen density and a progress
 * overlay.
 */
using PushNotification.Plugin.Abstractions;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace StudioMobile.Models
{
    public interface IPhoneFunctions
    {
        string GetAppVersion();
        bool IsNetworkAvailable();
        bool IsJailbrokenOrRooted();
        void ExecuteDialer(string strPhoneNumber); 
        string ReturnDeviceID();
        string ReturnDeviceName();
        string ReturnDeviceInfo();
        void BuildDeviceInfo();
        DeviceType ReturnDeviceType();
        Task<CameraResult> TakePicture();
        void OpenFile(string strFile);
        ImageSource GetImageSource(string strFile);
        float GetDensity();
        void DisplayProgressOverlay(string strTitle, string strMessage);
        void HideProgressOverlay();
        bool IsLoadingOverlayOn();
    }
}
