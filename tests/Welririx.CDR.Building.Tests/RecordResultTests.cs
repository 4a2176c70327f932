/*
 * Drives the inspection record-result applet in-process against a freshly seeded database. Each
 * test opens the applet as the child of a parcel viewer whose inspections grid holds keys 3, 2, 4.
 * It then sets bound control values, calls handlers by name, and checks the applet's messages,
 * windows and components as well as the rows written. The callback given to CallChildApplet stores
 * whatever the child reports into `told`, which the save-and-close and cancel tests read. A second
 * class drives the rendered page through a Browser on a shared Site fixture, whose database
 * outlives a single test.
 */
using System;
using System.Linq;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Data.Paging;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Xunit;

namespace Welririx.CDR.Building.Tests
{
    /// <summary>The record result window in-process, opened as the viewer does (key, zoom flag) over a grid of inspections 3, 2, 4.</summary>
    public class RecordResultTests
    {
        /// <summary>
        /// RR is the moniker of the applet under test; Code is the bind path of the result code
        /// box, which almost every test sets.
        /// </summary>
        const string RR = "Welririx.CDR.Building.BldgInspectionRecordResultApplet", Code = "Inspection.InspectionResult.Code";
        /// <summary>
        /// Values the child passes to its opener's callback; null until the child calls back, and
        /// overwritten by each later callback.
        /// </summary>
        object[] told;

        /// <summary>
        /// INSP1 and INSP2 are inspectors and CLERK is not. INSP1 holds the whole CDR path, while
        /// INSP2 holds only commercial application types and status codes. Inspection 2 (FOOT,
        /// residential application 2, three violations of which 2 and 4 are open) and its partial
        /// sibling 4 use the working-days handler. Result group 2 links CORR, APPR, COMPLY and
        /// PARTOK to FOOT, so CANC is refused there. Inspection 3 is ELEC on commercial application
        /// 3 and has no result group; the tests record CANC on it.
        /// </summary>
        static TestDb Seed()
        {
            TestDb db = new TestDb();
            db.Exec(@"
INSERT INTO EMPLOYEE VALUES ('INSP1', 'Ann', 'Y'), ('INSP2', 'Bob', 'Y'), ('CLERK', 'Cy', 'N');
INSERT INTO USERACCESS VALUES ('INSP1', 'CDR'), ('INSP2', 'CDR/Building/Application Types/Commercial'), ('INSP2', 'CDR/Building/Status Codes');
INSERT INTO HANDLER VALUES (2, 'Working days', 'Welririx.CDR.Building.ScheduleConditions.WorkingDaysOnly');
INSERT INTO APBLDGTYPE VALUES (2, 'Residential'), (3, 'Commercial');
INSERT INTO APBLDG (APBLDGKEY, APNO, APTYPEKEY, BLDGAPPLSTATUS, INSPECTOR) VALUES (2, 'B-1', 2, 'ISSUED', 'INSP2'), (3, 'C-1', 3, 'ISSUED', ' ');
INSERT INTO BLDGINSPTYPE (INSPTYPEKEY, INSPTYPE, APTYPEKEY, SCHEDCONDHANDLERKEY) VALUES (2, 'FOOT', 2, 2), (3, 'ELEC', 3, NULL);
INSERT INTO BLDGVIOLSTATUS VALUES ('OPEN', 'Open', 'N'), ('COMP', 'Complied', 'Y');
INSERT INTO BLDGINSPRESULT (CODE, CHECKFORPARTIAL, RESULTACTION, AUTOCOMPLSTATUS) VALUES
    ('CANC', 'N', 0, ' '), ('CORR', 'N', 1, ' '), ('APPR', 'N', 2, 'COMP'), ('COMPLY', 'N', 2, ' '), ('PARTOK', 'Y', 2, ' ');
INSERT INTO BLDGFILTERGROUP VALUES (2, 'Structural', 1, 'N');
INSERT INTO BLDGFILTERGROUPINSPTYPE VALUES (2, 2, 2);
INSERT INTO BLDGINSPRESULTGROUPLINK VALUES (2, 2, 'CORR'), (3, 2, 'APPR'), (4, 2, 'COMPLY'), (5, 2, 'PARTOK');
INSERT INTO BLDGINSP (APBLDGINSPKEY, INSPTYPEKEY, TYPENO, APBLDGKEY, LOC, ASSIGNEDTO, RESULT, ISPARTIAL) VALUES
    (2, 2, 1, 2, 'Lot 4', 'INSP1', ' ', 'N'), (3, 3, 1, 3, 'Unit 2', 'INSP2', ' ', 'N'), (4, 2, 2, 2, 'Lot 4', 'INSP1', ' ', 'Y');
INSERT INTO BLDGINSPCODEVIOL (CODEVIOLKEY, APBLDGINSPKEY, VIOLSTATUS) VALUES (2, 2, 'OPEN'), (3, 2, 'COMP'), (4, 2, 'OPEN'), (5, 4, 'OPEN');
INSERT INTO BLDGINSPDTLTYPE (APBLDGINSPDTLTYPEKEY, INSPTYPEKEY, ACCESSID, DESCRIPTION) VALUES (2, 2, 0, 'Smoke detectors');");
            // The caller owns the database and disposes it through its using block.
            return db;
        }

        /// <summary>
        /// Builds a grid whose single key column K holds the keys in the given order and selects
        /// the first one, so at least one key must be passed.
        /// </summary>
        static GridState Grid(string id, params object[] keys)
        {
            DataTablePager table = new DataTablePager();
            table.Columns.Add("K", typeof(object));
            foreach (object key in keys)
                table.Rows.Add(key);
            GridState grid = new GridState(id) { KeyColumn = "K" };
            grid.AddData(table);
            // Selections are strings, so an int key 4 is selected as "4"; the same-trip test
            // relies on this to get 4 back.
            grid.SetSelection(new[] { Convert.ToString(keys[0]) });
            return grid;
        }

        /// <summary>
        /// Every call starts from an empty host, so a second Open in the same test, as the cancel
        /// test does through Record, begins without the earlier windows.
        /// </summary>
        VisualApplet Open(int key, string user = "INSP1")
        {
            AppletHost.Reset();
            AppletHost.DefaultUser = AccessUser.SignIn(user);
            VisualApplet opener = AppletHost.Current.Launch("Welririx.Property.ParcelViewerApplet");
            opener.SetControlValue("gBldgInspections", Grid("gBldgInspections", 3, 2, 4));
            // The child is opened from this grid, and next/previous walk its order: from 3 the
            // next is 2, then 4.
            opener.VContext.SourceID = "gBldgInspections";
            // The callback keeps the values and reports success. The key and true are the
            // arguments the viewer passes: the inspection key and the zoom flag.
            opener.CallChildApplet(RR, v => { told = v; return Result.Success; }, key, true);
            // Single throws unless exactly one applet was opened by this opener.
            return AppletHost.Current.Applets.Single(a => a.Parent == opener);
        }

        /// <summary>
        /// Sets a control the way the page's binding would: the bind path first, then the value.
        /// </summary>
        static void Set(VisualApplet a, string id, string bind, string value)
        {
            a.Binds[id] = bind;
            a.SetControlValue(id, value);
        }

        /// <summary>
        /// Single throws if the applet has no open child or more than one, so a test must close a
        /// popup before opening the next from the same window.
        /// </summary>
        static VisualApplet Child(VisualApplet a) => AppletHost.Current.Applets.Single(c => c.Parent == a);

        /// <summary>
        /// The id selects which component is read; the re-inspection popup registers its component
        /// as "ReInspection".
        /// </summary>
        static IInspection Insp(VisualApplet a, string id = "Inspection") => (IInspection)a.CompList.GetByID(id);

        /// <summary>
        /// Joins the listed columns with '|' and the rows with ';'. For example,
        /// "CODEVIOLKEY,VIOLSTATUS" becomes CODEVIOLKEY || '|' || VIOLSTATUS, giving
        /// "2|COMP;3|COMP". A where of "1" matches every row, and no match gives "". Under SQLite a
        /// NULL column turns that row's whole string into NULL, which is why the refused-schedule
        /// test reads (SCHEDDTTM IS NULL) instead.
        /// </summary>
        static string Row(TestDb db, string columns, string where, string table = "BLDGINSP")
        {
            return Convert.ToString(db.Scalar("SELECT GROUP_CONCAT(" + columns.Replace(",", " || '|' || ") + ", ';') FROM " + table + " WHERE " + where));
        }

        VisualApplet Record(int key, string code)
        {
            VisualApplet a = Open(key);
            Set(a, "ebInspectionResult", Code, code);
            // Success is expected even when validation refuses the save; the refusal shows up only
            // in ValidationMessages, as the unknown-code test shows.
            Assert.True(a.CallMethod("OnRecordResultSave").IsSuccess);
            return a;
        }

        [Fact]
        public void SaveRecordsAPlainResultAndSaveAndCloseTellsTheOpener()
        {
            // Inspection 3 is ELEC, which has no result group, so CANC is accepted there.
            using (TestDb db = Seed())
            {
                VisualApplet a = Open(3);
                Set(a, "ebInspectionResult", Code, "CANC");
                Set(a, "ebInspBy", "Inspection.InspectedBy.EmployeeID", "INSP2");
                Set(a, "ebInspStartedDate", "Inspection.StartDateTime", "2030-01-07 09:00");
                Set(a, "ebInspHrs", "Inspection.InspectionHours", "1.5");
                Set(a, "ebInspOdometerStop", "Inspection.OdometerStop", "1215");
                Set(a, "hcComments", "Inspection.Comments", "Done");
                // The log is empty before the save, and the first save adds exactly one entry.
                Assert.Equal(0, Insp(a).Log.Count);
                Assert.True(a.CallMethod("OnRecordResultSave").IsSuccess);
                Assert.Equal(1, Insp(a).Log.Count);
                // INSPECTEDBY is the typed INSP2, but RESULTBY is the signed-in INSP1. The
                // odometer reads back as 1215.0 from the typed 1215.
                Assert.Equal("CANC|INSP2|INSP1|2030-01-07 09:00:00|1.5|1215.0|Done", Row(db, "RESULT,INSPECTEDBY,RESULTBY,STARTDTTM,INSPHOURS,ODOMSTOP,COMMENTS", "APBLDGINSPKEY = 3"));
                // The result time is set by the save, not by any control, so only its presence is
                // checked.
                Assert.NotNull(db.Scalar("SELECT RESULTDTTM FROM BLDGINSP WHERE APBLDGINSPKEY = 3"));
                Assert.Equal("The inspection result was recorded.", a.Messages.Single());
                // A plain save keeps the window open and shows a single message.
                Assert.False(a.IsClosed);

                Set(a, "ebInspHrs", "Inspection.InspectionHours", "2");
                // Save-and-close writes the changed hours again before closing, so 2 replaces 1.5.
                a.CallMethod("OnClickRecordCodeViolationSaveAndClose");
                Assert.Equal(2.0, Convert.ToDouble(db.Scalar("SELECT INSPHOURS FROM BLDGINSP WHERE APBLDGINSPKEY = 3")));
                Assert.True(a.IsClosed);
                // true tells the opener that something was saved.
                Assert.Equal(new object[] { true }, told);
            }
        }

        [Fact]
        public void UnknownResultCodeAndNonInspectorAreRefusedUnsaved()
        {
            using (TestDb db = Seed())
            {
                // CANC is not linked to FOOT's result group, so inspection 2 refuses it.
                VisualApplet a = Record(2, "CANC");
                Assert.Equal("Invalid Inspection Result", a.ValidationMessages["ebInspectionResult"]);

                // Leftover validation messages stop a save, so the list is cleared to make sure
                // the next refusal comes from the inspector check alone.
                a.ValidationMessages.Clear();
                Set(a, "ebInspectionResult", Code, "CORR");
                Set(a, "ebInspBy", "Inspection.InspectedBy.EmployeeID", "CLERK");
                a.CallMethod("OnRecordResultSave");
                Assert.Equal("Invalid Inspector", a.ValidationMessages["ebInspBy"]);
                // Neither attempt wrote: the result stays the seeded blank.
                Assert.Equal(" ", Row(db, "RESULT", "APBLDGINSPKEY = 2"));
            }
        }

        [Fact]
        public void CompliesWithAutomaticStatusClosesTheOpenViolationsAtOnce()
        {
            using (TestDb db = Seed())
            {
                VisualApplet a = Open(2);
                // Lists the status of each violation in order, then the log count, for example
                // "OPEN,COMP,OPEN|0".
                Func<string> tabs = () => string.Join(",", Insp(a).InspectionCodeViolations.Cast<IInspectionCodeViolation>().Select(v => v.ViolationStatus.Code)) + "|" + Insp(a).Log.Count;
                Assert.Equal("OPEN,COMP,OPEN|0", tabs());
                // APPR carries the automatic compliance status COMP, so the save closes the open
                // violations itself without opening a compliance page.
                Set(a, "ebInspectionResult", Code, "APPR");
                Assert.True(a.CallMethod("OnRecordResultSave").IsSuccess);
                Assert.Equal("COMP,COMP,COMP|1", tabs());
                Assert.Equal("2|COMP;3|COMP;4|COMP", Row(db, "CODEVIOLKEY,VIOLSTATUS", "APBLDGINSPKEY = 2", "BLDGINSPCODEVIOL"));
                // Only the two violations that were open (2 and 4) get a status time. Violation 3,
                // already COMP, is left untouched, and violation 5 belongs to inspection 4.
                Assert.Equal(2L, db.Scalar("SELECT COUNT(*) FROM BLDGINSPCODEVIOL WHERE STATUSDTTM IS NOT NULL"));
                Assert.Equal("APPR", Row(db, "RESULT", "APBLDGINSPKEY = 2"));
            }
        }

        [Fact]
        public void CompliesWithoutAutomaticStatusAsksForTheCompliance()
        {
            using (TestDb db = Seed())
            {
                // COMPLY is a compliance result with a blank automatic status, so the save opens
                // the compliance page instead of writing.
                VisualApplet a = Record(2, "COMPLY");
                Assert.Equal("~/Building/BldgComplianceInfo.aspx", a.OpenedUrl);
                // The result waits for the compliance page and is not yet written.
                Assert.Equal(" ", Row(db, "RESULT", "APBLDGINSPKEY = 2"));
                Set(a, "EBViolationStatus", "InspectionCodeViolation.ViolationStatus.Code", "COMP");
                Set(a, "EBStatusDateTime", "InspectionCodeViolation.StatusDateTime", "2030-01-08 16:00");
                // Confirming writes the entered status and time onto the open violations 2 and 4,
                // then the result. The inspection count stays 3, so no follow-up is added.
                a.CallMethod("OnComplyOkay");
                Assert.Equal("2|COMP|2030-01-08 16:00:00;4|COMP|2030-01-08 16:00:00", Row(db, "CODEVIOLKEY,VIOLSTATUS,STATUSDTTM", "STATUSDTTM IS NOT NULL", "BLDGINSPCODEVIOL"));
                Assert.Equal("COMPLY|3", Row(db, "RESULT", "APBLDGINSPKEY = 2") + "|" + db.Scalar("SELECT COUNT(*) FROM BLDGINSP"));
            }
        }

        [Fact]
        public void PartialComplianceAsksForComplianceAndReInspectionTogether()
        {
            using (TestDb db = Seed())
            {
                // PARTOK checks for partials and inspection 4 is partial, so compliance and
                // re-inspection are asked for on one page.
                VisualApplet a = Record(4, "PARTOK");
                Assert.Equal("~/Building/BldgComplianceInfoReInspection.aspx", a.OpenedUrl);
                Set(a, "EBViolationStatus", "InspectionCodeViolation.ViolationStatus.Code", "COMP");
                Set(a, "ebScheduledDateTime", "ReInspection.ScheduledDateTime", "2030-01-08 10:00");
                a.CallMethod("OnReInspectionOkay");
                // Inspection 4's only violation is closed by the same confirmation that adds the
                // follow-up.
                Assert.Equal("COMP", Row(db, "VIOLSTATUS", "CODEVIOLKEY = 5", "BLDGINSPCODEVIOL"));
                Assert.Equal("PARTOK", Row(db, "RESULT", "APBLDGINSPKEY = 4"));
                // The follow-up is key 5, FOOT (type 2), with TYPENO 3, one past the existing FOOT
                // inspections numbered 1 and 2.
                Assert.Equal("2|3|2030-01-08 10:00:00|Y", Row(db, "INSPTYPEKEY,TYPENO,SCHEDDTTM,ISSCHEDULED", "APBLDGINSPKEY = 5"));
            }
        }

        [Fact]
        public void ReInspectionPopupCreatesTheFollowUpAndRefusesANonInspector()
        {
            using (TestDb db = Seed())
            {
                // CORR's result action asks for a re-inspection, so the save opens that page.
                VisualApplet a = Record(2, "CORR");
                Assert.Equal("~/Building/BldgReInspection.aspx", a.OpenedUrl);
                // Loading the page fills the assignee from application 2's inspector, INSP2.
                a.CallMethod("InitialLoad");
                Assert.Equal("INSP2", Insp(a, "ReInspection").AssignedTo.EmployeeID);

                Set(a, "ebAssignedTo", "ReInspection.AssignedTo.EmployeeID", "CLERK");
                a.CallMethod("OnReInspectionOkay");
                // A non-inspector assignee is refused with a message, and the page stays the last
                // window so the user can correct it.
                Assert.Equal("The assigned employee is not an inspector", a.Messages.Last());
                Assert.Equal("~/Building/BldgReInspection.aspx", a.Windows.Last().Url);

                Set(a, "ebAssignedTo", "ReInspection.AssignedTo.EmployeeID", "INSP1");
                Set(a, "ebScheduledDateTime", "ReInspection.ScheduledDateTime", "2030-01-08 10:00");
                a.CallMethod("OnReInspectionOkay");
                // The result is written only once the re-inspection is accepted.
                Assert.Equal("CORR", Row(db, "RESULT", "APBLDGINSPKEY = 2"));
                // The follow-up copies the type and application of inspection 2 and is both
                // scheduled and assigned.
                Assert.Equal("2|2|2030-01-08 10:00:00|INSP1|Y|Y", Row(db, "INSPTYPEKEY,APBLDGKEY,SCHEDDTTM,ASSIGNEDTO,ISSCHEDULED,ISASSIGNED", "APBLDGINSPKEY = 5"));
            }
        }

        [Fact]
        public void RefusedScheduleConditionRecordsAnUnscheduledFollowUp()
        {
            using (TestDb db = Seed())
            {
                VisualApplet a = Record(2, "CORR");
                // FOOT's working-days handler refuses this date, a Saturday.
                Set(a, "ebScheduledDateTime", "ReInspection.ScheduledDateTime", "2030-01-12 10:00");
                a.CallMethod("OnReInspectionOkay");
                // The refusal does not stop the save: the follow-up is still added, only
                // unscheduled.
                Assert.Equal("The re-inspection cannot be scheduled on that date; it is recorded unscheduled.", a.Messages.Last());
                Assert.Equal("CORR", Row(db, "RESULT", "APBLDGINSPKEY = 2"));
                Assert.Equal("1|N", Row(db, "(SCHEDDTTM IS NULL),ISSCHEDULED", "APBLDGINSPKEY = 5"));
            }
        }

        [Fact]
        public void PopupsFillTheResultCodeAndTheSameTripInspection()
        {
            using (TestDb db = Seed())
            {
                VisualApplet a = Open(2);
                // The popup is opened from the box named here; closing it writes back into that
                // box.
                a.VContext.SourceID = "ebInspectionResult";
                Set(a, "ebInspectionResult", Code, "C");
                // The partial value "C" is what the popup is opened with.
                a.CallMethod("OnResultCodePopup");
                VisualApplet popup = Child(a);
                Assert.Equal("Welririx.CDR.Building.BldgInspectionResultCodePopupApplet", popup.Moniker);
                // Closing with a grid whose selection is CORR copies that code into the result
                // box.
                popup.CloseModalView(Grid("gInspResult", "CORR"));
                Assert.Equal("CORR", a.GetControlValue("ebInspectionResult"));

                a.VContext.SourceID = "ebSameTripInspNo";
                Set(a, "ebSameTripInspNo", "Inspection.SameTripInspection", "1");
                a.CallMethod("OnBldgInspectionPopup");
                // Opening the inspection popup first clears the same-trip box.
                Assert.Equal("", a.GetControlValue("ebSameTripInspNo"));
                popup = Child(a);
                Assert.Equal("Welririx.CDR.Building.BldgInspectionPopupApplet", popup.Moniker);
                popup.CloseModalView(Grid("gdSearch", 4));
                // The string selection "4" lands in the component as the int key 4.
                Assert.Equal(4, Insp(a).SameTripInspection);
            }
        }

        [Fact]
        public void NextAndPreviousReloadTheInspectionAndItsAccess()
        {
            using (TestDb db = Seed())
            {
                // INSP2's access covers commercial application types only, and inspection 3 is on
                // the commercial application.
                InfoViewerApplet a = (InfoViewerApplet)Open(3, "INSP2");
                // The Single calls in this test depend on ClientCommands holding only the commands
                // of the latest move.
                Func<bool> saveDisabled = () => a.ClientCommands.OfType<CmdSetInternalButtonDisabled>().Single(c => c.Target == "btnSaveClose").Disabled;
                a.MoveNext();
                // From 3 the grid order moves to 2, a residential inspection, so saving is
                // disabled and the log tab is hidden.
                Assert.Equal(2, Insp(a).InspectionKey);
                Assert.True(saveDisabled());
                Assert.False(a.ClientCommands.OfType<CmdShowTab>().Single(c => c.Target == "tpgLog").Visible);
                a.MovePrevious();
                Assert.Equal("Unit 2", Insp(a).Location);
                Assert.False(saveDisabled());
                Assert.True(a.ClientCommands.OfType<CmdShowTab>().Single(c => c.Target == "tpgLog").Visible);

                // Another inspection of the same type keeps the buttons disabled for a user without the right.
                a.MoveNext();
                // The second move reaches 4, again FOOT on residential application 2.
                a.MoveNext();
                Assert.Equal(4, Insp(a).InspectionKey);
                Assert.True(saveDisabled());
            }
        }

        [Fact]
        public void DeletesOnlyTheDetailRowsTheUserMayDelete()
        {
            using (TestDb db = Seed())
            {
                // Inspection detail type 3 and application detail type 3 use access item 2, a path
                // under INSP1's CDR access. Types 2 use access id 0.
                db.Exec(@"
INSERT INTO ACCESSITEM VALUES (2, 'CDR/Building/Details/Edit');
INSERT INTO BLDGINSPDTLTYPE (APBLDGINSPDTLTYPEKEY, INSPTYPEKEY, ACCESSID, DESCRIPTION) VALUES (3, 2, 2, 'Rebar');
INSERT INTO BLDGINSPDTL VALUES (2, 2, 2), (3, 2, 3);
INSERT INTO APBLDGDTLTYPE VALUES (2, 2, 0, 'Owner'), (3, 2, 2, 'Truss');
INSERT INTO APBLDGDTL VALUES (2, 2, 2), (3, 2, 3);");
                VisualApplet a = Open(2);
                // Each entry gives the grid id, its bind, the table, the key column and the
                // description expected in the refusal.
                foreach (string[] grid in new[] { new[] { "gridInspectionDetails", "Inspection.InspectionDetails", "BLDGINSPDTL", "APBLDGINSPDTLKEY", "Smoke detectors inspection" },
                    new[] { "gridApplicationDetails", "Inspection.BuildingApplication.ApplicationDetails", "APBLDGDTL", "APBLDGDTLKEY", "Owner application" } })
                {
                    // The grid is registered under the "uc_"-prefixed id, which is also the key of
                    // its validation message.
                    GridState gs = new GridState("uc_" + grid[0]) { Bind = grid[1] };
                    a.SetControlValue(gs.ID, gs);
                    // Both rows are deleted in one call, so one is allowed and one refused.
                    gs.DeletedKeys.AddRange(new[] { 2, 3 });
                    a.CallMethod("DeleteGridRows", gs);
                    Assert.Equal("User does not have access to delete " + grid[4] + " details.", a.ValidationMessages[gs.ID]);
                    // Only key 2, whose type has access id 0, is left, so key 3 was deleted and
                    // key 2 refused.
                    Assert.Equal("2", Row(db, grid[3], "1", grid[2]));
                }
            }
        }

        [Fact]
        public void AddsAnInspectionDetailTypeOnce()
        {
            using (TestDb db = Seed())
            {
                VisualApplet a = Open(2);
                // An empty grid bound to the detail collection, which the add handler fills.
                a.SetControlValue("gridInspectionDetails", new GridState("gridInspectionDetails") { Bind = "Inspection.InspectionDetails" });
                for (int i = 0; i < 2; i++)
                {
                    a.CallMethod("OnAddInspectionDetail");
                    VisualApplet popup = Child(a);
                    Assert.Equal("Welririx.CDR.Building.BldgInspectionDetailsPopupApplet", popup.Moniker);
                    // The popup closes with a module, a page and detail type 2. The same type
                    // twice gives one detail row, not two.
                    popup.CloseModalView(new object[] { "Welririx.CDR.Building", "ProjInspectionDetailBlankPage", 2 });
                }
                Assert.Equal("2|2", Row(db, "APBLDGINSPKEY,APBLDGINSPDTLTYPEKEY", "1", "BLDGINSPDTL"));
                // The grid also ends with a single row.
                Assert.Single(((GridState)a.GetControlValue("gridInspectionDetails")).Rows);
            }
        }

        [Fact]
        public void ApplicationDetailsOpenTheApplicationModulesPopups()
        {
            using (TestDb db = Seed())
            {
                VisualApplet a = Open(2);
                a.CallMethod("OnAddDetail");
                PlaceholderApplet popup = (PlaceholderApplet)Child(a);
                // The placeholder receives application key 2, its status ISSUED and true.
                Assert.Equal("Welririx.CDR.Building.BldgApplicationDetailsPopupApplet|2|ISSUED|True", popup.Moniker + "|" + string.Join("|", popup.Arguments));
                // The add popup is closed first, so Child finds only the edit window.
                popup.OnClose();
                a.CallMethod("OnEditDetail");
                Assert.Equal("Welririx.CDR.Building.BldgApplicationDetailApplet", Child(a).Moniker);
            }
        }

        [Fact]
        public void CancelTellsTheOpenerWhetherAnythingWasSaved()
        {
            using (TestDb db = Seed())
            {
                VisualApplet a = Open(3);
                Set(a, "ebInspectionResult", Code, "CANC");
                // Cancelling before any save closes the window, reports false and leaves the
                // result blank.
                a.CallMethod("OnCancelClick");
                Assert.True(a.IsClosed);
                Assert.Equal(new object[] { false }, told);
                Assert.Equal(" ", Row(db, "RESULT", "APBLDGINSPKEY = 3"));

                // After a save on a freshly opened window, cancel reports true.
                a = Record(3, "CANC");
                a.CallMethod("OnCancelClick");
                Assert.Equal(new object[] { true }, told);
            }
        }
    }
    /// <summary>
    /// Runs against the shared Site fixture: the whole page is rendered and posted through a
    /// Browser, and its database is kept between tests of the collection.
    /// </summary>
    [Collection("Site")]
    public class RecordResultSiteTests
    {
        readonly Site site;

        public RecordResultSiteTests(Site site)
        {
            this.site = site;
        }

        [Fact]
        public void OpensWithItsTabsAndDeletesDetailsByTheirRights()
        {
            // The employee and access rows use OR IGNORE and NOT EXISTS so they do not fail when
            // an earlier test already added them. The inspection detail type is guarded by
            // OTHER/Roof/Edit and the application detail type by a CDR path.
            site.Db.Exec(@"
INSERT OR IGNORE INTO EMPLOYEE VALUES ('ADMIN', 'Admin', 'N');
INSERT INTO USERACCESS SELECT 'ADMIN', 'CDR' WHERE NOT EXISTS (SELECT 1 FROM USERACCESS WHERE EMPLOYEEID = 'ADMIN' AND PATH = 'CDR');
INSERT INTO ACCESSITEM VALUES (802, 'OTHER/Roof/Edit'), (803, 'CDR/Building/Application Details/Roof/Edit');
INSERT INTO APBLDGTYPE VALUES (802, 'Garage');
INSERT INTO APBLDG (APBLDGKEY, APNO, APTYPEKEY, BLDGAPPLSTATUS, INSPECTOR) VALUES (802, 'B-802', 802, 'ISSUED', ' ');
INSERT INTO BLDGINSPTYPE (INSPTYPEKEY, INSPTYPE, APTYPEKEY) VALUES (802, 'ROOF', 802);
INSERT INTO BLDGINSP (APBLDGINSPKEY, INSPTYPEKEY, TYPENO, APBLDGKEY, LOC, ASSIGNEDTO, RESULT, ISPARTIAL, COMMENTS) VALUES (802, 802, 1, 802, 'Roof', ' ', ' ', 'N', 'Check nailing');
INSERT INTO BLDGINSPCODEVIOL (CODEVIOLKEY, APBLDGINSPKEY, CODEVIOLATION, VIOLSTATUS) VALUES (802, 802, 'Nailing short', 'OPEN');
INSERT INTO BLDGINSPLOG (LOGKEY, APBLDGINSPKEY, DESCRIPTION) VALUES (802, 802, 'Called ahead');
INSERT INTO BLDGINSPDTLTYPE (APBLDGINSPDTLTYPEKEY, INSPTYPEKEY, ACCESSID, DESCRIPTION) VALUES (802, 802, 802, 'Roof sheathing');
INSERT INTO BLDGINSPDTL VALUES (802, 802, 802);
INSERT INTO APBLDGDTLTYPE VALUES (802, 802, 803, 'Truss sheet');
INSERT INTO APBLDGDTL VALUES (802, 802, 802);");
            Browser b = site.Browser();
            // The applet is launched by moniker and inspection key in the query string.
            b.Get("Default.aspx?launch=Welririx.CDR.Building.BldgInspectionRecordResultApplet&key=802");
            Assert.Equal("802|ROOF|B-802", b.Field("ebInspectionNo") + "|" + b.Field("ebInspectionType") + "|" + b.Field("ebApplicationNumber"));
            foreach (string text in new[] { "Check nailing", "Roof sheathing", "Truss sheet", "Called ahead", "Nailing short" })
                Assert.Contains(text, b.Html);
            // No control on the page is rendered disabled.
            Assert.DoesNotContain("disabled", b.Html);

            // Posts the grid's delete button with row 802 as the selection.
            b.Click("tpgApplViewer9_uc$gridInspectionDetails$del", "tpgApplViewer9_uc$gridInspectionDetails$sel", "802");
            Assert.Contains("User does not have access to delete Roof sheathing inspection details.", b.Html);
            // The refused row is still rendered, and the database still holds it.
            Assert.Contains("Roof sheathing</td>", b.Html);
            Assert.Equal(1L, site.Db.Scalar("SELECT COUNT(*) FROM BLDGINSPDTL WHERE APBLDGINSPKEY = 802"));

            // The application detail's access item lies under CDR, so this delete goes through and
            // the row vanishes from the page and the table.
            b.Click("tpgApplViewer8_uc$gridApplicationDetails$del", "tpgApplViewer8_uc$gridApplicationDetails$sel", "802");
            Assert.DoesNotContain("Truss sheet", b.Html);
            Assert.Equal(0L, site.Db.Scalar("SELECT COUNT(*) FROM APBLDGDTL WHERE APBLDGKEY = 802"));
        }
    }
}
