/*
 * Tests the building inspection viewer, partly through the shared site as ADMIN with OpenPage and
 * partly in-process with InProcess, which gives each test its own seeded TestDb and a reset
 * AppletHost. Seed writes users with different rights, two applications of different types and
 * states, and their inspections and detail types, all keyed from 12002 up. It runs again before
 * each site test, so saves made by earlier tests do not leak in. In-process tests launch the
 * viewer with Open and call its methods by name. They then read the client commands it queued
 * (Cmd), the child applets it launched (Child, Viewers) and the database.
 */
using System;
using System.Collections;
using System.Linq;
using Welririx.Core.AccessControl;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Xunit;

namespace Welririx.CDR.Building.Tests
{
    /// <summary>The inspection viewer: its page through the site (ADMIN), the rest in-process.</summary>
    [Collection("Site")]
    public class ViewerTests
    {
        const string Viewer = "Welririx.CDR.Building.BldgInspectionViewerApplet";
        readonly Site site;

        public ViewerTests(Site site)
        {
            this.site = site;
        }

        // J12TYPE has both rights for type J12Type only, J12HALF its type right only. Application 12002 (state 12002: plans
        // NotRequired, priority and site Require); 12003 (state 12003: site NotRequired, roadway asset). 2030-01-05 is a Saturday.
        static void Seed(TestDb db)
        {
            // Rights are deleted before they are inserted again, and the other rows use OR IGNORE
            // or OR REPLACE, so a second run returns these rows to their seeded values. Inspection
            // type 12002 carries the working-days-only schedule handler, and inspection 12002 is
            // scheduled on that Saturday. Inspections 12003 and 12004 start unscheduled, and 12004
            // belongs to application 12003, which has no address, parcel or property, only an
            // asset with a 10 to 90 feet span.
            db.Exec(@"
INSERT OR IGNORE INTO EMPLOYEE (EMPLOYEEID, NAME) VALUES ('ADMIN', 'Admin'), ('J12ALL', 'a'), ('J12TYPE', 'b'), ('J12HALF', 'c');
DELETE FROM USERACCESS WHERE EMPLOYEEID LIKE 'J12%';
INSERT INTO USERACCESS VALUES ('J12ALL', 'CDR'), ('J12TYPE', 'CDR/Building/Application Types/J12Type'), ('J12TYPE', 'CDR/Building/Status Codes'),
    ('J12HALF', 'CDR/Building/Application Types/J12Type'), ('ADMIN', 'CDR/Building/Application Types/J12Type'), ('ADMIN', 'CDR/Building/Status Codes/Inspection');
INSERT OR REPLACE INTO HANDLER VALUES (12002, 'w', 'Welririx.CDR.Building.ScheduleConditions.WorkingDaysOnly');
INSERT OR REPLACE INTO ADDRESS VALUES (12002, 'J St', '');
INSERT OR REPLACE INTO PARCEL VALUES (12002, 'P-12');
INSERT OR REPLACE INTO PROPERTY VALUES (12002, 'PR-12');
INSERT OR REPLACE INTO ASSET VALUES (12002, 'A-12');
INSERT OR REPLACE INTO APBLDGTYPE VALUES (12002, 'J12Type'), (12003, 'J12Other');
INSERT OR REPLACE INTO PROCSTATE VALUES (12002, 'a'), (12003, 'b');
INSERT OR REPLACE INTO APBLDG (APBLDGKEY, APNO, APTYPEKEY, BLDGAPPLSTATUS, PROCSTATEKEY, ADDRKEY, PARCELKEY, PROPERTYKEY, ASSETKEY, LINEARFROMFEET, LINEARTOFEET, PRIORITY, NOOFPLANS) VALUES
    (12002, 'J12-1', 12002, 'J12ST', 12002, 12002, 12002, 12002, 12002, 0, 0, 'H', 6), (12003, 'J12-2', 12003, 'J12ST', 12003, NULL, NULL, NULL, 12002, 10, 90, 'H', 6);
INSERT OR REPLACE INTO BLDGCONSTRAINT VALUES (12002, 7, 12002, 1), (12003, 9, 12002, 2), (12004, 11, 12002, 2), (12005, 11, 12003, 1);
INSERT OR REPLACE INTO BLDGINSPTYPE (INSPTYPEKEY, INSPTYPE, APTYPEKEY, SCHEDCONDHANDLERKEY) VALUES (12002, 'J12T', 12002, 12002), (12003, 'J12O', 12003, NULL);
INSERT OR REPLACE INTO BLDGINSP (APBLDGINSPKEY, INSPTYPEKEY, TYPENO, APBLDGKEY, LOC, SCHEDDTTM, RESULT, ISPARTIAL) VALUES
    (12002, 12002, 1, 12002, 'Lot 12', '2030-01-05 09:00:00', ' ', 'N'), (12003, 12002, 2, 12002, 'Lot 12b', NULL, ' ', 'N'), (12004, 12003, 1, 12003, 'Road', NULL, ' ', 'N');
INSERT OR REPLACE INTO BLDGINSPCODEVIOL (CODEVIOLKEY, APBLDGINSPKEY, CODEVIOLATION, VIOLSTATUS) VALUES (12002, 12002, 'J12 viol', 'OPEN');
INSERT OR REPLACE INTO BLDGINSPLOG (LOGKEY, APBLDGINSPKEY, DESCRIPTION) VALUES (12002, 12002, 'J12 log');
INSERT OR REPLACE INTO ACCESSITEM VALUES (12002, 'CDR/Building/Inspection Details/J12/Edit');
INSERT OR REPLACE INTO ACCESSITEM VALUES (12003, 'CDR/Building/Application Types/J12Type/Detail/Edit');
INSERT OR REPLACE INTO BLDGINSPDTLTYPE (APBLDGINSPDTLTYPEKEY, INSPTYPEKEY, ACCESSID, DESCRIPTION) VALUES (12002, 12002, 12002, 'J12 detail'), (12003, 12002, 12003, 'J12 own');");
        }

        /// <summary>
        /// Each in-process test gets a fresh database, disposed when the test returns, and the host
        /// is reset after seeding so that no applet from an earlier test is still open.
        /// </summary>
        static void InProcess(Action<TestDb> test)
        {
            using (TestDb db = new TestDb())
            {
                Seed(db);
                AppletHost.Reset();
                test(db);
            }
        }

        static InfoViewerApplet Open(string user, params object[] args)
        {
            // Signing in comes first because the viewer works with whoever is the default user;
            // some tests later switch that user between calls on the same viewer.
            AppletHost.DefaultUser = AccessUser.SignIn(user);
            return (InfoViewerApplet)AppletHost.Current.Launch(Viewer, args);
        }

        static IInspection Insp(VisualApplet v) => (IInspection)v.CompList.GetByID("Inspection");

        /// <summary>
        /// Single throws unless exactly one child of v has a moniker with that ending.
        /// </summary>
        static VisualApplet Child(VisualApplet v, string moniker) => AppletHost.Current.Applets.Single(a => a.Parent == v && a.Moniker.EndsWith(moniker));

        static object Cmd(VisualApplet v, string key)
        {
            // Takes the last command with the key, so after several moves it reflects the newest
            // state. It returns the first of Visible, Value or Disabled that the command's type
            // has, or null when no such command was queued.
            ClientCommand c = v.ClientCommands.LastOrDefault(x => x.Key == key);
            return c == null ? null : new[] { "Visible", "Value", "Disabled" }.Select(p => c.GetType().GetProperty(p)).First(p => p != null).GetValue(c, null);
        }

        /// <summary>
        /// Describes each open placeholder as its short moniker with its arguments, sorted, so the
        /// assertion ignores launch order; for example, an address viewer launched with 12002 and
        /// true reads AddressViewerApplet(12002,True).
        /// </summary>
        static string Viewers() => string.Join(" ", AppletHost.Current.Applets.OfType<PlaceholderApplet>().Select(p => p.Moniker.Split('.').Last() + "(" + string.Join(",", p.Arguments) + ")").OrderBy(s => s));

        Browser OpenPage()
        {
            // Seeding first undoes changes other tests left in the shared database, such as a
            // saved location.
            Seed(site.Db);
            Browser b = site.Browser();
            b.Get("Default.aspx?launch=" + Viewer + "&key=12002");
            Assert.Equal("12002", b.Field("ebInspectionNo"));
            return b;
        }

        [Fact]
        public void OpensByKeyWithItsTabsRightsAndNoAssetBox()
        {
            Browser b = OpenPage();
            Assert.Contains("J12 viol", b.Html);
            Assert.Contains("J12 log", b.Html);
            Assert.Contains("Lot 12b", b.Html);
            Assert.Contains("mcInspRecordResults", b.Html);
            // The asset box is absent from the page even though application 12002 has an asset.
            Assert.Null(b.Field("ebAsset"));

            InProcess(db =>
            {
                InfoViewerApplet v = Open("J12ALL", 12002, true);
                Assert.EndsWith("/BldgInspectionViewer.aspx", v.OpenedUrl);
                v.CallMethod("OnInspRecordResults");
                VisualApplet rr = Child(v, "RecordResultApplet");
                Assert.EndsWith("/BldgInspectionRecordResult.aspx", rr.OpenedUrl);
                // The record-result child opens as a zoom view.
                Assert.Equal(true, rr.GetStateValue("IsZoomView"));
            });
        }

        [Fact]
        public void ConstraintsHideAndDisableFieldsAndFollowNextAsCommands()
        {
            Browser b = OpenPage();
            // The second pass runs after a save, which shows that the constraints survive a
            // postback.
            for (int i = 0; i < 2; i++)
            {
                Assert.Null(b.Field("ebNoOfPlans"));
                Assert.Matches("\\$ebPriority\" disabled", b.Html);
                Assert.Matches("\\$ebAddress\" disabled", b.Html);
                b.Click("btSave");
            }

            InProcess(db =>
            {
                InfoViewerApplet v = Open("J12ALL", 12002);
                // InfoKeys is the list MoveNext and MovePrevious step through, here 12002 and then
                // 12004.
                v.InfoKeys = new ArrayList { 12002, 12004 };
                v.SetControlValue("tabPage2_uc_ebNoOfPlans", "");
                v.SetControlValue("tabPage3_uc_ebAddress", "");
                v.CallMethod("MoveNext");
                // Inspection 12004 belongs to application 12003, whose state does not require a
                // site, so the address and its tab are hidden while the plans box and the first
                // tab are shown; moving back to 12002 reverses each of these.
                Assert.Equal(false, Cmd(v, "CmdSetControlAttribute|tabPage3_uc_ebAddress|Visible"));
                Assert.Equal(false, Cmd(v, "CmdShowTab|tabPage3"));
                Assert.Equal(true, Cmd(v, "CmdSetControlAttribute|tabPage2_uc_ebNoOfPlans|Visible"));
                Assert.Equal(true, Cmd(v, "CmdShowTab|tabPage1"));
                v.CallMethod("MovePrevious");
                Assert.Equal(true, Cmd(v, "CmdSetControlAttribute|tabPage3_uc_ebAddress|Visible"));
                Assert.Equal(false, Cmd(v, "CmdSetControlAttribute|tabPage2_uc_ebNoOfPlans|Visible"));
                Assert.Equal(true, Cmd(v, "CmdShowTab|tabPage3"));
            });
        }

        [Fact]
        public void SaveWithARefusedValueSavesNothingEvenWhenPressedAgainAndCloseStillWorks()
        {
            Browser b = OpenPage();
            // An impossible date and a new location go in the same post, and the refused date
            // keeps the location from being saved as well.
            b.Click("btSave", "tabPage1_uc$ebScheduledDateTime", "2030-13-45 25:00", "tabPage1_uc$ebLocation", "Lot 12x");
            Assert.Contains("Invalid value &#39;2030-13-45 25:00&#39;", b.Html);
            Assert.DoesNotContain("The record was saved.", b.Html);
            Assert.Equal("Lot 12", site.Db.Scalar("SELECT LOC FROM BLDGINSP WHERE APBLDGINSPKEY = 12002"));
            // Pressing Save again repeats the error rather than saving the rest.
            b.Click("btSave");
            Assert.Contains("Invalid value &#39;2030-13-45 25:00&#39;", b.Html);
            Assert.Equal("Lot 12", site.Db.Scalar("SELECT LOC FROM BLDGINSP WHERE APBLDGINSPKEY = 12002"));
            // Close still works with the bad value pending; afterwards the inspection number field
            // is gone.
            b.Click("btClose");
            Assert.Null(b.Field("ebInspectionNo"));
        }

        [Fact]
        public void NextAndPreviousReloadTheRecordAndItsAccess()
        {
            InProcess(db =>
            {
                // J12TYPE has rights only for type J12Type, so on 12004, of type J12Other, the
                // hidden tab is shown, reports are disabled and Record Results is hidden; back on
                // 12002 the tab hides again and Record Results returns.
                InfoViewerApplet v = Open("J12TYPE", 12002);
                v.InfoKeys = new ArrayList { 12002, 12004 };
                v.CallMethod("MoveNext");
                Assert.Equal("Road", Insp(v).Location);
                Assert.Equal(true, Cmd(v, "CmdShowTab|tabPageHidden"));
                Assert.Equal(true, Cmd(v, "CmdSetInternalButtonDisabled|btReports"));
                Assert.Equal(false, Cmd(v, "CmdSetActionButtonCommandsVisibility|mcInspRecordResults"));
                v.CallMethod("MovePrevious");
                Assert.Equal("Lot 12", Insp(v).Location);
                Assert.Equal(false, Cmd(v, "CmdShowTab|tabPageHidden"));
                Assert.Equal(true, Cmd(v, "CmdSetActionButtonCommandsVisibility|mcInspRecordResults"));
            });
        }

        [Fact]
        public void EditNeedsUpdateRightsAndSaveChecksOnlyAChangedSchedule()
        {
            Browser b = OpenPage();
            Uri before = b.Location;
            // On the site, ADMIN's edit click navigates to another page that still shows
            // inspection 12002.
            b.Click("wrinfo");
            Assert.NotEqual(before, b.Location);
            Assert.Equal("12002", b.Field("ebInspectionNo"));

            InProcess(db =>
            {
                InfoViewerApplet v = Open("J12HALF", 12002);
                // J12HALF lacks the status-code right that J12TYPE and J12ALL have, so the edit is
                // refused with a message and the viewer stays open.
                v.CallMethod("InfoEditButtonClicked", Viewer);
                Assert.Contains("You do not have the right to edit this inspection.", v.Messages);
                Assert.False(v.IsClosed);

                AppletHost.DefaultUser = AccessUser.SignIn("J12ALL");
                // The binds map control ids to inspection properties, so values set with
                // SetControlValue reach UpdateRule.
                v.Binds["loc"] = "Inspection.Location";
                v.Binds["sched"] = "Inspection.ScheduledDateTime";
                Func<string, object> col = c => db.Scalar("SELECT " + c + " FROM BLDGINSP WHERE APBLDGINSPKEY = 12002");
                v.SetControlValue("loc", "Lot 12n");
                // The stored schedule is a Saturday, yet saving only the location succeeds,
                // because the schedule condition is checked only when the schedule changes.
                Assert.True(v.CallMethod("UpdateRule").IsSuccess);
                Assert.Equal("Lot 12n", col("LOC"));
                v.SetControlValue("sched", "2030-01-12 09:00");
                // 2030-01-12 is seven days after the seeded Saturday and so is also a Saturday,
                // and the working-days rule refuses it, leaving the stored value in place;
                // 2030-01-07 is a Monday and passes.
                Assert.False(v.CallMethod("UpdateRule").IsSuccess);
                Assert.Equal("2030-01-05 09:00:00", col("SCHEDDTTM"));
                v.SetControlValue("sched", "2030-01-07 09:00");
                Assert.True(v.CallMethod("UpdateRule").IsSuccess);
                Assert.Equal("2030-01-07 09:00:00", col("SCHEDDTTM"));

                // With rights, the edit button closes this viewer and leaves a single viewer for
                // the same key.
                v.CallMethod("InfoEditButtonClicked", Viewer);
                Assert.True(v.IsClosed);
                Assert.Equal(12002, ((InfoViewerApplet)AppletHost.Current.Applets.Single()).InfoKey);
            });
        }

        [Fact]
        public void SaveSetsAndClearsTheScheduledAndAssignedFlags()
        {
            InProcess(db =>
            {
                InfoViewerApplet v = Open("J12ALL", 12003);
                v.Binds["sched"] = "Inspection.ScheduledDateTime";
                v.Binds["insp"] = "Inspection.AssignedTo.EmployeeID";
                // SQLite's || joins the two flag columns, so YY means scheduled and assigned.
                Func<object> flags = () => db.Scalar("SELECT ISSCHEDULED || ISASSIGNED FROM BLDGINSP WHERE APBLDGINSPKEY = 12003");
                // 2030-01-07 is a Monday, so the working-days rule on inspection 12003's type
                // accepts it.
                v.SetControlValue("sched", "2030-01-07 09:00");
                v.SetControlValue("insp", "J12ALL");
                Assert.True(v.CallMethod("UpdateRule").IsSuccess);
                Assert.Equal("YY", flags());
                // Clearing both fields sets both flags back to N.
                v.SetControlValue("sched", "");
                v.SetControlValue("insp", "");
                Assert.True(v.CallMethod("UpdateRule").IsSuccess);
                Assert.Equal("NN", flags());
            });
        }

        [Fact]
        public void ViewerButtonsOpenOnlyAboveTheKeyLimits()
        {
            InProcess(db =>
            {
                string[] buttons = { "OnParcelInfoViewer", "OnPropertyInfoViewer", "OnAddressInfoViewer", "OnAssetInfoViewer", "OnApplicationViewer" };
                InfoViewerApplet v = Open("J12ALL", 12002);
                // Application 12002 has address, parcel, property and asset keys, so all five
                // viewers open.
                foreach (string button in buttons)
                    v.CallMethod(button);
                Assert.Equal("AddressViewerApplet(12002,True) AssetInfoViewerApplet(12002) BldgApplicationViewerApplet(12002) ParcelViewerApplet(12002) PropertyViewerApplet(12002)", Viewers());
                AppletHost.Reset();
                // Inspection 12004's application has no address, parcel or property, so only the
                // application viewer opens, along with a roadway viewer that is given the asset
                // key and the 10 to 90 feet span.
                v = Open("J12ALL", 12004);
                foreach (string button in buttons)
                    v.CallMethod(button);
                Assert.Equal("BldgApplicationViewerApplet(12003) RoadwayInfoViewerApplet(12002,10,90,True)", Viewers());
            });
        }

        [Fact]
        public void HistoryRecordsResultsForOneOrSeveralAndReloads()
        {
            InProcess(db =>
            {
                // Right after launch, J12HALF's viewer is the only applet, so Single finds it; its
                // record-results link is hidden.
                Open("J12HALF", 12002).CallMethod("Rule_swpHistory", "tabHistory");
                Assert.Equal(false, Cmd(AppletHost.Current.Applets.Single(), "CmdSetControlAttribute|recordResultsLink|Visible"));
                InfoViewerApplet v = Open("J12ALL", 12002);
                v.CallMethod("Rule_swpHistory", "tabHistory");
                Assert.Equal(true, Cmd(v, "CmdSetControlAttribute|recordResultsLink|Visible"));
                // The history grid lists every inspection of the same application, here 12002 and
                // 12003, and allows several to be selected.
                GridState history = new GridState("tabHistory_uc_historyGrid") { Bind = "Inspection.BuildingApplication.Inspections", MultiSelect = true };
                v.SetControlValue(history.ID, history);
                v.CallMethod("OnRecordResult");
                Assert.Contains("Select at least one inspection to record results for.", v.Messages);
                Assert.Equal(2, history.Rows.Count);

                history.SetSelection(new[] { "12002", "12003" });
                // Two selected rows open the group record-result page, while one selected row
                // opens the single record-result applet for that inspection.
                v.CallMethod("OnRecordResult");
                Assert.EndsWith("/BldgInspectionRecordResultGroup.aspx", Child(v, "GroupApplet").OpenedUrl);
                history.SetSelection(new[] { "12003" });
                v.CallMethod("OnRecordResult");
                VisualApplet rr = Child(v, "RecordResultApplet");
                Assert.Equal(12003, Insp(rr).InspectionKey);

                // Results and a log row change in the database before the child closes, which
                // shows that the viewer reloads both its own inspection and the application's
                // inspection list.
                db.Exec("UPDATE BLDGINSP SET RESULT = 'APPR' WHERE APBLDGINSPKEY IN (12002, 12003); INSERT INTO BLDGINSPLOG (LOGKEY, APBLDGINSPKEY) VALUES (12003, 12002);");
                rr.CloseView(true, new object[] { true });
                Assert.Equal("APPR", Insp(v).InspectionResult.Code);
                Assert.Equal(2, Insp(v).Log.Count);
                Assert.Equal("APPR", Insp(v).BuildingApplication.Inspections.Cast<IInspection>().Single(i => i.InspectionKey == 12003).InspectionResult.Code);
            });
        }

        [Fact]
        public void DetailsAddThroughPopupsAndDeleteWithRights()
        {
            InProcess(db =>
            {
                InfoViewerApplet v = Open("J12ALL", 12002);
                // Binding the grid to the inspection's details lets added and deleted rows appear
                // in this state.
                GridState details = new GridState("tpgApplViewer9_uc_gridInspectionDetails") { Bind = "Inspection.InspectionDetails" };
                v.SetControlValue(details.ID, details);
                foreach (int type in new[] { 12002, 12003 })
                {
                    v.CallMethod("OnAddInspectionDetail");
                    // Closing the popup with an assembly, a page name and a detail type key adds
                    // one detail of that type, so the loop adds one of each type.
                    Child(v, "PopupApplet").CloseModalView(new object[] { "Welririx.CDR.Building", "ProjInspectionDetailBlankPage", type });
                }
                Assert.Equal(2, details.Rows.Count);
                // This is the key of the type 12002 detail, whose access item lies under
                // Inspection Details rather than under the J12Type path.
                object key = db.Scalar("SELECT APBLDGINSPDTLKEY FROM BLDGINSPDTL WHERE APBLDGINSPKEY = 12002 AND APBLDGINSPDTLTYPEKEY = 12002");
                v.CallMethod("OnAddDetail");
                // The application details popup gets the application key, the application's status
                // and true.
                Assert.Equal("BldgApplicationDetailsPopupApplet(12002,J12ST,True)", Viewers());

                // J12TYPE may delete the J12 own detail only: the other row stays.
                details.DeletedKeys.AddRange(details.Rows.Select(r => Convert.ToInt32(r.Key)).ToList());
                AppletHost.DefaultUser = AccessUser.SignIn("J12TYPE");
                v.CallMethod("DeleteGridRows", details);
                Assert.Equal("User does not have access to delete J12 detail inspection details.", v.ValidationMessages[details.ID]);
                // The refused row stays both in the grid and in the table, while the other row is
                // removed.
                Assert.Equal(Convert.ToString(key), GridState.KeyText(Assert.Single(details.Rows).Key));
                Assert.Equal(Convert.ToString(key), db.Scalar("SELECT GROUP_CONCAT(APBLDGINSPDTLKEY) FROM BLDGINSPDTL WHERE APBLDGINSPKEY = 12002"));
                details.DeletedKeys.Clear();
                details.DeletedKeys.Add(Convert.ToInt32(key));
                // J12ALL, with rights over all of CDR, can delete the remaining detail.
                AppletHost.DefaultUser = AccessUser.SignIn("J12ALL");
                v.CallMethod("DeleteGridRows", details);
                Assert.Empty(details.Rows);
                // Scalar returns null once no detail row is left for the inspection.
                Assert.Null(db.Scalar("SELECT APBLDGINSPDTLKEY FROM BLDGINSPDTL WHERE APBLDGINSPKEY = 12002"));
            });
        }
    }
}
