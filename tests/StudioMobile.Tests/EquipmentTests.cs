/*
 * Drives the Equipment page through console commands against the test web service, checking the
 * numbered list, the item info page and edit mode. Loading runs on worker threads, so each check
 * first waits with WaitFor until the expected text appears. Handlers on the equipment collection
 * and on the info page record MainThreadContext.IsMainThread for each change. The tests then
 * assert that every recorded update happened on the main thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using StudioMobile.ConsoleHost;
using Xamarin.Forms;
using Xunit;

namespace StudioMobile.Tests
{
    /// <summary>
    /// Job 10: equipment (service agreements, numbered equipment list, item info and edit mode).
    /// </summary>
    public class EquipmentTests
    {
        [Fact]
        public void EquipmentListIsNumberedAndAChildShowsItsInfoWithItsParentsCategories()
        {
            Harness.SignedIn();
            string strScreen = Harness.Run("tap Equipment");
            Assert.Contains("[picker spnServiceAgreement] - (items: Acme Service | Beta Service | Gamma Service)", strScreen);
            List<bool> changesOnMainThread = new List<bool>();
            // Subscribed before the agreement is picked, so every change made while the list loads
            // is recorded.
            App.CurrentData.EquipmentData.CollectionChanged += (s, e) => changesOnMainThread.Add(MainThreadContext.IsMainThread);

            Harness.Run("pick spnServiceAgreement Acme Service");
            // Row 2 is the last row expected, so waiting for it means the rows before it are
            // already on screen.
            strScreen = WaitFor("[row] 2 |");
            string[] rows = strScreen.Split('\n').Where(l => l.StartsWith("[row]")).ToArray();
            // Children are numbered parent.child, such as 1.1 and 1.2, and follow their parent
            // directly. Each row joins the categories, catalog types, tag and location.
            Assert.Equal(new[]
            {
                "[row] 1 | HVAC / AHU / Roof | Air / Handler | AHU-1  Roof",
                "[row] 1.1 | HVAC / AHU / Roof | Air / Handler | FAN-1  Roof",
                "[row] 1.2 | HVAC / AHU / Roof | Air / Handler | FLT-1  Roof",
                "[row] 2 | Plumbing / Boiler | Heat / Boiler | BLR-1  Basement"
            }, rows);
            Assert.NotEmpty(changesOnMainThread);
            // Every recorded change must have run on the main thread. The NotEmpty check above
            // keeps this from passing vacuously on an empty list.
            Assert.All(changesOnMainThread, Assert.True);

            strScreen = Harness.Run("tap 1.1");
            Assert.Contains("[page] EquipmentInfo: Item #1.1", strScreen);
            // The child shows its parent's categories. Only the first category cell carries the
            // caption, and the later levels follow without one.
            Assert.Contains("[cell] Category | HVAC\n[cell] AHU\n[cell] Roof\n", strScreen);
            Assert.Contains("[cell] Catalog/Type | Air\n[cell] Catalog/Type | Handler\n", strScreen);
            Assert.Contains("[cell] Part # | P-2\n[cell] Manufacturer | Baldor\n[cell] Tag | FAN-1\n[cell] Location | Roof\n[cell] Serial # | S-2\n[cell] Not Serviced | No\n", strScreen);
            // Info mode shows no entry fields; they appear only after Edit is tapped.
            Assert.DoesNotContain("[entry", strScreen);
        }

        [Fact]
        public void TopLevelItemsAreInNumberOrderAndAnAgreementWithoutAListShowsNone()
        {
            Harness.SignedIn();
            Harness.Run("tap Equipment", "pick spnServiceAgreement Beta Service");
            string strScreen = WaitFor("[row] 10 |");
            // The ten top-level rows must come in numeric order, so row 10 follows row 9 instead
            // of sorting after 1 as text would.
            Assert.Equal(Enumerable.Range(1, 10).Select(i => $"[row] {i} | T{i}"), strScreen.Split('\n').Where(l => l.StartsWith("[row]")));

            strScreen = Harness.Run("pick spnServiceAgreement Gamma Service");
            // An agreement with no equipment list leaves neither rows nor a progress line on
            // screen.
            Assert.DoesNotContain("[row]", strScreen);
            Assert.DoesNotContain("[progress]", strScreen);
        }

        [Fact]
        public void EditModeWritesTheChangedValuesIntoTheItem()
        {
            Harness.SignedIn();
            Harness.Run("tap Equipment", "pick spnServiceAgreement Acme Service");
            WaitFor("[row] 1.1 |");
            Harness.Run("tap 1.1");
            // Attached to the info page before Edit is tapped, so property changes on the way into
            // and out of edit mode are both checked for the main thread.
            List<bool> changesOnMainThread = new List<bool>();
            ((Page)((NavigationPage)Application.Current.MainPage).CurrentPage).PropertyChanged += (s, e) => changesOnMainThread.Add(MainThreadContext.IsMainThread);
            Harness.Run("tap Edit");
            // Edit mode is ready once the second category picker shows its items.
            string strScreen = WaitFor("(items: AHU | Fan)");
            Assert.Contains("[picker Category] HVAC (items: HVAC | Plumbing)\n[picker ] AHU (items: AHU | Fan)\n", strScreen);
            Assert.Contains("[entry Part #] P-2", strScreen);
            Assert.Contains("[switch] Not Serviced: off", strScreen);

            Harness.Run("pick Category Plumbing");
            // Picking a new first category clears the second picker's selection and refills it
            // with that category's items.
            WaitFor("[picker ] - (items: Boiler | Pump)");

            // The second tap on Edit leaves edit mode and writes the typed part number and the
            // toggled switch into the item.
            Harness.Run("type Part # P-22", "toggle Not Serviced", "tap Edit");
            strScreen = WaitFor("[cell] Part # | P-22");
            Assert.Contains("[cell] Not Serviced | Yes", strScreen);
            // Fields that were not edited keep their values.
            Assert.Contains("[cell] Manufacturer | Baldor", strScreen);
            Assert.NotEmpty(changesOnMainThread);
            Assert.All(changesOnMainThread, Assert.True);
        }

        /// <summary>
        /// The equipment page loads on worker threads the console does not wait for: pumps until the
        /// text is on the screen.
        /// </summary>
        private static string WaitFor(string strText)
        {
            // Gives up after thirty seconds, and the failure message names the missing text.
            Assert.True(ConsolePlatform.PumpUntil(() => ConsolePlatform.Screen().Contains(strText), TimeSpan.FromSeconds(30)), "not shown: " + strText);
            // One more Pump runs whatever was queued after the text appeared, so the returned
            // screen is settled.
            ConsolePlatform.Pump();
            return ConsolePlatform.Screen();
        }
    }
}
