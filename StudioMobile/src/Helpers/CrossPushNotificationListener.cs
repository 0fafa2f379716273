/*
 * Handles push notification callbacks from the plugin. OnRegistered cleans the device token,
 * stores it on App.CurrentUserInfo, asks the IPhoneFunctions service to build device info and
 * saves the raw token in AppSettings. OnMessage skips repeated Android message IDs and parses the
 * payload into a SwMobilePushMessage. It then either returns to the login page or shows an alert,
 * posting that UI work to the main thread.
 */
using EvdaVia;
using Newtonsoft.Json.Linq;
using PushNotification.Plugin;
using PushNotification.Plugin.Abstractions;
using StudioMobile.Models;
using System.Collections.Generic;
using StudioMobile.Views.Login;
using StudioMobile;
using Xamarin.Forms;

namespace StudioMobile.Helpers
{
    public class CrossPushNotificationListener : IPushNotificationListener
    {
        /// <summary>
        /// Static, so the seen IDs are shared by every listener instance, and the shown code only
        /// ever adds to the list.
        /// </summary>
        static List<string> listLastReceivedIDs = new List<string>();

        public void OnMessage(JObject values, DeviceType deviceType)
        {
            // Android can deliver the same message ID more than once,
            // so keep a list of received IDs and don't process a repeat
            if (deviceType == DeviceType.Android) 
            {
                if (listLastReceivedIDs.IndexOf(values.Value<string>("google.message_id")) >= 0)
                { 
                    return;
                }
                
                listLastReceivedIDs.Add(values.Value<string>("google.message_id"));
            }
            
            EvdaVia.SwMobilePushMessage msg = new EvdaVia.SwMobilePushMessage(values, deviceType);

            if (msg.MsgType == EvdaVia.ePushMessageType.DeviceLogout)
            {
                // Logs out only when the message names the current user and carries a token that
                // is not the SHA-512 hash of this device's token. A logout sent for another device
                // therefore acts here, while one carrying this device's own hash is ignored.
                if (msg.UserID == App.CurrentUserInfo.Username && msg.DeviceToken != EvdaVia.EvdaViaCryptoFunctions.SHA512String(App.CurrentUserInfo.DeviceToken))
                {
                    Device.BeginInvokeOnMainThread(() =>    // We want to do this INSTEAD OF the other dialog
                    {
                        Application.Current.MainPage = new LoginPage(true); // Login with the logout option to clear the login info
                    });
                }
            }
            else if (msg.MsgType == EvdaVia.ePushMessageType.AlertPopup)
            {
                Device.BeginInvokeOnMainThread(() =>  
                {
                    Application.Current.MainPage.DisplayAlert("Server Alert", msg.MsgData, "OK");
                });
            }
        }

        public void OnRegistered(string token, DeviceType deviceType)
        {
            // Non-Android tokens lose spaces and angle brackets, so "<ab cd>" becomes "abcd".
            App.CurrentUserInfo.DeviceToken = deviceType == DeviceType.Android ? token : token.Replace(" ", string.Empty).Replace("<", string.Empty).Replace(">", string.Empty);
            App.CurrentUserInfo.PushNotificationID = App.CurrentUserInfo.DeviceToken;

            App.CurrentUserInfo.DeviceType = deviceType.ToString();

            DependencyService.Get<IPhoneFunctions>().BuildDeviceInfo();

            AppSettings.InsertOrUpdateRecord("TokenValue", token);
        }

        public void OnUnregistered(DeviceType deviceType)
        {
        }

        public void OnError(string message, DeviceType deviceType)
        {
        }

        public bool ShouldShowNotification()
        {
            return true;
        }
    }
}
