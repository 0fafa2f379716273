using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using PushNotification.Plugin.Abstractions;
using StudioMobile.Models;
using Xamarin.Forms;

// Stand-in for the phone's own functions (IPhoneFunctions): an Android device whose id is kept in
// the data folder, with the network up and not rooted. The dialer, opening a file, the camera and
// the progress overlay print what the phone would do; the overlay's state is kept.
namespace StudioMobile.ConsoleHost
{
    /// <summary>
    /// The app's device functions.
    /// </summary>
    public sealed class PhoneFunctionsStandIn : IPhoneFunctions
    {
        readonly object _lock = new object();
        string _strOverlay;

        /// <summary>
        /// The overlay's title and message while it is shown, else null.
        /// </summary>
        public string Overlay => _strOverlay;

        /// <summary>
        /// The app assembly's version.
        /// </summary>
        public string GetAppVersion()
        {
            return typeof(App).Assembly.GetName().Version.ToString();
        }

        /// <summary>
        /// The network is up.
        /// </summary>
        public bool IsNetworkAvailable()
        {
            return true;
        }

        /// <summary>
        /// The device is not rooted.
        /// </summary>
        public bool IsJailbrokenOrRooted()
        {
            return false;
        }

        /// <summary>
        /// Prints the number the phone would dial.
        /// </summary>
        public void ExecuteDialer(string strPhoneNumber)
        {
            ConsolePlatform.Log($"[dialer] {strPhoneNumber}");
        }

        /// <summary>
        /// A device id made once per data folder and kept there.
        /// </summary>
        public string ReturnDeviceID()
        {
            lock (_lock)
            {
                string strPath = Path.Combine(ConsolePlatform.DataFolder, "device-id.txt");
                if (!File.Exists(strPath))
                {
                    Directory.CreateDirectory(ConsolePlatform.DataFolder);
                    File.WriteAllText(strPath, Guid.NewGuid().ToString("N"));
                }
                return File.ReadAllText(strPath).Trim();
            }
        }

        /// <summary>
        /// The device's name.
        /// </summary>
        public string ReturnDeviceName()
        {
            return "Console Phone";
        }

        /// <summary>
        /// A line describing the device.
        /// </summary>
        public string ReturnDeviceInfo()
        {
            return $"{ReturnDeviceName()} (Android stand-in on {RuntimeInformation.OSDescription}), app {GetAppVersion()}";
        }

        /// <summary>
        /// Fills the device fields of App.CurrentUserInfo; the push listener sets the token and type.
        /// </summary>
        public void BuildDeviceInfo()
        {
            App.CurrentUserInfo.DeviceID = ReturnDeviceID();
            App.CurrentUserInfo.DeviceName = ReturnDeviceName();
            App.CurrentUserInfo.SystemVersion = RuntimeInformation.OSDescription;
            App.CurrentUserInfo.AppVersion = GetAppVersion();
        }

        /// <summary>
        /// This stand-in plays an Android phone.
        /// </summary>
        public DeviceType ReturnDeviceType()
        {
            return DeviceType.Android;
        }

        /// <summary>
        /// There is no camera: prints so and returns no picture.
        /// </summary>
        public Task<CameraResult> TakePicture()
        {
            ConsolePlatform.Log("[camera] no camera here, no picture taken");
            return Task.FromResult<CameraResult>(null);
        }

        /// <summary>
        /// Prints the file the phone would open.
        /// </summary>
        public void OpenFile(string strFile)
        {
            ConsolePlatform.Log($"[open file] {strFile}");
        }

        /// <summary>
        /// An image source for the file.
        /// </summary>
        public ImageSource GetImageSource(string strFile)
        {
            return ImageSource.FromFile(strFile);
        }

        /// <summary>
        /// An xhdpi screen.
        /// </summary>
        public float GetDensity()
        {
            return 2f;
        }

        /// <summary>
        /// Shows the progress overlay (prints it; the screen shows it while it is on).
        /// </summary>
        public void DisplayProgressOverlay(string strTitle, string strMessage)
        {
            _strOverlay = $"{strTitle}: {strMessage}";
            ConsolePlatform.Log($"[progress shown] {_strOverlay}");
        }

        /// <summary>
        /// Hides the progress overlay.
        /// </summary>
        public void HideProgressOverlay()
        {
            _strOverlay = null;
            ConsolePlatform.Log("[progress hidden]");
        }

        /// <summary>
        /// Whether the progress overlay is shown.
        /// </summary>
        public bool IsLoadingOverlayOn()
        {
            return _strOverlay != null;
        }
    }
}
