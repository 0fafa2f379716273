/*
 * Checks the schedule screens through the console harness: the weekly view for one user or a team,
 * moving between weeks, the daily view, and an event's detail page with its dial, mail and map
 * links. Day turns a weekday offset into the heading text the harness prints, so the expected
 * cells follow the current week whenever the tests run. The remaining tests call ItemViewModel and
 * GlobalFunctions directly after ConsolePlatform.Init. They cover the copy constructor, how a
 * display-format list becomes calendar text lines, and how status codes map to background colours.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using StudioMobile.ConsoleHost;
using StudioMobile.Helpers;
using StudioMobile.Models;
using StudioMobile.ViewModels;
using Xamarin.Forms;
using Xunit;

namespace StudioMobile.Tests
{
    /// <summary>
    /// Job 8: the schedule's weekly and daily views and the event detail, and the rules they rest on.
    /// </summary>
    public class ScheduleTests
    {
        /// <summary>
        /// Counts from the Sunday that starts the current week. If today is a Wednesday (DayOfWeek
        /// 3), Day(1) is two days back, the Monday, and Day(8) is the Monday of next week. The
        /// "dddd M/d/yyyy" format prints the weekday name and a date without leading zeros, so the
        /// result depends on the current culture.
        /// </summary>
        private static string Day(int intDaysAfterSunday)
        {
            return DateTime.Today.AddDays(intDaysAfterSunday - (int)DateTime.Today.DayOfWeek).ToString("dddd M/d/yyyy");
        }

        [Fact]
        public void WeeklyViewShowsTheChosenUsersEventsByDayAndMovesByWeek()
        {
            Harness.SignedIn();
            // The picker starts on the signed-in user, and only that user's WO-1 shows, under its
            // Monday heading; WO-2 and WO-3 belong to other users or weeks.
            string strScreen = Harness.Run("tap Schedule");
            Assert.Contains("[picker spnSelectedUser] Terry Tech (items: Admin | Field Team | Alex Office | Sam Helper | Terry Tech)", strScreen);
            Assert.Contains($"[cell] {Day(1)}\n[cell] WO-1 [Service] | Acme | J-1 (TC1) | Alpha Tower", strScreen);
            Assert.DoesNotContain("WO-2", strScreen);
            Assert.DoesNotContain("WO-3", strScreen);

            // Next moves a whole week ahead, so Monday becomes Day(8), where WO-3 sits, and WO-1
            // drops out.
            strScreen = Harness.Run("tap imgBtnNext");
            Assert.Contains($"[cell] {Day(8)}\n[cell] WO-3 [Repair]", strScreen);
            Assert.DoesNotContain("WO-1", strScreen);

            // Team entries prefix each event with its employee's name, and the choice is stored at
            // once in "LastUserSelection".
            strScreen = Harness.Run("tap imgBtnPrevious", "pick spnSelectedUser Field Team");
            Assert.Contains("[cell] Terry Tech | WO-1 [Service]", strScreen);
            Assert.Contains($"[cell] {Day(3)}\n[cell] Sam Helper | WO-2 [Inspect]", strScreen);
            Assert.Equal("10", AppSettings.ReturnSettingValue("LastUserSelection"));

            // Restarting the app reads the stored selection back into LastManualUserSelected as a
            // number.
            ConsolePlatform.StartApp();
            Assert.Equal(10, App.CurrentAppInfo.LastManualUserSelected);
        }

        [Fact]
        public void EventDetailShowsItsFieldsAndItsLinksDialMailAndMap()
        {
            Harness.SignedIn();
            // Tapping a day heading in the weekly view opens the daily view for that day.
            string strScreen = Harness.Run("tap Schedule", $"tap {Day(1)}");
            Assert.Contains("[page] DailyWeeklyViewPage: Daily View", strScreen);

            strScreen = Harness.Run("tap WO-1 [Service]");
            // The detail page lists its rows in this order. A CALLBACK row is expected to be
            // absent for this event.
            Assert.Contains("[cell] EMERGENCY\n[cell] Employee: | Terry Tech\n[cell] Title: | Tune-up", strScreen);
            Assert.Contains("[cell] Task Code: | TC1", strScreen);
            Assert.DoesNotContain("CALLBACK", strScreen);

            // Dialing needs a Yes answer first, and the number sent to the dialer has only its
            // digits.
            Assert.Contains("[alert] Call Number: Call (800) 555-1234? [Yes] [No]", Harness.Run("tap (800) 555-1234"));
            Assert.Contains("[dialer] 8005551234", Harness.Run("answer Yes"));
            Assert.Contains("[open uri] mailto:dana@example.com", Harness.Run("tap dana@example.com"));
            // Here the map query holds only the street part of the address, with spaces written as
            // '+'.
            Assert.Contains("[open uri] geo:0,0?q=1+Main+St", Harness.Run("tap 1 Main St Springfield, IL 62701"));
        }

        [Fact]
        public void ACopiedEventKeepsItsCalendarState()
        {
            ConsolePlatform.Init();
            ItemViewModel item = new ItemViewModel { ShowOnCalendar = true, ShowItemUser = true };
            item.TextLines.Add(new CalendarTextLine("WO-1", new LineProperties()));

            // The copy must keep both calendar flags and the text lines, as the assertions below
            // show.
            ItemViewModel copy = new ItemViewModel(item);

            Assert.True(copy.ShowOnCalendar);
            Assert.True(copy.ShowItemUser);
            Assert.Equal("WO-1", copy.TextLines.Single().Text);
        }

        [Fact]
        public void CalendarTextLinesFollowTheDisplayFormat()
        {
            ConsolePlatform.Init();
            ItemViewModel item = new ItemViewModel { EmployeeName = "Terry Tech", WorkOrderNumber = "WO-9", CallType = "", JobNumber = "J-9", TaskCode = "TC9", JobName = "" };

            GlobalFunctions.GenerateCalendarTextLines(ref item, new List<string> { "*B;EmployeeName", "WorkOrderNumber;CallType,[", "*I,8;JobNumber;TaskCode,(", "JobName", "Unknown;JobNumber,[(" });

            Assert.Equal(new[] { "Terry Tech", "WO-9", "J-9 (TC9)", "", "(J-9)" }, item.TextLines.ConvertAll(l => l.Text));
            // Only the EmployeeName line is expected to be marked as the user line.
            Assert.True(item.TextLines[0].IsUserLine);
            Assert.False(item.TextLines[1].IsUserLine);
            Assert.Equal(FontAttributes.Bold, item.TextLines[0].LineProperties.FontAttributes);
            Assert.Equal(FontAttributes.Italic, item.TextLines[2].LineProperties.FontAttributes);
            Assert.Equal(8, item.TextLines[2].LineProperties.FontSize);
        }

        [Fact]
        public void EventStatusesMapToTheirColours()
        {
            // Unknown codes such as "x" fall back to Confirmed.
            Assert.Equal(CalendarItemStatus.Canceled, ItemViewModel.GetStatusFromData("2"));
            Assert.Equal(CalendarItemStatus.WOReconciled, ItemViewModel.GetStatusFromData("2001"));
            Assert.Equal(CalendarItemStatus.Confirmed, ItemViewModel.GetStatusFromData("x"));
            Assert.Equal(BackgroundColors.Completed, ItemViewModel.GetBackgroundColorFromStatus(CalendarItemStatus.Completed));
            // Passing true selects the light variant of a status colour.
            Assert.Equal(BackgroundColors.STRLoggedLight, ItemViewModel.GetBackgroundColorFromStatus(CalendarItemStatus.STRLogged, true));
            Assert.Equal(BackgroundColors.Unconfirmed, ItemViewModel.GetBackgroundColorFromStatus(CalendarItemStatus.Unconfirmed));
        }
    }
}
