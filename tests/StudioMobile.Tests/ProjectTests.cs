using System.IO;
using System.Linq;
using StudioMobile.ConsoleHost;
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
            Assert.InRange(intAlpha, 0, strScreen.IndexOf("[cell] Beta Plaza | Type: Service | Status: Closed | Job/Quote: Quote"));

            strScreen = Harness.Run("tap Alpha Tower");
            Assert.Contains("[page] NodeBrowser\n[label] Root\n[label] Alpha Tower\n[image #1]\n[label] Network\n[image #2]\n", strScreen);
            strScreen = Harness.Run("tap Alpha Tower");
            Assert.Contains("[label] Root\n[label] /\n[label] Alpha Tower\n[label] Building A\n[image #1]\n", strScreen);

            strScreen = Harness.Run("tap #1");
            Assert.Contains("[sheet] Select an Action [View Files] [View Properties] [Cancel]", strScreen);
            string strFiles = Harness.Run("answer View Files");
            Assert.Contains("[page] ProjectFileBrowser: Files", strFiles);
            int intDrawing = strFiles.IndexOf("[cell] drawing.pdf | Size: 5 bytes | Properties: 1 | Modified: ");
            Assert.InRange(intDrawing, 0, strFiles.IndexOf("[cell] missing.txt | Size: 10 bytes | Modified: "));

            strScreen = Harness.Run("tap drawing.pdf");
            Assert.Contains("[sheet] Select an Action [View] [Download] [Properties] [Cancel]", strScreen);
            strScreen = Harness.Run("answer Download");
            Assert.Contains("[alert] File Download: The file drawing.pdf was downloaded. [OK]", strScreen);
            Assert.Equal(new byte[] { 0x25, 0x50, 0x44, 0x46, 0x2D }, File.ReadAllBytes(Path.Combine(ConsolePlatform.DataFolder, "Files", "drawing.pdf")));

            // The list shows each file's date as the server gives it.
            Assert.Contains("[cell] drawing.pdf | Size: 5 bytes | Properties: 1 | Modified: 1/5/2026 10:00 AM", strFiles);
        }

        [Fact]
        public void SearchCrumbsAndAFileTheServerCannotFind()
        {
            Harness.SignedIn();
            string strScreen = Harness.Run("tap Projects", "type srchProjectFile zzz", "tap Search");
            Assert.DoesNotContain("[cell]", strScreen);
            strScreen = Harness.Run("type srchProjectFile Beta", "tap Search");
            Assert.Contains("[cell] Beta Plaza", strScreen);
            Assert.DoesNotContain("Alpha Tower", strScreen);

            strScreen = Harness.Run("type srchProjectFile", "tap Search", "tap Alpha Tower", "tap Alpha Tower", "tap Building A");
            Assert.Contains("[label] Root\n[label] /\n[label] Alpha Tower\n[label] /\n[label] Building A\n[label] Floor 1\n", strScreen);
            strScreen = Harness.Run("tap Alpha Tower");
            Assert.Contains("[label] Root\n[label] /\n[label] Alpha Tower\n[label] Building A\n", strScreen);
            strScreen = Harness.Run("tap Root");
            Assert.Contains("[label] Root\n[label] Alpha Tower\n[image #1]\n[label] Network\n", strScreen);

            strScreen = Harness.Run("tap Alpha Tower", "tap #1", "answer View Files", "tap missing.txt", "answer Download");
            Assert.Contains("[alert] File Download: The file missing.txt could not be downloaded. [OK]", strScreen);
            Assert.False(File.Exists(Path.Combine(ConsolePlatform.DataFolder, "Files", "missing.txt")));
            ErrorItem error = ErrorItem.GetAllRecords().Single();
            Assert.Contains("The server cannot find the file 'missing.txt'.", error.ErrorInformation);
            Assert.Equal("missing.txt", error.ErrorExtraData);
        }
    }
}
