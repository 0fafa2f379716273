using System.Runtime.Serialization;

namespace EvdaVia.MobileWebService
{
    /// <summary>
    /// The licence a device holds, as the licence server gives it.
    /// </summary>
    [DataContract]
    public class SwQtMobileLicenseInformation
    {
        [DataMember]
        public string UserName { get; set; } = string.Empty;
        [DataMember]
        public string EmailAddress { get; set; } = string.Empty;
        [DataMember]
        public string AccountNumber { get; set; } = string.Empty;
        [DataMember]
        public string DeviceID { get; set; } = string.Empty;
        [DataMember]
        public string DeviceName { get; set; } = string.Empty;
        [DataMember]
        public string LicenseData { get; set; } = string.Empty;
        [DataMember]
        public string LastGiveBackCode { get; set; } = string.Empty;
        [DataMember]
        public string ExpiresOn { get; set; } = string.Empty;
        /// <summary>
        /// The licensed module names, separated by a literal \n.
        /// </summary>
        [DataMember]
        public string Modules { get; set; } = string.Empty;
        [DataMember]
        public bool IsValidated { get; set; }
        [DataMember]
        public SwQtMobileErrorMessage DetailedErrorMessage { get; set; } = new SwQtMobileErrorMessage();
    }

    /// <summary>
    /// What a device sends to register a licence.
    /// </summary>
    [DataContract]
    public class SwQtMobileLicenseRequest
    {
        [DataMember]
        public string EmailAddress { get; set; } = string.Empty;
        [DataMember]
        public string Password { get; set; } = string.Empty;
        [DataMember]
        public string Passcode { get; set; } = string.Empty;
        [DataMember]
        public string DeviceID { get; set; } = string.Empty;
        [DataMember]
        public string DeviceName { get; set; } = string.Empty;
    }

    /// <summary>
    /// The answer to a sign-in.
    /// </summary>
    [DataContract]
    public class SwQtMobileGlobalLoginResponse
    {
        [DataMember]
        public bool IsAuthorized { get; set; }
        [DataMember]
        public int UserID { get; set; }
    }

    /// <summary>
    /// The answer to a sign-in that also checks the device's licence.
    /// </summary>
    [DataContract]
    public class SwQtMobileLoginLicenseResponse
    {
        public SwQtMobileLoginLicenseResponse(SwQtMobileLicenseInformation licenseInfo)
        {
            LicenseInformation = licenseInfo;
        }

        [DataMember]
        public SwQtMobileGlobalLoginResponse LoginResponse { get; set; }
        [DataMember]
        public SwQtMobileLicenseInformation LicenseInformation { get; set; }
        [DataMember]
        public SwQtMobileErrorMessage DetailedErrorMessage { get; set; } = new SwQtMobileErrorMessage();
    }
}
