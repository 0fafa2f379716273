/*
 * Covers first start, the Settings tab and the Licensing tab through the console harness.
 * Harness.Start can seed stored settings, including a web service setup or a licensed device,
 * before launching. Assertions then read the screen text, the stored setting strings from
 * AppSettings, and the values ConsolePlatform.StartApp loads from them. Edited fields are stored
 * when the Settings tab is left, while a toggle is stored when it changes. The licence calls reach
 * a stub service that refuses them, and the tests check that a refusal leaves the stored licence
 * state unchanged.
 */
using StudioMobile.ConsoleHost;
using StudioMobile.Helpers;
using StudioMobile.Models;
using Xunit;

namespace StudioMobile.Tests
{
    /// <summary>
    /// Jobs 1 to 3: first start, Settings and Licensing.
    /// </summary>
    public class StartAndSettingsTests
    {
        [Fact]
        public void FirstStartStoresDefaultsAndShowsTheUnlicensedLogin()
        {
            // With no stored settings the app reports the missing web service info, stores the
            // default option values, and shows the unlicensed login.
            string strScreen = Harness.Start();

            Assert.Contains("[label] This device is not licensed.", strScreen);
            Assert.Contains("[label] Settings", strScreen);
            Assert.Contains("[alert] An Error Occurred: The web service information is missing", strScreen);
            Assert.Equal("False", AppSettings.ReturnSettingValue("StylizedNodes"));
            Assert.Equal("True", AppSettings.ReturnSettingValue("ShowSystemProperties"));
            Assert.Equal(GlobalFunctions.DefaultCalendarItemDisplay, AppSettings.ReturnSettingValue("CalendarItemDisplayFormat"));
            Assert.Equal(GlobalFunctions.DefaultCalendarFormat, App.CurrentAppInfo.CalendarDisplayFormat);
        }

        [Fact]
        public void OnlyAnOlderStoredDefaultCalendarFormatIsReplaced()
        {
            // A stored entry of type "DEF" (a default format, here version 1.5) is replaced by the
            // current default, both in memory and in storage.
            Harness.Start(new System.Collections.Generic.Dictionary<string, string> { ["CalendarItemDisplayFormat"] = "{\"type\":\"DEF\", \"ver\":1.5, \"fmt\":\"EventTitle\"}" });
            Assert.Equal(GlobalFunctions.DefaultCalendarFormat, App.CurrentAppInfo.CalendarDisplayFormat);
            Assert.Equal(GlobalFunctions.DefaultCalendarItemDisplay, AppSettings.ReturnSettingValue("CalendarItemDisplayFormat"));

            // A "USR" entry is the user's own format, so it is kept exactly as stored.
            Harness.Start(new System.Collections.Generic.Dictionary<string, string> { ["CalendarItemDisplayFormat"] = "{\"type\":\"USR\", \"ver\":1.0, \"fmt\":\"EventTitle|JobName\"}" });
            Assert.Equal("EventTitle|JobName", App.CurrentAppInfo.CalendarDisplayFormat);
        }

        [Fact]
        public void SettingsAreKeptWhenLeftAndLoadedAtTheNextStart()
        {
            Harness.Start();
            // "answer OK" closes the missing-web-service alert left by the start.
            string strScreen = Harness.Run("answer OK", "tap Settings");
            Assert.Contains("[tabs] *Settings* | Licensing", strScreen);
            Assert.Contains("[label] Version 1.0", strScreen);

            // Typed fields are not yet stored (WebSvcAddress is still empty), but the toggle is
            // stored as soon as it changes.
            Harness.Run("type Address: localhost", $"type Port: {Harness.StubPort}", "type Customer Account #: 1", "toggle Display nodes in boxes");
            Assert.Equal("True", AppSettings.ReturnSettingValue("StylizedNodes"));
            Assert.Equal("", AppSettings.ReturnSettingValue("WebSvcAddress"));

            // Leaving the Settings tab writes the typed values to storage.
            strScreen = Harness.Run("tap Licensing");
            Assert.Contains("[tabs] Settings | *Licensing*", strScreen);
            Assert.Equal("localhost", AppSettings.ReturnSettingValue("WebSvcAddress"));

            // With the address and port now set, returning to the login page raises no alert.
            strScreen = Harness.Run("tab Settings", "back");
            Assert.Contains("[page] LoginPage", strScreen);
            Assert.DoesNotContain("[alert]", strScreen);

            // A fresh start reads the stored strings back into the web service info, the account
            // number and the node style.
            ConsolePlatform.StartApp();
            Assert.Equal("localhost", GlobalFunctions.DataServiceInfo.WebServiceAddress);
            Assert.Equal(Harness.StubPort, GlobalFunctions.DataServiceInfo.WebServicePort);
            Assert.Equal(1, App.CurrentUserInfo.CustomerAccountNumberInt());
            Assert.True(App.CurrentUserInfo.StylizedNodes);
        }

        [Fact]
        public void APortThatIsNotANumberIsKeptAsTypedAndUsedAsNone()
        {
            Harness.Start(Harness.WebService);
            // The port text is stored exactly as typed, while the parsed port used for calls is 0.
            Harness.Run("tap Settings", "type Port: 5443.", "tab Licensing");
            Assert.Equal("5443.", AppSettings.ReturnSettingValue("WebSvcPort"));
            Assert.Equal(0, GlobalFunctions.DataServiceInfo.WebServicePort);

            // A lone "-" follows the same rule, and leaving Settings still succeeds.
            string strScreen = Harness.Run("tab Settings", "type Port: -", "back");
            Assert.Contains("[page] LoginPage", strScreen);
            Assert.Equal("-", AppSettings.ReturnSettingValue("WebSvcPort"));
            Assert.Equal(0, GlobalFunctions.DataServiceInfo.WebServicePort);
        }

        [Fact]
        public void RegisteringShowsTheServersRefusalAndStoresNothing()
        {
            Harness.Start();
            // Without a web service setup, registering is refused by the app itself before any
            // call is made.
            string strScreen = Harness.Run("answer OK", "tap Settings", "tab Licensing", "tap Register License");
            Assert.Contains("[alert] Invalid Information: The web service address, port or customer account number is not valid.", strScreen);

            Harness.Start(Harness.WebService);
            Harness.Run("tap Settings", "tab Licensing", "type Email: Tech@Example.com ", "type Password: secret");
            // The passcode entry shows the nine digits in groups of three separated by dashes.
            strScreen = Harness.Run("type Passcode: 123456789");
            Assert.Contains("[entry Passcode:] 123-456-789", strScreen);

            // The stub refuses registration, and the test checks that once the alert is answered
            // no progress indicator is left and LicenseValidated stays empty.
            strScreen = Harness.Run("tap Register License");
            Assert.Contains("[alert] An Error Occurred: " + MobileWebService.StubOperations.LicenceRefusal, strScreen);
            Assert.DoesNotContain("[progress]", Harness.Run("answer OK"));
            Assert.False(App.CurrentLicenseInfo.IsValidated);
            Assert.Equal("", AppSettings.ReturnSettingValue("LicenseValidated"));
        }

        [Fact]
        public void ALicensedDeviceShowsItsLicenceAndUpdateAndGiveBackAreRefused()
        {
            // Harness.Licensed seeds a validated licence, and its user, the "1-7" text and the
            // Equipment entry are all shown on the Licensing tab.
            Harness.Start(Harness.Licensed());
            string strScreen = Harness.Run("tap Settings", "tab Licensing");
            Assert.Contains("Terry Tech", strScreen);
            Assert.Contains("1-7", strScreen);
            Assert.Contains("Equipment", strScreen);

            strScreen = Harness.Run("tap Update License");
            Assert.Contains("[alert] An Error Occurred: " + MobileWebService.StubOperations.LicenceRefusal, strScreen);
            strScreen = Harness.Run("answer OK", "tap Give Back License");
            Assert.Contains("[alert] An Error Occurred: " + MobileWebService.StubOperations.LicenceRefusal, strScreen);
            // Both refusals leave the stored licence validated.
            Assert.True(App.CurrentLicenseInfo.IsValidated);
        }
    }
}
