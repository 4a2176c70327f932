/*
 * Covers the result code popup and the window that records one result for several inspections at
 * once. The constructor seeds a fresh database per test and signs in INSP1; Dispose drops the
 * database. OpenGroup creates a result code popup applet to act as opener and calls the group
 * applet with inspection keys, storing the callback values in closedWith. OpenPopup then opens the
 * result code popup from the group's result box and runs InitialLoad. Codes re-reads the popup's
 * grid and lists its keys, which most assertions compare.
 */
using System;
using System.Linq;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Xunit;

namespace Welririx.CDR.Building.Tests
{
    /// <summary>The result code popup and recording one result for several inspections.</summary>
    public class ResultCodeTests : IDisposable
    {
        /// <summary>
        /// Moniker of the result code popup; OpenGroup also uses a bare instance of it as the
        /// opener.
        /// </summary>
        const string Popup = "Welririx.CDR.Building.BldgInspectionResultCodePopupApplet";
        const string Group = "Welririx.CDR.Building.BldgInspectionRecordResultGroupApplet";
        /// <summary>
        /// Created per test, since xUnit builds a new instance for each test and Dispose drops the
        /// database.
        /// </summary>
        readonly TestDb db = new TestDb();

        // Types: FOOT(2) and FRAME(3) share group A; FRAME also has group B; FINAL(4) has a show-all group; ELEC(5) none.
        public ResultCodeTests()
        {
            // Group A (2) links APPR and CORR, group B (3) links CORR, NOACC and OLD, and group
            // All (4) is show-all. OLD has expired and NEW is not yet effective. Inspections 2 and
            // 3 are FRAME, 4 is FOOT, 5 and 7 are FINAL, and 6 and 8 are ELEC; 6 already holds
            // CORR.
            db.Exec(@"
INSERT INTO EMPLOYEE (EMPLOYEEID, NAME, ISINSPECTOR) VALUES ('INSP1', 'Ann', 'Y'), ('CLERK', 'Cy', 'N');
INSERT INTO BLDGINSPTYPE (INSPTYPEKEY, INSPTYPE) VALUES (2, 'FOOT'), (3, 'FRAME'), (4, 'FINAL'), (5, 'ELEC');
INSERT INTO BLDGINSPRESULT (CODE, DESCRIPTION, CHECKFORPARTIAL, RESULTACTION, EFFECTIVEDATE, EXPIREDATE) VALUES
    ('APPR', 'Approved', 'N', 2, NULL, NULL), ('CORR', 'Corrections', 'N', 0, NULL, NULL), ('NOACC', 'No access', 'N', 0, NULL, NULL),
    ('CANC', 'Cancelled', 'N', 0, NULL, NULL), ('OLD', 'Retired', 'N', 0, NULL, '2001-01-01 00:00:00'), ('NEW', 'Future', 'N', 0, '2090-01-01 00:00:00', NULL);
INSERT INTO BLDGFILTERGROUP VALUES (2, 'A', 1, 'N'), (3, 'B', 1, 'N'), (4, 'All', 1, 'Y');
INSERT INTO BLDGFILTERGROUPINSPTYPE VALUES (2, 2, 2), (3, 2, 3), (4, 3, 3), (5, 4, 4);
INSERT INTO BLDGINSPRESULTGROUPLINK VALUES (2, 2, 'APPR'), (3, 2, 'CORR'), (4, 3, 'CORR'), (5, 3, 'NOACC'), (6, 3, 'OLD');
INSERT INTO BLDGINSP (APBLDGINSPKEY, INSPTYPEKEY, RESULT, INSPECTEDBY, RESULTBY) VALUES
    (2, 3, ' ', ' ', ' '), (3, 3, ' ', ' ', ' '), (4, 2, ' ', ' ', ' '), (5, 4, ' ', ' ', ' '), (6, 5, 'CORR', ' ', ' '), (7, 4, ' ', ' ', ' '), (8, 5, ' ', ' ', ' ');");
            AppletHost.Reset();
            AppletHost.DefaultUser = AccessUser.SignIn("INSP1");
        }

        public void Dispose()
        {
            db.Dispose();
        }

        /// <summary>
        /// Values the group window passes back to its opener when it saves; null until then.
        /// </summary>
        object[] closedWith;

        /// <summary>Opens the group window as the viewer does, from an opener that records what it is called back with.</summary>
        VisualApplet OpenGroup(params object[] keys)
        {
            VisualApplet opener = AppletHost.Current.Create(Popup);
            // The keys are passed as separate arguments, one per inspection.
            Assert.True(opener.CallChildApplet(Group, values => { closedWith = values; return Result.Success; }, keys).IsSuccess);
            VisualApplet group = AppletHost.Current.Applets.Single(a => a.Parent == opener);
            Assert.EndsWith("/BldgInspectionRecordResultGroup.aspx", group.OpenedUrl);
            // Binds the page would set, so the typed code and inspector reach the inspections.
            group.Binds["ebInspResult"] = "Inspection.InspectionResult.Code";
            group.Binds["ebInspBy"] = "Inspection.InspectedBy.EmployeeID";
            group.SetControlValue("ebInspResult", "");
            group.SetControlValue("ebInspBy", "");
            return group;
        }

        /// <summary>The popup the group window opens for these inspections, loaded as its page's first load does.</summary>
        static VisualApplet OpenPopup(VisualApplet group, GridState grid)
        {
            // The popup writes its selection back into the box named here.
            group.VContext.SourceID = "ebInspResult";
            Assert.True(group.CallMethod("OnResultCodePopup").IsSuccess);
            VisualApplet popup = AppletHost.Current.Applets.Single(a => a.Parent == group);
            Assert.EndsWith("/BldgInspectionResultCodePopup.aspx", popup.OpenedUrl);
            // The grid is registered before InitialLoad so the first load fills it.
            popup.SetControlValue("gInspResult", grid);
            popup.Binds["ebResultCode"] = "InspectionResult.Code";
            popup.Binds["ebCodeDesc"] = "InspectionResult.Description";
            Assert.True(popup.CallMethod("InitialLoad").IsSuccess);
            return popup;
        }

        /// <summary>The rows the page renders: the grid re-read from its bound collection.</summary>
        static string Codes(GridState grid)
        {
            // Refresh re-reads the bound collection, so the rows reflect the latest search or
            // delete.
            grid.Refresh(true);
            return string.Join(",", grid.Rows.Select(r => r.Key));
        }

        [Fact]
        public void GroupWindowRecordsThePickedCodeOnEveryInspection()
        {
            VisualApplet group = OpenGroup(2, 3);
            group.SetControlValue("ebInspBy", "INSP1");
            GridState grid = new GridState("gInspResult") { Bind = "InspectionResults" };
            VisualApplet popup = OpenPopup(group, grid);
            // Both inspections are FRAME, so the list is the union of groups A and B less the
            // expired OLD.
            Assert.Equal("APPR,CORR,NOACC", Codes(grid));
            grid.SetSelection(new[] { "CORR" });
            // Selecting a row closes the popup and copies its key into the group's result box.
            popup.CallMethod("OnInspectionResultSelect");
            Assert.True(popup.IsClosed);
            Assert.Equal("CORR", group.GetControlValue("ebInspResult"));

            Assert.True(group.CallMethod("OnSave").IsSuccess);
            Assert.Equal(new object[] { true }, closedWith);
            // One save writes the result, inspector, result-by and time onto both inspections.
            Assert.Equal(2L, db.Scalar("SELECT COUNT(*) FROM BLDGINSP WHERE RESULT = 'CORR' AND INSPECTEDBY = 'INSP1' AND RESULTBY = 'INSP1' AND RESULTDTTM IS NOT NULL"));
            // One log entry per inspection.
            Assert.Equal(2L, db.Scalar("SELECT COUNT(*) FROM BLDGINSPLOG"));
        }

        [Fact]
        public void PopupListsEveryCodeForTwoTypesAShowAllGroupOrNoGroup()
        {
            // Keys 2,4 are two different types (FRAME and FOOT), keys 5,7 are FINAL in the
            // show-all group, and keys 6,8 are ELEC, which has no group.
            foreach (object[] keys in new[] { new object[] { 2, 4 }, new object[] { 5, 7 }, new object[] { 6, 8 } })
            {
                GridState grid = new GridState("gInspResult") { Bind = "InspectionResults" };
                VisualApplet popup = OpenPopup(OpenGroup(keys), grid);
                // Each pair lists every effective code: OLD has expired and NEW is not yet
                // effective.
                Assert.Equal("APPR,CANC,CORR,NOACC", Codes(grid));
                popup.SetControlValue("ckEffectiveOnly", false);
                popup.SetControlValue("ebCodeDesc", "re");
                // With effective-only off, the search on description "re" matches Corrections,
                // Future and Retired, giving CORR, NEW and OLD.
                popup.CallMethod("OnInspectionResultSearch");
                Assert.Equal("CORR,NEW,OLD", Codes(grid));
            }
        }

        [Fact]
        public void PopupSearchesWithinTheGroupsClearsSelectsAndCloses()
        {
            // A group's first link names a code that is no longer in the code table.
            db.Exec("UPDATE BLDGINSPRESULTGROUPLINK SET LINKKEY = LINKKEY + 10; INSERT INTO BLDGINSPRESULTGROUPLINK VALUES (2, 2, 'GONE');");
            VisualApplet group = OpenGroup(2, 3);
            // The group box's partial value "OR" is carried into the popup as its first filter,
            // leaving only CORR.
            group.SetControlValue("ebInspResult", "OR");
            GridState grid = new GridState("gInspResult") { Bind = "InspectionResults" };
            VisualApplet popup = OpenPopup(group, grid);
            Assert.Equal("CORR", Codes(grid));
            popup.SetControlValue("ebResultCode", "OR");
            popup.CallMethod("OnClearSearchCriteria");
            Assert.Equal("", popup.GetControlValue("ebResultCode"));
            popup.SetControlValue("ckEffectiveOnly", false);
            popup.CallMethod("OnInspectionResultSearch");
            // The union of FRAME's groups with the expired OLD included. GONE is absent because it
            // is not in the code table, and NEW because no group links it.
            Assert.Equal("APPR,CORR,NOACC,OLD", Codes(grid));

            // Nothing is selected, so selecting keeps the popup open.
            popup.CallMethod("OnInspectionResultSelect");
            Assert.False(popup.IsClosed);
            popup.CallMethod("OnInspectionResultClose");
            Assert.True(popup.IsClosed);
            // Closing without a selection leaves the group box as typed.
            Assert.Equal("OR", group.GetControlValue("ebInspResult"));
        }

        [Fact]
        public void PopupRefusesDeletingACodeInUseAndReloadsWithoutADeletedCode()
        {
            GridState grid = new GridState("gInspResult") { Bind = "InspectionResults" };
            VisualApplet popup = OpenPopup(OpenGroup(2, 3), grid);
            // CORR is held by inspection 6, so the whole delete is refused and NOACC is kept too.
            grid.DeletedKeys.AddRange(new[] { "NOACC", "CORR" });
            popup.CallMethod("DeleteGridRows", grid);
            Assert.Equal("The result code cannot be deleted because it is currently in use.", popup.Messages.Single());
            Assert.Equal("APPR,CORR,NOACC", Codes(grid));

            grid.DeletedKeys.Clear();
            grid.DeletedKeys.Add("NOACC");
            // On its own NOACC is deleted, and the code table drops from six rows to five.
            Assert.True(popup.CallMethod("DeleteGridRows", grid).IsSuccess);
            Assert.DoesNotContain("NOACC", Codes(grid).Split(','));
            Assert.Equal(5L, db.Scalar("SELECT COUNT(*) FROM BLDGINSPRESULT"));
        }

        [Fact]
        public void GroupSaveNeedsACodeValidForEachTypeAndAnInspector()
        {
            // Inspection 2 is FRAME and 4 is FOOT, so a code must be valid for both types.
            VisualApplet group = OpenGroup(2, 4);
            // NOACC is linked only through group B, which FOOT is not in.
            group.SetControlValue("ebInspResult", "NOACC");
            group.CallMethod("OnSave");
            Assert.Equal("Invalid Inspection Result", group.ValidationMessages["ebInspResult"]);
            group.ValidationMessages.Clear();
            // APPR is linked through group A, which holds both types.
            group.SetControlValue("ebInspResult", "APPR");
            group.SetControlValue("ebInspBy", "CLERK");
            group.CallMethod("OnSave");
            Assert.Equal("Invalid Inspector", group.ValidationMessages["ebInspBy"]);
            // A value the page refused (its message set as the page does) stops the save too.
            group.ValidationMessages.Clear();
            group.SetControlValue("ebInspBy", "INSP1");
            group.Binds["ebInspStartedDate"] = "Inspection.StartDateTime";
            // SetControlValue returns a Result whose description is the refusal message, and it is
            // stored the way the page stores it.
            group.SetValidationMessage("ebInspStartedDate", group.SetControlValue("ebInspStartedDate", "2026-02-30 09:00").Description);
            // The call itself succeeds; the refusal shows only as an open window and unwritten
            // rows.
            Assert.True(group.CallMethod("OnSave").IsSuccess);
            Assert.False(group.IsClosed);
            Assert.Equal(0L, db.Scalar("SELECT COUNT(*) FROM BLDGINSP WHERE APBLDGINSPKEY IN (2, 4) AND RESULT <> ' '"));
        }
    }
}
