/*
 * Drives the building inspection calendar applet in process, as its host page would, against a
 * fresh database seeded with three employees, one application and five inspections. Before each
 * test the constructor signs in ADMIN and launches the calendar, and Dispose clears the user and
 * drops the database. The month and week tests read items back through the calendar interface,
 * while the move tests check the stored row through Row.
 */
using System;
using System.Linq;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Calendar;
using Welririx.UI.Web;
using Xunit;

namespace Welririx.CDR.Building.Tests
{
    /// <summary>The inspection calendar as its host page drives it: month, week, open, move.</summary>
    public class CalendarTests : IDisposable
    {
        /// <summary>
        /// A new database per instance, and xUnit builds one instance per test, so a move made by
        /// one test never reaches another.
        /// </summary>
        readonly TestDb db = new TestDb();
        readonly ICalendarPopulator calendar;

        public CalendarTests()
        {
            // Inspection 2 (FOOT, 7 Jan, INSP1) is the only one whose type has schedule handler 2.
            // Inspection 4 has no assignee, 5 already has result APPR, 6 falls on 1 Feb outside
            // the January range, and 3 is assigned to INSP2.
            db.Exec(@"
INSERT INTO EMPLOYEE (EMPLOYEEID, NAME, ISINSPECTOR) VALUES ('ADMIN', 'Al', 'N'), ('INSP1', 'Ann', 'Y'), ('INSP2', 'Bob', 'Y');
INSERT INTO HANDLER (HANDLERKEY, HANDLERDISPLAYNAME, METHOD) VALUES (2, 'Working days', 'Welririx.CDR.Building.ScheduleConditions.WorkingDaysOnly');
INSERT INTO APBLDGTYPE VALUES (2, 'Residential');
INSERT INTO APBLDG (APBLDGKEY, APNO, APTYPEKEY, INSPECTOR) VALUES (2, 'B-1', 2, 'INSP1');
INSERT INTO BLDGINSPTYPE (INSPTYPEKEY, INSPTYPE, APTYPEKEY, SCHEDCONDHANDLERKEY) VALUES (2, 'FOOT', 2, 2), (3, 'FRAME', 2, NULL);
INSERT INTO BLDGINSPRESULT (CODE, RESULTACTION) VALUES ('APPR', 0);
INSERT INTO BLDGINSP (APBLDGINSPKEY, INSPTYPEKEY, TYPENO, APBLDGKEY, SCHEDDTTM, SCHEDBY, ASSIGNEDTO, RESULT) VALUES
    (2, 2, 1, 2, '2030-01-07 09:00:00', 'INSP1', 'INSP1', ' '), (3, 3, 1, 2, '2030-01-31 16:30:00', ' ', 'INSP2', ' '),
    (4, 3, 2, 2, '2030-01-07 11:00:00', ' ', ' ', ' '), (5, 3, 3, 2, '2030-01-08 10:00:00', ' ', 'INSP1', 'APPR'),
    (6, 3, 4, 2, '2030-02-01 08:00:00', ' ', 'INSP1', ' ');");
            AppletHost.Reset();
            AppletHost.DefaultUser = AccessUser.SignIn("ADMIN");
            calendar = (ICalendarPopulator)AppletHost.Current.Launch("Welririx.CDR.Building.BldgInspectionCalendarApplet");
        }

        public void Dispose()
        {
            AppletHost.DefaultUser = null;
            db.Dispose();
        }

        string Month(bool completed, bool unassigned, params string[] employees)
        {
            SummaryCalendarItemCollection items = new SummaryCalendarItemCollection(new DateTime(2030, 1, 1), new DateTime(2030, 1, 31));
            Assert.True(calendar.GetSummaryCalendarItems(items, employees, completed, unassigned).IsSuccess);
            // Keeps only the day of month and the text of each item, in the order the collection
            // yields them, so an empty collection gives an empty string.
            return string.Join(", ", items.Select(i => i.Day.Day + ": " + i.Text));
        }

        string Row(string key)
        {
            // Joins assignee, scheduled time and scheduler with SQLite's || operator, so the
            // seeded inspection 2 reads INSP1|2030-01-07 09:00:00|INSP1.
            return Convert.ToString(db.Scalar("SELECT ASSIGNEDTO || '|' || SCHEDDTTM || '|' || SCHEDBY FROM BLDGINSP WHERE APBLDGINSPKEY = " + key));
        }

        [Fact]
        public void MonthCountsEachDayOfTheChosenInspectors()
        {
            // Without completed but with unassigned: 7 Jan counts inspection 2 and the unassigned
            // 4, 8 Jan drops the approved 5, and 31 Jan holds INSP2's inspection 3.
            Assert.Equal("7: 2 inspection(s), 31: 1 inspection(s)", Month(false, true, "INSP1", "INSP2"));
        }

        [Fact]
        public void MonthHonoursTheSwitchesAndNeedsAnInspector()
        {
            // With the switches swapped, 7 Jan loses the unassigned 4 and 8 Jan gains the approved
            // 5. With no inspectors passed, nothing is returned, not even the unassigned or
            // completed inspections.
            Assert.Equal("7: 1 inspection(s), 8: 1 inspection(s), 31: 1 inspection(s)", Month(true, false, "INSP1", "INSP2"));
            Assert.Equal("", Month(true, true));
        }

        [Fact]
        public void WeekHasOneReschedulableItemPerInspection()
        {
            DetailCalendarItemCollection items = new DetailCalendarItemCollection(new DateTime(2030, 1, 7), new DateTime(2030, 1, 13));
            Assert.True(calendar.GetDetailCalendarItems(items, new[] { "INSP1" }, false, false).IsSuccess);
            DetailCalendarItem item = Assert.Single(items);
            Assert.Equal("2|2030-01-07 09:00|INSP1|Building Inspection|Building Inspection - FOOT",
                string.Join("|", item.Key, item.Start.ToString("yyyy-MM-dd HH:mm"), item.EmployeeId, item.Text, item.Description));
            Assert.True(items.CanReschedule);
        }

        [Fact]
        public void OpeningAnItemShowsItsInspectionUntilTheViewerCloses()
        {
            // Adding a window gives the host a current page, which the last assertion expects
            // NextUrl to return to once the viewer has closed.
            VisualApplet host = (VisualApplet)calendar;
            host.Windows.Add(new AppletWindow { Url = "~/Calendar.aspx" });
            Assert.True(calendar.OnZoom("2").IsSuccess);
            VisualApplet viewer = AppletHost.Current.Applets.Single(a => a.Parent == host);
            Assert.Equal("~/Building/BldgInspectionViewer.aspx", viewer.OpenedUrl);
            Assert.Equal(2, ((InfoViewerApplet)viewer).InfoKey);

            viewer.CallMethod("CloseView");
            Assert.True(viewer.IsClosed);
            Assert.Equal(host.CurrentUrl, AppletHost.Current.NextUrl);
        }

        [Fact]
        public void MoveSavesTheNewInspectorDateAndScheduler()
        {
            DetailCalendarItemCollection items = new DetailCalendarItemCollection(new DateTime(2030, 1, 9), new DateTime(2030, 1, 9));
            // 9 Jan 2030 is a Wednesday. The move is accepted, and the stored scheduler becomes
            // the signed-in ADMIN rather than the INSP1 seeded for inspection 2.
            Assert.True(calendar.OnRescheduleItem("2", "INSP2", new DateTime(2030, 1, 9, 14, 0, 0), items).IsSuccess);
            Assert.Equal("INSP2|2030-01-09 14:00:00|ADMIN", Row("2"));
            DetailCalendarItem item = Assert.Single(items);
            Assert.True(item.Start == new DateTime(2030, 1, 9, 14, 0, 0) && item.EmployeeId == "INSP2" && item.CanReschedule);
        }

        [Fact]
        public void MoveToADayTheConditionRefusesSavesNothing()
        {
            DetailCalendarItemCollection items = new DetailCalendarItemCollection(new DateTime(2030, 1, 12), new DateTime(2030, 1, 12));
            // 12 Jan 2030 is a Saturday and FOOT carries handler 2. The refusal leaves the row
            // exactly as seeded and adds no item to the collection.
            Result result = calendar.OnRescheduleItem("2", "INSP2", new DateTime(2030, 1, 12, 10, 0, 0), items);
            Assert.False(result.IsSuccess);
            Assert.Equal("FOOT cannot be scheduled.", result.Description);
            Assert.Equal("INSP1|2030-01-07 09:00:00|INSP1", Row("2"));
            Assert.Empty(items);
        }
    }
}
