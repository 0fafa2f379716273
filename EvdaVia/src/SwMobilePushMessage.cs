/*
 * Models a push notification as a type code, user id, device token and data text, converting
 * between that model and JSON. Inbound payloads come through the JObject constructor, which
 * unwraps the iOS CustomData envelope, while stored rows come through the string constructor.
 * Outbound JSON and storage text come from BuildAsOutboundMessage and BuildForDatabaseStorage,
 * which share one carrier layout. Type codes map both ways through the two static switch methods,
 * with Message as the fallback.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PushNotification.Plugin.Abstractions;
using System;

namespace EvdaVia
{
    public class SwMobilePushMessage
    {
        public ePushMessageType MsgType { get; set; }
        public string DeviceToken { get; set; }
        public string UserID { get; set; }
        public string MsgData { get; set; }
        public DateTime ReceivedAt { get; }

        public SwMobilePushMessage()
        {
            MsgType = ePushMessageType.Message;
            UserID = string.Empty;
            DeviceToken = string.Empty;
            MsgData = string.Empty;
            // ReceivedAt is get-only, so only constructors can set it; it records the UTC
            // construction time.
            ReceivedAt = DateTime.UtcNow;
        }

        public SwMobilePushMessage(JObject values, DeviceType type)
            : this()
        {
            if (type == DeviceType.iOS)
            {
                // Apple payloads carry the message information at the top level in a key named CustomData
                if (values.Value<JObject>("CustomData") != null)
                {
                    values = values.Value<JObject>("CustomData");
                }
                else
                {
                    // An iOS payload without CustomData keeps the defaults from this(): Message
                    // type and empty strings.
                    return;
                }
            }

            MsgType = GetPushMessageTypeFromString(ReturnValue(values, "type"));
            UserID = ReturnValue(values, "userid");
            DeviceToken = ReturnValue(values, "devtoken");
            // Each |%| in the data becomes a double quote.
            MsgData = ReturnValue(values, "data").Replace("|%|", "\"");

            ReceivedAt = DateTime.UtcNow;
        }

        // called for the job worker
        public SwMobilePushMessage(string strDeviceToken, string strDBFieldText)
            : this()
        {
            // This path reads the keys directly rather than through ReturnValue, and takes the
            // device token from the argument instead of any devtoken stored in the text.
            JObject jsonCarrier = JObject.Parse(strDBFieldText);

            MsgType = GetPushMessageTypeFromString(jsonCarrier.Value<string>("type"));
            UserID = jsonCarrier.Value<string>("userid");
            DeviceToken = strDeviceToken;
            MsgData = jsonCarrier.Value<string>("data");
        }

        public JObject BuildAsOutboundMessage(DeviceType type)
        {
            // Fields left empty are omitted; only data goes through JsonConvert.ToString for
            // quoting and escaping, while userid and devtoken are inserted verbatim between
            // quotes. Example: DataAlert, user "7", no token and data "x" give
            // {"type":"dat","userid":"7","data":"x"}.
            string strCarrier = $"{{\"type\":\"{GetPushMessageStringFromType(MsgType)}\"";
            // In some cases, the request may not need all the info
            if (UserID != string.Empty)
                strCarrier += $",\"userid\":\"{UserID}\"";
            if (DeviceToken != string.Empty)
                strCarrier += $",\"devtoken\":\"{DeviceToken}\"";
            if (MsgData != string.Empty)
                strCarrier += $",\"data\":{JsonConvert.ToString(MsgData)}";
            strCarrier += "}";

            // For iOS the carrier is nested under CustomData, the key the inbound constructor
            // looks for, beside an aps block that always sets content-available and adds an alert
            // body only for the Message type.
            if (type == DeviceType.iOS)
            {
                if (MsgType == ePushMessageType.Message)
                    strCarrier = $"{{\"aps\":{{\"alert\":{{\"body\":{JsonConvert.ToString(MsgData)}}}, \"content-available\":1}},\"CustomData\":{strCarrier}}}";
                else
                    strCarrier = $"{{\"aps\":{{\"content-available\":1}},\"CustomData\":{strCarrier}}}";
            }

            return JObject.Parse(strCarrier);
        }

        public string BuildForDatabaseStorage()
        {
            // Same carrier as the non-iOS outbound message, returned as text for the string
            // constructor to parse later.
            string strCarrier = $"{{\"type\":\"{GetPushMessageStringFromType(MsgType)}\"";
            // In some cases, the request may not need all the info
            if (UserID != string.Empty)
                strCarrier += $",\"userid\":\"{UserID}\"";
            if (DeviceToken != string.Empty)
                strCarrier += $",\"devtoken\":\"{DeviceToken}\"";
            if (MsgData != string.Empty)
                strCarrier += $",\"data\":{JsonConvert.ToString(MsgData)}";
            strCarrier += "}";

            return strCarrier;
        }

        private string ReturnValue(JObject values, string valueName)
        {
            try
            {
                // A missing key gives an empty string, and a value that cannot be read as a string
                // makes Value<string> throw, which also ends in an empty string.
                return values.Value<string>(valueName) ?? string.Empty;
            }
            catch (Exception)
            { }
            return string.Empty;
        }

        public static ePushMessageType GetPushMessageTypeFromString(string strType)
        {
            // Matching ignores case and surrounding spaces; any unknown code, including "msg",
            // maps to Message.
            switch (strType.ToUpper().Trim())
            {
                case "DAT":
                    return ePushMessageType.DataAlert;
                case "LIC":
                    return ePushMessageType.LicenseIssue;
                case "OUT":
                    return ePushMessageType.DeviceLogout;
                case "POP":
                    return ePushMessageType.AlertPopup;
                default:
                    return ePushMessageType.Message;
            }
        }

        public static string GetPushMessageStringFromType(ePushMessageType eType)
        {
            // Codes are lowercase, and each maps back to the same type through
            // GetPushMessageTypeFromString.
            switch (eType)
            {
                case ePushMessageType.DataAlert:
                    return "dat";
                case ePushMessageType.LicenseIssue:
                    return "lic";
                case ePushMessageType.DeviceLogout:
                    return "out";
                case ePushMessageType.AlertPopup:
                    return "pop";
                default:
                    return "msg";
            }
        }
    }
}
