using Newtonsoft.Json.Linq;

// Stand-in for the push notification plugin's abstractions: the device types and the listener
// interface that the app's CrossPushNotificationListener implements.
namespace PushNotification.Plugin.Abstractions
{
    public enum DeviceType
    {
        Android,
        iOS
    }

    public interface IPushNotificationListener
    {
        void OnMessage(JObject values, DeviceType deviceType);
        void OnRegistered(string token, DeviceType deviceType);
        void OnUnregistered(DeviceType deviceType);
        void OnError(string message, DeviceType deviceType);
        bool ShouldShowNotification();
    }
}
