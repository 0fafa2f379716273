/*
 * Signs in with chosen licence modules and checks which main menu entries appear, the groups and
 * users loaded at sign-in, and that each entry opens its page. The second test switches a module
 * off in the test web service's database. It restores the setting in a finally block, because that
 * one database serves the whole test run.
 */
using System.Linq;
using StudioMobile.Models;
using Xunit;

namespace StudioMobile.Tests
{
    /// <summary>
    /// Job 7: the main menu with its user and group list and module permissions.
    /// </summary>
    public class MainMenuTests
    {
        [Fact]
        public void MainMenuListsTheLicensedModulesAndOpensEachEntry()
        {
            // Only Schedule and Projects are licensed, so Equipment is missing while Settings
            // still shows.
            string strScreen = Harness.SignedIn(@"Schedule\nProjects");
            Assert.Contains("[cell] Schedule |", strScreen);
            Assert.Contains("[cell] Projects |", strScreen);
            Assert.Contains("[cell] Settings |", strScreen);
            Assert.DoesNotContain("Tz Form Test", strScreen);
            Assert.DoesNotContain("Equipment", strScreen);
            Assert.DoesNotContain("Debug Logs", strScreen);
            Assert.True(App.Permissions.CanViewSchedule && App.Permissions.CanViewProjects);
            // Both lists are expected in display-name order.
            Assert.Equal(new[] { "Admin", "Field Team" }, App.CurrentAppInfo.AvailableGroupList.Select(g => g.DisplayName));
            Assert.Equal(new[] { "Alex Office", "Sam Helper", "Terry Tech" }, App.CurrentAppInfo.AvailableUserList.Select(u => u.DisplayName));
            // User 1 is in two groups; they are sorted before comparing so their order does not
            // matter.
            Assert.Equal(new long[] { 10, 11 }, App.CurrentAppInfo.AvailableUserList.Single(u => u.UserID == 1).GroupIDs.OrderBy(g => g));

            Assert.Contains("[tabs] *Settings* | Licensing", Harness.Run("tap Settings"));
            Assert.Contains("[page] ProjectFileBrowser: Projects", Harness.Run("back", "tap Projects"));
            Assert.Contains("[page] DailyWeeklyViewPage: Weekly View", Harness.Run("back", "tap Schedule"));

            // Four taps on the studio image turn on developer mode, which adds the Debug Logs and
            // Tz Form Test entries.
            strScreen = Harness.Run("back", "tap imgStudio", "tap imgStudio", "tap imgStudio", "tap imgStudio");
            Assert.Contains("Developer Mode Enabled", strScreen);
            Assert.Contains("[cell] Debug Logs |", strScreen);
            Assert.Contains("[page] TzFormTest: Tz Form Test", Harness.Run("answer OK", "tap Tz Form Test"));
        }

        [Fact]
        public void AModuleTheServerSwitchesOffAnswersWithTheNoPermissionAlert()
        {
            // Changes data the whole run shares. The finally block puts it back so that later
            // tests still see Equipment enabled.
            Harness.StubSql("UPDATE SwQtConstants SET Value = 'False' WHERE FieldName = 'MobileEnableEquipment'");
            try
            {
                Harness.SignedIn();
                string strScreen = Harness.Run("tap Equipment");
                Assert.Contains("[alert] No Permission: You do not have permission to access Equipment", strScreen);
                // The server flag wins over the licence, which does list Equipment in this test.
                Assert.False(App.Permissions.CanViewEquipment);
            }
            finally
            {
                Harness.StubSql("UPDATE SwQtConstants SET Value = 'True' WHERE FieldName = 'MobileEnableEquipment'");
            }
        }
    }
}
