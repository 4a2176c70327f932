/*
 * Tests the inspection schedule search and the schedule window by launching the search applet as a
 * signed-in user, setting its controls, calling its methods, and then checking the grid keys and
 * the BLDGINSP rows. xUnit builds a new instance for each test, so the constructor seeds a fresh
 * database every time and Dispose deletes it. Launch resets the host and installs the grid. Search
 * sets the two filter boxes and runs PerformSearch. Schedule selects rows and returns the window
 * that opens. Set writes controls in pairs, and Row reads a saved row back as one pipe-joined
 * string.
 */
using System;
using System.Linq;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Xunit;

namespace Welririx.CDR.Building.Tests
{
    /// <summary>Schedule search and scheduling, driven as the search page and the schedule page drive them.</summary>
    public class ScheduleTests : IDisposable
    {
        const string SearchMoniker = "Welririx.CDR.Building.BldgInspectionScheduleSearchApplet";
        readonly TestDb db = new TestDb();

        public ScheduleTests()
        {
            // The tests rely on this data. INSP1 holds the whole CDR path, but INSP2 only holds
            // the Commercial type and the ISSUED status. FOOT has schedule-condition handler 2 and
            // ELEC has none. Row 5 already has result APPR, and row 6 belongs to application 4,
            // which is FINALED.
            db.Exec(@"
INSERT INTO EMPLOYEE (EMPLOYEEID, NAME, ISINSPECTOR) VALUES ('INSP1', 'Ann', 'Y'), ('INSP2', 'Bob', 'Y');
INSERT INTO USERACCESS (EMPLOYEEID, PATH) VALUES ('INSP1', 'CDR'),
    ('INSP2', 'CDR/Building/Application Types/Commercial'), ('INSP2', 'CDR/Building/Status Codes/Inspection/Schedule Inspections/Status/ISSUED');
INSERT INTO HANDLER (HANDLERKEY, HANDLERDISPLAYNAME, METHOD) VALUES (2, 'Working days', 'Welririx.CDR.Building.ScheduleConditions.WorkingDaysOnly');
INSERT INTO CDRTEMPLATESETUP VALUES (1, 0, 'N');
INSERT INTO APBLDGTYPE VALUES (2, 'Residential'), (3, 'Commercial');
INSERT INTO APBLDG (APBLDGKEY, APNO, APTYPEKEY, BLDGAPPLSTATUS) VALUES (2, 'B-1', 2, 'ISSUED'), (3, 'C-1', 3, 'ISSUED'), (4, 'C-2', 3, 'FINALED');
INSERT INTO BLDGINSPTYPE (INSPTYPEKEY, INSPTYPE, APTYPEKEY, SCHEDCONDHANDLERKEY) VALUES (2, 'FOOT', 2, 2), (3, 'ELEC', 3, NULL);
INSERT INTO BLDGINSP (APBLDGINSPKEY, INSPTYPEKEY, APBLDGKEY, SCHEDDTTM, SCHEDBY, ASSIGNEDTO, RESULT, ISSCHEDULED, ISASSIGNED, CALLDTTM, TIMEPREF, COMMENTS) VALUES
    (2, 2, 2, NULL, ' ', ' ', '', 'N', 'N', '2030-01-02 08:00:00', 'AM', 'old'), (3, 3, 3, '2030-01-08 09:00:00', 'INSP2', ' ', NULL, 'Y', 'N', NULL, ' ', NULL),
    (4, 3, 3, NULL, ' ', 'INSP1', ' ', 'N', 'Y', NULL, ' ', NULL), (5, 3, 3, '2030-01-09 09:00:00', 'INSP2', 'INSP1', 'APPR', 'Y', 'Y', NULL, ' ', NULL),
    (6, 3, 4, '2030-01-10 09:00:00', 'INSP2', 'INSP2', ' ', 'Y', 'Y', NULL, ' ', NULL);");
        }

        public void Dispose()
        {
            db.Dispose();
        }

        static VisualApplet Launch(string user, params object[] args)
        {
            AppletHost.Reset();
            AppletHost.DefaultUser = AccessUser.SignIn(user);
            VisualApplet search = AppletHost.Current.Launch(SearchMoniker, args);
            // Multi-select is needed because the tests select two rows at once, and the key column
            // supplies the keys that Keys reads and Schedule selects.
            GridState grid = new GridState("uc_gBldgInspections") { KeyColumn = "APBLDGINSPKEY", MultiSelect = true };
            foreach (string bind in new[] { "InspectionKey", "InspectionType.Code", "BuildingApplication.ApplicationType.ApplicationType", "BuildingApplication.BuildingApplicationStatus.Code" })
                grid.AddColumn(bind, null, "Inspection." + bind);
            search.SetControlValue("uc_gBldgInspections", grid);
            return search;
        }

        /// <summary>
        /// Every filter not named in ticked is set to false explicitly, so one call never inherits
        /// another's filter.
        /// </summary>
        static VisualApplet Search(string user, params string[] ticked)
        {
            VisualApplet search = Launch(user);
            search.SetControlValue("uc_cbUnscheduledOnly", ticked.Contains("cbUnscheduledOnly"));
            search.SetControlValue("uc_cbUnassignedOnly", ticked.Contains("cbUnassignedOnly"));
            Assert.True(search.CallMethod("PerformSearch").IsSuccess);
            return search;
        }

        /// <summary>
        /// Returns the grid's row keys in grid order, e.g. "2,3,4,6".
        /// </summary>
        static string Keys(VisualApplet search)
        {
            return string.Join(",", ((GridState)search.GetControlValue("uc_gBldgInspections")).Rows.Select(r => r.Key));
        }

        /// <summary>
        /// Single requires exactly one applet whose parent is this search; it throws if no window
        /// opened or if more than one did.
        /// </summary>
        static VisualApplet Schedule(VisualApplet search, params string[] keys)
        {
            ((GridState)search.GetControlValue("uc_gBldgInspections")).SetSelection(keys);
            Assert.True(search.CallMethod("OnScheduleInspection").IsSuccess);
            return AppletHost.Current.Applets.Single(a => a.Parent == search);
        }

        /// <summary>
        /// idValues alternates control id and value, so an odd count fails on its last id.
        /// </summary>
        static void Set(VisualApplet applet, params object[] idValues)
        {
            for (int i = 0; i < idValues.Length; i += 2)
                applet.SetControlValue((string)idValues[i], idValues[i + 1]);
        }

        /// <summary>
        /// Only the three nullable columns are coalesced to '-'. Seeded row 2, for example, reads
        /// "2030-01-02 08:00:00|-| | |N|N|AM|old".
        /// </summary>
        string Row(int key)
        {
            return Convert.ToString(db.Scalar("SELECT COALESCE(CALLDTTM, '-') || '|' || COALESCE(SCHEDDTTM, '-') || '|' || SCHEDBY || '|' || ASSIGNEDTO || '|' || ISSCHEDULED"
                + " || '|' || ISASSIGNED || '|' || TIMEPREF || '|' || COALESCE(COMMENTS, '-') FROM BLDGINSP WHERE APBLDGINSPKEY = " + key));
        }

        [Fact]
        public void SearchSchedulesTheSelectedRowsAndSearchesAgainOnClose()
        {
            VisualApplet search = Search("INSP1");
            Assert.Equal("~/Search.aspx", search.OpenedUrl);
            Assert.Equal("~/Building/BldgInspectionScheduleSearch.ascx", ((Welririx.Search.SearchApplet)search).SearchControl);
            // Row 5, whose result is APPR, is not listed.
            Assert.Equal("2,3,4,6", Keys(search));

            // Calling with no rows selected only adds a message and opens no window.
            search.CallMethod("OnScheduleInspection");
            Assert.StartsWith("Select at least one", search.Messages.Single());

            VisualApplet schedule = Schedule(search, "2", "4");
            Assert.Equal("~/Building/BldgInspectionSchedule.aspx", schedule.OpenedUrl);
            Set(schedule, "cbScheduleDate", true, "ebScheduledDateTime", "2030-01-07 10:00");
            // Row 6 is given a result while the window is open. The final list "2,3,4" shows the
            // search ran again when the window closed and dropped it.
            db.Exec("UPDATE BLDGINSP SET RESULT = 'APPR' WHERE APBLDGINSPKEY = 6");
            Assert.True(schedule.CallMethod("OnSave").IsSuccess);

            Assert.True(schedule.IsClosed);
            // Row 2 keeps its call date, time preference and comments. It gains the date, INSP1 as
            // scheduler and flag Y, but its assignment stays blank because cbAssignedTo was not
            // ticked.
            Assert.Equal("2030-01-02 08:00:00|2030-01-07 10:00:00|INSP1| |Y|N|AM|old", Row(2));
            Assert.Equal("-|2030-01-07 10:00:00|INSP1|INSP1|Y|Y| |", Row(4));
            // Saving clears the grid's selection.
            Assert.Equal(0, ((GridState)search.GetControlValue("uc_gBldgInspections")).SelectedRows.Count);
            Assert.Equal("2,3,4", Keys(search));
        }

        [Fact]
        public void UnscheduledUnassignedAndDateRangeFiltersNarrowTheSearch()
        {
            // Unscheduled keeps the ISSCHEDULED 'N' rows 2 and 4. Unassigned keeps 2 and 3, and
            // both filters together leave only 2.
            Assert.Equal("2,4", Keys(Search("INSP1", "cbUnscheduledOnly")));
            Assert.Equal("2,3", Keys(Search("INSP1", "cbUnassignedOnly")));
            Assert.Equal("2", Keys(Search("INSP1", "cbUnscheduledOnly", "cbUnassignedOnly")));
            VisualApplet search = Launch("INSP1");
            // The range control is bound to the schedule date before a value is set.
            search.Binds["uc_srScheduleDate"] = "Inspection.ScheduledDateTime";
            Set(search, "uc_srScheduleDate", new SearchRangeValue("2030-01-08", "2030-01-08"));
            search.CallMethod("PerformSearch");
            // A date-only upper bound of 2030-01-08 still takes row 3 at 09:00 that day.
            Assert.Equal("3", Keys(search));
            Set(search, "uc_srScheduleDate", new SearchRangeValue("2030-01-08", "2030-01-10 09:00"));
            search.CallMethod("PerformSearch");
            // An upper bound of exactly 09:00 takes row 6 at 09:00, so the bound is inclusive. Row
            // 5 stays out even though its date falls inside.
            Assert.Equal("3,6", Keys(search));
        }

        [Fact]
        public void RowsWithoutTheScheduleRightForTypeOrStatusAreRemoved()
        {
            // INSP2 loses row 2 (Residential type) and row 6 (FINALED application), leaving 3 and
            // 4.
            Assert.Equal("3,4", Keys(Search("INSP2")));
        }

        [Fact]
        public void OnlyTheTickedFieldsAreWritten()
        {
            VisualApplet schedule = Schedule(Search("INSP1"), "2", "3");
            // Every edit is filled, but only assignment and comments are ticked. The call date,
            // schedule date and time preference therefore stay as they were.
            Set(schedule, "ebCallDateTime", "2030-01-09 11:00", "ebScheduledDateTime", "2030-01-09 11:00", "ebTimePreference", "PM", "ebAssignedTo", "INSP2", "hcComments", "new", "cbAssignedTo", true, "cbComments", true);
            Assert.True(schedule.CallMethod("OnSave").IsSuccess);
            Assert.Equal("2030-01-02 08:00:00|-| |INSP2|N|Y|AM|new", Row(2));
            Assert.Equal("-|2030-01-08 09:00:00|INSP2|INSP2|Y|Y| |new", Row(3));

            schedule = Schedule(Search("INSP1"), "3");
            // A ticked field with an empty edit clears it: row 3 loses its date and assignment,
            // both flags drop to N, and SCHEDBY becomes INSP1. Its comments stay "new" because
            // that field is unticked.
            Set(schedule, "cbScheduleDate", true, "cbAssignedTo", true, "cbCallDate", true, "ebCallDateTime", "2030-01-03 08:30");
            Assert.True(schedule.CallMethod("OnSave").IsSuccess);
            Assert.Equal("2030-01-03 08:30:00|-|INSP1| |N|N| |new", Row(3));
        }

        [Fact]
        public void AnUnreadableTickedDateIsRefusedAndNothingSaved()
        {
            VisualApplet schedule = Schedule(Search("INSP1"), "2", "3");
            Set(schedule, "cbScheduleDate", true, "ebScheduledDateTime", "banana", "cbCallDate", true, "ebCallDateTime", "2030-02-30", "cbComments", true, "hcComments", "x");
            // OnSave still reports success. The refusal shows up only as per-field messages, the
            // window staying open and no row changing, not even the ticked comments.
            Assert.True(schedule.CallMethod("OnSave").IsSuccess);

            Assert.Equal("Invalid date 'banana'.|Invalid date '2030-02-30'.", schedule.ValidationMessages["ebScheduledDateTime"] + "|" + schedule.ValidationMessages["ebCallDateTime"]);
            Assert.False(schedule.IsClosed);
            Assert.Equal("2030-01-02 08:00:00|-| | |N|N|AM|old", Row(2));
            Assert.Equal("-|2030-01-08 09:00:00|INSP2| |Y|N| |-", Row(3));
        }

        [Fact]
        public void RefusedScheduleConditionIsShownAndThatInspectionNotSaved()
        {
            // Row 2's FOOT type has a schedule-condition handler, while row 4's ELEC type has
            // none.
            VisualApplet schedule = Schedule(Search("INSP1"), "2", "4");
            Set(schedule, "cbScheduleDate", true, "ebScheduledDateTime", "2030-01-05 09:00", "cbComments", true, "hcComments", "Saturday");
            Assert.True(schedule.CallMethod("OnSave").IsSuccess);

            Assert.Equal("FOOT cannot be scheduled.\n", schedule.Messages.Single());
            Assert.False(schedule.IsClosed);
            Assert.Equal("2030-01-02 08:00:00|-| | |N|N|AM|old", Row(2));
            // The refusal applies per inspection: row 4 is saved while row 2 is left untouched.
            Assert.Equal("-|2030-01-05 09:00:00|INSP1|INSP1|Y|Y| |Saturday", Row(4));
        }

        [Fact]
        public void MapDrawerAndGisOpenTheScheduleWindowForTheirInspections()
        {
            VisualApplet search = Search("INSP1");
            // The components carry only their keys and are added under ids i3 and i4.
            ComponentList list = new ComponentList();
            foreach (int key in new[] { 3, 4 })
            {
                IInspection inspection = ServerApplication.NewComponent<IInspection>();
                inspection.InspectionKey = key;
                list.Add(inspection, "i" + key);
            }
            foreach (string method in new[] { "OnScheduleInspectionFromGIS", "OnScheduleInspectionFromMapDrawer" })
            {
                Assert.True(search.CallMethod(method, list).IsSuccess);
                VisualApplet schedule = AppletHost.Current.Applets.Single(a => a.Parent == search);
                Assert.Equal("~/Building/BldgInspectionSchedule.aspx", schedule.OpenedUrl);
                // The window holds the inspections as Inspection0 and Inspection1 in no fixed
                // order, so the keys are sorted before comparing.
                Assert.Equal("3,4", string.Join(",", new[] { 0, 1 }.Select(i => ((IInspection)schedule.CompList.GetByID("Inspection" + i)).InspectionKey).OrderBy(k => k)));
                // Row 2 is given a result before each close, which shows whether the search reran.
                db.Exec("UPDATE BLDGINSP SET RESULT = 'APPR' WHERE APBLDGINSPKEY = 2");
                schedule.CallMethod("OnClose");
                // Closing after GIS leaves the grid unchanged. Closing after the map drawer reruns
                // the search, which drops row 2.
                Assert.Equal(method.EndsWith("GIS") ? "2,3,4,6" : "3,4,6", Keys(search));
            }
        }

        [Fact]
        public void TemplateSetupAndApplicationKeyPickTheLayoutAndNarrowTheSearch()
        {
            // PROPERTYOPTION 1 selects the parcel layout, and row 7 adds an unscheduled inspection
            // on application 3.
            db.Exec("UPDATE CDRTEMPLATESETUP SET PROPERTYOPTION = 1; INSERT INTO BLDGINSP (APBLDGINSPKEY, INSPTYPEKEY, APBLDGKEY, ASSIGNEDTO, RESULT) VALUES (7, 3, 3, 'INSP1', NULL);");
            VisualApplet search = Launch("INSP1", 3, true);
            Assert.Equal("~/Building/BldgInspectionScheduleSearchParcel.ascx", ((Welririx.Search.SearchApplet)search).SearchControl);
            Assert.Equal("~/Search.aspx", search.Windows.Single(w => w.Modal).Url);
            search.CallMethod("PerformSearch");
            // Only application 3's rows remain. Of those, the scheduled 3 and 5 are absent and the
            // unscheduled 4 and 7 are listed.
            Assert.Equal("4,7", Keys(search));
        }
    }
}
