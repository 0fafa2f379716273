namespace EvdaVia
{
    /// <summary>
    /// The kinds of push message exchanged with the mobile devices.
    /// </summary>
    public enum ePushMessageType
    {
        Message,
        DataAlert,
        LicenseIssue,
        DeviceLogout,
        AlertPopup
    }
}
