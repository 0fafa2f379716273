/*
 * Walks the Projects module from the project list through the node tree to a node's files,
 * including downloads, search and breadcrumbs, and checks the screen text at each step. The node
 * page shows a trail of crumb labels above the current node's children. Numbered image markers
 * such as #1 are the buttons that open an action sheet. Downloads land in the Files folder of the
 * data folder, and a failed download is logged as an ErrorItem.
 */
using System;
using System.IO;
using System.Linq;
using StudioMobile.ConsoleHost;
using Xamarin.Forms;
using StudioMobile.Models;
using Xunit;

namespace StudioMobile.Tests
{
    /// <summary>
    /// Job 9: projects (project list, node browser, node files and properties).
    /// </summary>
    public class ProjectTests
    {
        [Fact]
        public void ProjectListLeadsThroughTheNodeTreeToADownloadedFile()
        {
            Harness.SignedIn();
            string strScreen = Harness.Run("tap Projects");
            Assert.Contains("[page] ProjectFileBrowser: Projects", strScreen);
            int intAlpha = strScreen.IndexOf("[cell] Alpha Tower | Type: Design | Status: Open | Job/Quote: Job");
            // Alpha Tower must come before Beta Plaza. InRange also fails if Alpha Tower is
            // missing, because IndexOf then returns -1.
            Assert.InRange(intAlpha, 0, strScreen.IndexOf("[cell] Beta Plaza | Type: Service | Status: Closed | Job/Quote: Quote"));

            strScreen = Harness.Run("tap Alpha Tower");
            // Opening the project lists its top nodes, each followed by its numbered button.
            Assert.Contains("[page] NodeBrowser\n[label] Root\n[label] Alpha Tower\n[image #1]\n[label] Network\n[image #2]\n", strScreen);
            strScreen = Harness.Run("tap Alpha Tower");
            // Tapping the node descends one level: the crumbs become Root / Alpha Tower, and its
            // child Building A is listed.
            Assert.Contains("[label] Root\n[label] /\n[label] Alpha Tower\n[label] Building A\n[image #1]\n", strScreen);

            strScreen = Harness.Run("tap #1");
            // A node's button offers its files or its properties.
            Assert.Contains("[sheet] Select an Action [View Files] [View Properties] [Cancel]", strScreen);
            string strFiles = Harness.Run("answer View Files");
            Assert.Contains("[page] ProjectFileBrowser: Files", strFiles);
            int intDrawing = strFiles.IndexOf("[label] drawing.pdf\n[label] Size: 5 bytes\n[label] Properties: 1\n[label] Modified: ");
            // drawing.pdf is listed before missing.txt, and only drawing.pdf shows a properties
            // count.
            Assert.InRange(intDrawing, 0, strFiles.IndexOf("[label] missing.txt\n[label] Size: 10 bytes\n[label] Modified: "));

            // Each file's menu button opens the same actions as tapping the file.
            strScreen = Harness.Run("tap #1");
            Assert.Contains("[sheet] Select an Action [View] [Download] [Properties] [Cancel]", strScreen);
            strScreen = Harness.Run("answer Cancel", "tap drawing.pdf");
            Assert.Contains("[sheet] Select an Action [View] [Download] [Properties] [Cancel]", strScreen);
            strScreen = Harness.Run("answer Download");
            Assert.Contains("[alert] File Download: The file drawing.pdf was downloaded. [OK]", strScreen);
            // The downloaded file must hold exactly the five expected bytes.
            Assert.Equal(new byte[] { 0x25, 0x50, 0x44, 0x46, 0x2D }, File.ReadAllBytes(Path.Combine(ConsolePlatform.DataFolder, "Files", "drawing.pdf")));

            // The list shows each file's date as the server gives it.
            Assert.Contains("[label] drawing.pdf\n[label] Size: 5 bytes\n[label] Properties: 1\n[label] Modified: 1/5/2026 10:00 AM", strFiles);
        }

        [Fact]
        public void SearchCrumbsAndAFileTheServerCannotFind()
        {
            Harness.SignedIn();
            // A search that matches nothing leaves no project rows.
            string strScreen = Harness.Run("tap Projects", "type srchProjectFile zzz", "tap Search");
            Assert.DoesNotContain("[cell]", strScreen);
            strScreen = Harness.Run("type srchProjectFile Beta", "tap Search");
            Assert.Contains("[cell] Beta Plaza", strScreen);
            Assert.DoesNotContain("Alpha Tower", strScreen);

            // Typing nothing clears the search so that all projects return, then the test descends
            // three levels.
            strScreen = Harness.Run("type srchProjectFile", "tap Search", "tap Alpha Tower", "tap Alpha Tower", "tap Building A");
            Assert.Contains("[label] Root\n[label] /\n[label] Alpha Tower\n[label] /\n[label] Building A\n[label] Floor 1\n", strScreen);
            // Tapping a crumb returns to that node, and the trail shortens to Root / Alpha Tower.
            strScreen = Harness.Run("tap Alpha Tower");
            Assert.Contains("[label] Root\n[label] /\n[label] Alpha Tower\n[label] Building A\n", strScreen);
            // Root returns to the top level, where the trail is just Root.
            strScreen = Harness.Run("tap Root");
            Assert.Contains("[label] Root\n[label] Alpha Tower\n[image #1]\n[label] Network\n", strScreen);

            // Quick taps on a node: each reload waits for the one before, so one set of crumbs and
            // rows is shown.
            SwNodeImageTextCell alpha = ((TableView)((Page)((NavigationPage)Application.Current.MainPage).CurrentPage).FindByName("tblNodeContents")).Root[0].OfType<SwNodeImageTextCell>().First();
            // The taps are made directly, with no pumping between them, so the reloads overlap.
            for (int intTap = 0; intTap < 5; intTap++)
            {
                alpha.ItemTapped(alpha, EventArgs.Empty);
            }
            ConsolePlatform.Pump();
            // Comparing the whole screen proves that no crumbs or rows were added twice.
            Assert.Equal("[page] NodeBrowser\n[label] Root\n[label] /\n[label] Alpha Tower\n[label] Building A\n[image #1]\n", ConsolePlatform.Screen());

            strScreen = Harness.Run("tap Alpha Tower", "tap #1", "answer View Files", "tap missing.txt", "answer Download");
            Assert.Contains("[alert] File Download: The file missing.txt could not be downloaded. [OK]", strScreen);
            // A failed download leaves no file behind.
            Assert.False(File.Exists(Path.Combine(ConsolePlatform.DataFolder, "Files", "missing.txt")));
            // Exactly one error is logged. It carries the server's message and has the file name
            // as its extra data.
            ErrorItem error = ErrorItem.GetAllRecords().Single();
            Assert.Contains("The server cannot find the file 'missing.txt'.", error.ErrorInformation);
            Assert.Equal("missing.txt", error.ErrorExtraData);
        }
    }
}
