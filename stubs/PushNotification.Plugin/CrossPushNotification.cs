using System;
using Newtonsoft.Json.Linq;
using PushNotification.Plugin.Abstractions;

// Stand-in for the push notification plugin's entry point. No push service runs here: the
// platform registers the app's listener, Register hands it a generated device token, and Deliver
// hands it a message as the platform's push service would.
namespace PushNotification.Plugin
{
    public static class CrossPushNotification
    {
        public static IPushNotificationListener Listener { get; private set; }

        public static void Initialize(IPushNotificationListener listener)
        {
            Listener = listener;
        }

        public static void Register(DeviceType deviceType)
        {
            Listener.OnRegistered(Guid.NewGuid().ToString("N"), deviceType);
        }

        public static void Deliver(JObject values, DeviceType deviceType)
        {
            Listener.OnMessage(values, deviceType);
        }
    }
}
