/*
 * Drives sign-in through the harness and then feeds Android-style push payloads to the console
 * app, checking the screen text it prints and the settings it stores. The Push helper builds each
 * payload from an SwMobilePushMessage and gives it a fresh message id, so each call to it counts
 * as a new delivery. Replaying a payload string that was built once reuses its id, which the first
 * test relies on to check that a repeated delivery is ignored. The second test checks that message
 * text survives each outbound and storage form and that SHA512String returns lowercase hex.
 */
using System;
using EvdaVia;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PushNotification.Plugin.Abstractions;
using StudioMobile.Models;
using Xunit;

namespace StudioMobile.Tests
{
    /// <summary>
    /// Job 12: push messages (token registration, alert and logout messages).
    /// </summary>
    public class PushTests
    {
        [Fact]
        public void PushRegistersTheTokenAndActsOnceOnAlertAndLogoutMessages()
        {
            Harness.SignedIn();
            // After sign-in the token must already exist and be copied into the "TokenValue"
            // setting, the user's PushNotificationID and an "Android" device type.
            string strToken = App.CurrentUserInfo.DeviceToken;
            Assert.False(string.IsNullOrEmpty(strToken));
            Assert.Equal(strToken, AppSettings.ReturnSettingValue("TokenValue"));
            Assert.Equal(strToken, App.CurrentUserInfo.PushNotificationID);
            Assert.Equal("Android", App.CurrentUserInfo.DeviceType);

            // strAlert is built once and kept, so its message id stays the same for both runs
            // below.
            string strAlert = Push(ePushMessageType.AlertPopup, "", "", "Call the office");
            string strScreen = Harness.Run(strAlert);
            Assert.Contains("[alert] Server Alert: Call the office [OK]", strScreen);
            // The OK answer closes the popup, and replaying the same payload shows no new alert
            // because its id has already been seen.
            strScreen = Harness.Run("answer OK", strAlert);
            Assert.DoesNotContain("[alert]", strScreen);

            // A logout message carrying the SHA-512 hash of this device's own token leaves the
            // user on MainViewPage.
            strScreen = Harness.Run(Push(ePushMessageType.DeviceLogout, "tech@example.com", EvdaViaCryptoFunctions.SHA512String(strToken), ""));
            Assert.Contains("[page] MainViewPage", strScreen);

            // A logout message for the same user whose hash matches a different token returns to
            // LoginPage with a "Logged Out" alert.
            strScreen = Harness.Run(Push(ePushMessageType.DeviceLogout, "tech@example.com", EvdaViaCryptoFunctions.SHA512String("another device"), ""));
            Assert.Contains("[page] LoginPage", strScreen);
            Assert.Contains("[alert] Logged Out: ", strScreen);
            // After the alert is answered, the login page's Settings link still opens the Settings
            // and Licensing tabs.
            Assert.Contains("[tabs] *Settings* | Licensing", Harness.Run("answer OK", "tap Settings"));
        }

        [Fact]
        public void MessagesKeepQuotedDataAndTokensAreHashedToHex()
        {
            // In the C# source, \\\\ becomes \\ in the JSON text, which parses to one backslash,
            // and the test expects each |%| to become a double quote, giving: Say "hi" \ bye.
            SwMobilePushMessage message = new SwMobilePushMessage(JObject.Parse("{\"type\":\"msg\",\"data\":\"Say |%|hi|%| \\\\ bye\"}"), DeviceType.Android);
            Assert.Equal("Say \"hi\" \\ bye", message.MsgData);
            // The same text must come back unchanged from the Android "data" field, the iOS
            // aps.alert.body field, and a message rebuilt from its database-storage form.
            Assert.Equal(message.MsgData, message.BuildAsOutboundMessage(DeviceType.Android).Value<string>("data"));
            Assert.Equal(message.MsgData, message.BuildAsOutboundMessage(DeviceType.iOS)["aps"]["alert"].Value<string>("body"));
            Assert.Equal(message.MsgData, new SwMobilePushMessage("token", message.BuildForDatabaseStorage()).MsgData);

            // SHA-512 gives 64 bytes, so the expected lowercase hex string is 128 characters long.
            Assert.Equal("ddaf35a193617abacc417349ae20413112e6fa4e89a97ea20a9eeee64b55d39a2192992a274fc1a836ba3c23a3feebbd454d4423643ce80e2a9ac94fa54ca49f", EvdaViaCryptoFunctions.SHA512String("abc"));
        }

        /// <summary>
        /// The console command that delivers the message as the Android push service would, with a new
        /// message id (the listener remembers the ids it has seen).
        /// </summary>
        private static string Push(ePushMessageType type, string strUser, string strDeviceToken, string strData)
        {
            // The token argument is passed through as given, so callers hash it themselves to
            // match what the app compares against.
            SwMobilePushMessage message = new SwMobilePushMessage { MsgType = type, UserID = strUser, DeviceToken = strDeviceToken, MsgData = strData };
            JObject values = message.BuildAsOutboundMessage(DeviceType.Android);
            // Without a new id here, the listener would treat every later push after the first as
            // a repeat.
            values["google.message_id"] = Guid.NewGuid().ToString("N");
            // Formatting.None keeps the JSON on one line so the whole payload stays a single
            // console command.
            return "push " + values.ToString(Formatting.None);
        }
    }
}
