/*
 * Checks the login page's prefill and refusal alerts, the developer-mode Debug Logs page, saved
 * password encryption and error logging. Each test runs on a freshly started app from Harness.
 * Alerts stay in the screen text until a later answer command dismisses them. Error logging is
 * checked on both sides: the local ErrorItem records and the MobileErrors table of the test web
 * service, which Harness.StubSql reads back.
 */
using System;
using System.Linq;
using EvdaVia;
using StudioMobile.ConsoleHost;
using StudioMobile.Helpers;
using StudioMobile.Models;
using Xamarin.Forms;
using Xunit;

namespace StudioMobile.Tests
{
    /// <summary>
    /// Jobs 4 to 6: Login, developer mode with Debug Logs, and error logging.
    /// </summary>
    public class LoginTests
    {
        /// <summary>
        /// Taken from the test web service's own operations, so the expected alert always matches
        /// what that service sends.
        /// </summary>
        private const string LicenceRefusal = MobileWebService.StubOperations.LicenceRefusal;

        [Fact]
        public void LoginPrefillsTheSavedSignInAndShowsEachRefusal()
        {
            System.Collections.Generic.Dictionary<string, string> settings = Harness.Licensed();
            settings["EmailAddress"] = "tech@example.com";
            // Saved passwords are stored encrypted, and the page must decrypt this one to prefill
            // the password entry.
            settings["Password"] = EvdaViaCryptoFunctions.EncryptData("wrong");
            string strScreen = Harness.Start(settings);
            Assert.Contains("[entry textEmailAddress] tech@example.com", strScreen);
            Assert.Equal("wrong", ((ContentPage)Application.Current.MainPage).FindByName<Entry>("textPassword").Text);

            // The saved wrong password is refused with the invalid-information alert, and the
            // loading overlay must be off again afterwards.
            strScreen = Harness.Run("tap Login");
            Assert.Contains("[alert] Invalid Information: The email address or password is not valid.", strScreen);
            Assert.False(ConsolePlatform.Phone.IsLoadingOverlayOn());

            // With the new password, sign-in gets past the credentials but the server refuses the
            // licence, and the app stays on LoginPage.
            strScreen = Harness.Run("answer OK", "type textPassword secret", "tap Login");
            Assert.Contains("[alert] Licensing: " + LicenceRefusal, strScreen);
            Assert.False(ConsolePlatform.Phone.IsLoadingOverlayOn());
            Assert.IsType<Views.Login.LoginPage>(Application.Current.MainPage);

            // A type command with no text clears the entry, and an empty email address gets its
            // own message.
            strScreen = Harness.Run("answer OK", "type textEmailAddress", "tap Login");
            Assert.Contains("[alert] Invalid Information: Please enter your email address.", strScreen);
        }

        [Fact]
        public void LoginNeedsTheWebServiceAndAPasswordItCanDecrypt()
        {
            System.Collections.Generic.Dictionary<string, string> settings = Harness.Licensed();
            // Without an address, the web service settings are incomplete.
            settings.Remove("WebSvcAddress");
            // A stored value that is not valid encrypted text must leave the password entry empty
            // instead of failing the start.
            settings["Password"] = "not encrypted";
            Harness.Start(settings);
            Assert.Equal("", ((ContentPage)Application.Current.MainPage).FindByName<Entry>("textPassword").Text);

            // Begins with answer OK to dismiss the alert already showing on the started app.
            string strScreen = Harness.Run("answer OK", "type textEmailAddress tech@example.com", "type textPassword secret", "tap Login");
            Assert.Contains("[alert] Invalid Information: The web service address, port or customer account number is not valid.", strScreen);
        }

        [Fact]
        public void SavedPasswordEncryptionRoundTrips()
        {
            string strEncrypted = EvdaViaCryptoFunctions.EncryptData("s3cret Pa55");
            Assert.NotEqual("s3cret Pa55", strEncrypted);
            Assert.Equal("s3cret Pa55", EvdaViaCryptoFunctions.DecryptData(strEncrypted));
            // A well-formed Base64 string that EncryptData never produced must throw rather than
            // return text.
            Assert.ThrowsAny<Exception>(() => EvdaViaCryptoFunctions.DecryptData(Convert.ToBase64String(new byte[16])));
        }

        [Fact]
        public void FourLogoTapsOpenDebugLogsWhichListsAndClearsTheErrors()
        {
            // Only the web service settings are given and no licence, so the app opens on the
            // login page.
            Harness.Start(Harness.WebService);
            GlobalFunctions.LogError("DebugLogTest", "Broken thing", "extra");
            ConsolePlatform.Pump();
            // Three taps are not enough; developer mode needs a fourth.
            string strScreen = Harness.Run("tap imgLogo", "tap imgLogo", "tap imgLogo");
            Assert.DoesNotContain("[label] Debug Logs", strScreen);

            strScreen = Harness.Run("tap imgLogo");
            Assert.Contains("Developer Mode Enabled", strScreen);
            strScreen = Harness.Run("answer OK", "tap Debug Logs");
            Assert.Contains("[page] DebugLogs", strScreen);
            Assert.Contains("Info: Broken thing", strScreen);
            // Opening the login page logs its own info entry, so the list holds more than the
            // error this test logged.
            Assert.Contains("Info: Login Page: Initialization", strScreen);

            strScreen = Harness.Run("tap Clear Logs");
            Assert.Contains("The error logs were cleared.", strScreen);
            Assert.DoesNotContain("Info: Broken thing", strScreen);
            // Clear Logs empties the stored records too, not just the list on screen.
            Assert.Empty(ErrorItem.GetAllRecords());

            strScreen = Harness.Run("answer OK", "tap Back");
            Assert.Contains("[page] LoginPage", strScreen);
        }

        [Fact]
        public void LoggedErrorsAreStoredAndSentToTheServer()
        {
            Harness.Start(Harness.WebService);
            GlobalFunctions.LogError("ErrorLogTest", "Something failed", "data 1");
            ConsolePlatform.Pump();
            ErrorItem error = ErrorItem.GetAllRecords().Single();
            Assert.Equal("data 1", error.ErrorExtraData);
            // The same ErrorId must appear on the server. SQLite returns COUNT as a 64-bit
            // integer, so the expected value is 1L.
            Assert.Equal(1L, Harness.StubSql("SELECT COUNT(*) FROM MobileErrors WHERE ErrorId = $p0 AND ErrorMessage = 'Something failed'", error.ErrorId));

            // Passing a page makes LogError show an alert first. The two counts show that the
            // error reaches the server only after the alert is answered.
            GlobalFunctions.LogError(Application.Current.MainPage, "ErrorLogTest", "Shown first");
            ConsolePlatform.Pump();
            Assert.Contains("[alert] ErrorLogTest: Shown first", ConsolePlatform.Screen());
            Assert.Equal(0L, Harness.StubSql("SELECT COUNT(*) FROM MobileErrors WHERE ErrorMessage = 'Shown first'"));
            Harness.Run("answer OK");
            Assert.Equal(1L, Harness.StubSql("SELECT COUNT(*) FROM MobileErrors WHERE ErrorMessage = 'Shown first'"));
        }
    }
}
