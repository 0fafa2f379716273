using System;
using System.Runtime.Serialization;

namespace EvdaVia.MobileWebService
{
    /// <summary>
    /// The device, its user and the user's options, sent with licence calls and error reports.
    /// </summary>
    [DataContract]
    public class SwQtMobileDeviceInfo
    {
        [DataMember]
        public string CustomerAccountNumber { get; set; } = string.Empty;
        [DataMember]
        public int UserID { get; set; }
        [DataMember]
        public string Username { get; set; } = string.Empty;
        [DataMember]
        public string DeviceID { get; set; } = string.Empty;
        [DataMember]
        public string DeviceName { get; set; } = string.Empty;
        [DataMember]
        public string DeviceType { get; set; } = string.Empty;
        [DataMember]
        public string DeviceToken { get; set; } = string.Empty;
        [DataMember]
        public string PushNotificationID { get; set; } = string.Empty;
        [DataMember]
        public string SystemVersion { get; set; } = string.Empty;
        [DataMember]
        public string AppVersion { get; set; } = string.Empty;
        [DataMember]
        public bool StylizedNodes { get; set; }
        [DataMember]
        public bool ShowSystemProperties { get; set; }

        /// <summary>
        /// The account number as a number, 0 when it is empty or not a number.
        /// </summary>
        public int CustomerAccountNumberInt()
        {
            int intAccount;
            return int.TryParse(CustomerAccountNumber, out intAccount) ? intAccount : 0;
        }

        /// <summary>
        /// The device and user fields as text, one per line or separated by commas.
        /// </summary>
        public string ToString(bool blnMultiLine)
        {
            return string.Join(blnMultiLine ? Environment.NewLine : ", ",
                $"Account: {CustomerAccountNumber}", $"User: {UserID} {Username}", $"Device: {DeviceID} {DeviceName}",
                $"Type: {DeviceType} {SystemVersion}", $"App Version: {AppVersion}", $"Push ID: {PushNotificationID}");
        }
    }
}
