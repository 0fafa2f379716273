using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using EvdaVia.MobileWebService;
using Microsoft.Data.Sqlite;
using MobileWebService;
using StudioMobile;
using StudioMobile.ConsoleHost;
using StudioMobile.Helpers;
using StudioMobile.Models;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace StudioMobile.Tests
{
    /// <summary>
    /// Starts the app on the console's stand-in platform, each time with a new data folder, against
    /// one stand-in web service for the whole run (its certificate is the file SSL_CERT_FILE names).
    /// </summary>
    public static class Harness
    {
        private static readonly Lazy<int> stubPort = new Lazy<int>(StartStub);

        public static int StubPort => stubPort.Value;

        public static string StubDatabase { get; private set; }

        private static int StartStub()
        {
            string strCertificate = Environment.GetEnvironmentVariable("SSL_CERT_FILE");
            Assert.False(string.IsNullOrEmpty(strCertificate), "Run the tests as the README says: SSL_CERT_FILE names the stub's certificate.");
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int intPort = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            StubDatabase = Path.Combine(NewFolder(), "stub.db");
            StubServer.Start(intPort, StubDatabase, strCertificate, new[] { "schema.sql", "TestData.sql" }.Select(f => Path.Combine(AppContext.BaseDirectory, f)));
            return intPort;
        }

        private static string NewFolder()
        {
            string strFolder = Path.Combine(Path.GetTempPath(), "StudioMobile.Tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(strFolder);
            return strFolder;
        }

        /// <summary>
        /// The settings that point the app at the stand-in web service.
        /// </summary>
        public static Dictionary<string, string> WebService => new Dictionary<string, string>
        {
            ["WebSvcAddress"] = "localhost",
            ["WebSvcPort"] = StubPort.ToString(),
            ["CustomerAccountNumber"] = "1"
        };

        /// <summary>
        /// The web service settings and the licence fields a licensed device holds.
        /// </summary>
        public static Dictionary<string, string> Licensed(string strModules = @"Schedule\nProjects\nEquipment")
        {
            Dictionary<string, string> settings = WebService;
            settings["LicenseValidated"] = "True";
            settings["LicenseUserName"] = "Terry Tech";
            settings["LicenseUserEmail"] = "tech@example.com";
            settings["LicenseAcctNum"] = "7";
            settings["LicenseExpires"] = "2030-01-01";
            settings["LicenseModules"] = strModules;
            return settings;
        }

        /// <summary>
        /// Starts a new App with a new data folder holding the given settings; returns the screen.
        /// </summary>
        public static string Start(Dictionary<string, string> settings = null)
        {
            ConsolePlatform.Init();
            ConsolePlatform.DataFolder = NewFolder();
            ConsolePlatform.Errors.Clear();
            ConsolePlatform.DeviceLog.Clear();
            foreach (KeyValuePair<string, string> setting in settings ?? new Dictionary<string, string>())
            {
                AppSettings.InsertOrUpdateRecord(setting.Key, setting.Value);
            }
            GlobalFunctions.IsDeveloper = false;
            App.CurrentUserInfo = new SwQtMobileDeviceInfo();
            App.CurrentLicenseInfo = new SwQtMobileLicenseInformation();
            App.CurrentAppInfo = new AppInfo();
            App.CurrentData = new DataCollection();
            App.Permissions = new AppPermissions();
            return ConsolePlatform.StartApp();
        }

        /// <summary>
        /// A licensed device signed in as user 1: what LoginPage sets after a successful login,
        /// then MainViewPage in a navigation page. Returns the main menu.
        /// </summary>
        public static string SignedIn(string strModules = @"Schedule\nProjects\nEquipment")
        {
            Start(Licensed(strModules));
            App.Permissions.BuildFromLicense(App.CurrentLicenseInfo);
            App.CurrentUserInfo.UserID = 1;
            App.CurrentUserInfo.Username = "tech@example.com";
            Application.Current.MainPage = new SwNavigationPage(new MainViewPage());
            ConsolePlatform.Pump();
            return ConsolePlatform.Screen();
        }

        /// <summary>
        /// Runs console commands in turn and returns the last screen.
        /// </summary>
        public static string Run(params string[] commands)
        {
            string strScreen = null;
            foreach (string strCommand in commands)
            {
                strScreen = ConsolePlatform.Execute(strCommand);
                Assert.DoesNotContain("[error]", strScreen);
            }
            return strScreen;
        }

        /// <summary>
        /// Runs a statement against the stand-in web service's database; returns the first value.
        /// </summary>
        public static object StubSql(string sql, params object[] values)
        {
            Assert.NotEqual(0, StubPort);
            using (SqliteConnection conn = new SqliteConnection("Data Source=" + StubDatabase + ";Pooling=False"))
            {
                conn.Open();
                SqliteCommand cmd = conn.CreateCommand();
                cmd.CommandText = sql;
                for (int i = 0; i < values.Length; i++)
                {
                    cmd.Parameters.AddWithValue("$p" + i, values[i]);
                }
                return cmd.ExecuteScalar();
            }
        }
    }
}
