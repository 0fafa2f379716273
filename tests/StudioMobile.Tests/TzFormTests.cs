/*
 * Checks that the Tz Form Test page turns the server's stored form into one screen row per
 * control. It also checks that when the form is missing the page shows the server's error and
 * stays empty. The test removes the form's row from the stub database to cause that error, and a
 * finally block puts the saved layout back so that later tests still find the form.
 */
using StudioMobile.ConsoleHost;
using Xunit;

namespace StudioMobile.Tests
{
    /// <summary>
    /// Job 11: the Tz Form Test page builds the server's form into rows.
    /// </summary>
    public class TzFormTests
    {
        [Fact]
        public void TzFormBuildsOneRowPerControlOrShowsTheServersError()
        {
            Harness.SignedIn();
            // Four taps on imgStudio raise an alert, and once it is answered the Tz Form Test
            // entry can be tapped.
            string strScreen = Harness.Run("tap imgStudio", "tap imgStudio", "tap imgStudio", "tap imgStudio", "answer OK", "tap Tz Form Test");
            Assert.Contains("[page] TzFormTest: Tz Form Test\n[entry Name] Pat\n[label] Kind\n[picker Kind] - (items: A | B | C)\n[switch] Done: on\n[button] Save\n[cell] Note\n", strScreen);

            // The saved layout is needed to restore the row below.
            object layout = Harness.StubSql("SELECT LayoutJson FROM TzForms WHERE FormName = 'SampleTestView'");
            Harness.StubSql("DELETE FROM TzForms WHERE FormName = 'SampleTestView'");
            try
            {
                // Going back and reopening forces the page to ask the server again, now with no
                // row for the form.
                strScreen = Harness.Run("back", "tap Tz Form Test");
                Assert.Contains("[alert] Error: Form 'SampleTestView' was not found. [OK]", strScreen);
                strScreen = Harness.Run("answer OK");
                Assert.Contains("[page] TzFormTest: Tz Form Test\n", strScreen);
                Assert.DoesNotContain("[entry", strScreen);
                // After the error the page must not be left showing a progress indicator.
                Assert.DoesNotContain("[progress]", strScreen);
            }
            finally
            {
                // $p0 is bound to the saved layout, and INSERT OR REPLACE restores the row whether
                // or not it exists.
                Harness.StubSql("INSERT OR REPLACE INTO TzForms (FormName, LayoutJson) VALUES ('SampleTestView', $p0)", layout);
            }
        }
    }
}
