using System;
using System.Collections.Specialized;
using System.Linq;
using System.Text.RegularExpressions;
using Welririx.Core.AccessControl;
using Welririx.UI.Web;
using Welririx.UI.Web.Compass;
using Welririx.UI.Web.Controls;
using Xunit;

namespace Welririx.CDR.Building.Tests
{
    /// <summary>The inspector's to-do list, as the to-do host and the list's own page drive it.</summary>
    public class ToDoListTests
    {
        const string Moniker = "Welririx.CDR.Building.BldgInspectionCheckToDoListApplet";

        /// <summary>
        /// Formats a date relative to today, so one application stays unexpired (tomorrow) and
        /// another is already expired (yesterday) whenever the tests run.
        /// </summary>
        static string Day(int days)
        {
            return DateTime.Today.AddDays(days).ToString("yyyy-MM-dd HH:mm:ss");
        }

        static TestDb Fill()
        {
            TestDb db = new TestDb();
            // The inspection rows are chosen so that only 2 and 3 qualify for INSP1: 4 has result
            // CANC, 5 belongs to INSP2, and 6 is on B-3, which expired yesterday, while B-2 has no
            // expiry and still counts.
            db.Exec(@"
INSERT INTO EMPLOYEE (EMPLOYEEID, NAME, ISINSPECTOR) VALUES ('INSP1', 'Ann', 'Y'), ('INSP2', 'Bob', 'Y');
INSERT INTO APBLDGTYPE VALUES (2, 'Residential');
INSERT INTO BLDGINSPTYPE (INSPTYPEKEY, INSPTYPE, APTYPEKEY) VALUES (2, 'FRAME', 2);
INSERT INTO APBLDG (APBLDGKEY, APNO, APTYPEKEY, BLDGAPPLSTATUS, EXPIREDTTM) VALUES
    (2, 'B-1', 2, 'ISSUED', '" + Day(1) + "'), (3, 'B-2', 2, 'ISSUED', NULL), (4, 'B-3', 2, 'ISSUED', '" + Day(-1) + @"');
INSERT INTO BLDGINSP (APBLDGINSPKEY, INSPTYPEKEY, TYPENO, APBLDGKEY, SCHEDDTTM, ASSIGNEDTO, RESULT) VALUES
    (2, 2, 1, 2, '2030-01-09 09:00:00', 'INSP1', ' '), (3, 2, 1, 3, '2030-01-08 09:00:00', 'INSP1', ' '),
    (4, 2, 1, 2, '2030-01-07 09:00:00', 'INSP1', 'CANC'), (5, 2, 1, 2, '2030-01-07 09:00:00', 'INSP2', ' '),
    (6, 2, 1, 4, '2030-01-07 09:00:00', 'INSP1', ' ');");
            AppletHost.Reset();
            AppletHost.DefaultUser = AccessUser.SignIn("INSP1");
            return db;
        }

        /// <summary>
        /// Gives the row keys in grid order, so an equality check also checks the sort.
        /// </summary>
        static object[] Keys(GridState state)
        {
            return state.Rows.Select(r => r.Key).ToArray();
        }

        static VisualApplet Host(Grid grid)
        {
            // Follows the host page's steps: name the grid, fill it for the applet's current user
            // with no options, then register the same GridState as the grid's control value, so
            // that selections later made on grid.State are what the applet's commands read.
            VisualApplet applet = AppletHost.Current.Launch(Moniker);
            IToDoList list = (IToDoList)applet;
            list.SetToDoListGridId(grid.ID);
            list.InitializeToDoListGrid(grid, applet.CurrentUser, new StringDictionary());
            applet.SetControlValue(grid.ID, grid.State);
            return applet;
        }

        [Fact]
        public void HostGridListsTheInspectorsOpenUnexpiredInspectionsByScheduleAndRefreshesForAnotherUser()
        {
            using (Fill())
            {
                Grid grid = new Grid { ID = "gBldgInspections" };
                IToDoList list = (IToDoList)Host(grid);
                // 3 comes before 2 because 3 is scheduled on the 8th and 2 on the 9th.
                Assert.Equal(new object[] { 3, 2 }, Keys(grid.State));
                // Reloading for INSP2 refills the same state and replaces INSP1's rows with 5
                // alone.
                list.UpdateToDoListGrid(grid.ID, grid.State, AccessUser.SignIn("INSP2"), new StringDictionary());
                Assert.Equal(new object[] { 5 }, Keys(grid.State));
            }
        }

        [Fact]
        public void RecordResultsOpensForTheSelectedRowOnlyAndTheListReloadsWhenItCloses()
        {
            using (TestDb db = Fill())
            {
                Grid grid = new Grid { ID = "gBldgInspections" };
                VisualApplet applet = Host(grid);
                // With nothing selected, Record Results opens no child, so the list applet is
                // still the only one.
                applet.CallMethod("OnRecordResult", grid.ID);
                Assert.Single(AppletHost.Current.Applets);
                grid.State.SetSelection(new[] { "3" });
                applet.CallMethod("OnRecordResult", grid.ID);
                // Single also fails if more than one child was opened.
                VisualApplet child = AppletHost.Current.Applets.Single(a => a.Parent == applet);
                Assert.Equal("Welririx.CDR.Building.BldgInspectionRecordResultApplet", child.Moniker);
                Assert.Equal(3, ((IInspection)child.CompList.GetByID("Inspection")).InspectionKey);
                // Cancelling 3 in the database while the child is open shows that closing the
                // child reloads the list rather than keeping the old rows.
                db.Exec("UPDATE BLDGINSP SET RESULT = 'CANC' WHERE APBLDGINSPKEY = 3");
                child.CloseModalView();
                Assert.Equal(new object[] { 2 }, Keys(grid.State));
            }
        }
    }

    /// <summary>
    /// The Site collection shares one site and one database across these classes, so seeding uses
    /// INSERT OR IGNORE and OR REPLACE to tolerate rows left by other tests.
    /// </summary>
    [Collection("Site")]
    public class ToDoListSiteTests
    {
        readonly Site site;

        public ToDoListSiteTests(Site site)
        {
            this.site = site;
            site.Db.Exec(@"
INSERT OR IGNORE INTO EMPLOYEE (EMPLOYEEID, NAME, ISINSPECTOR) VALUES ('ADMIN', 'Admin', 'N'), ('TODO7', 'Tod', 'Y');
INSERT INTO USERACCESS (EMPLOYEEID, PATH) VALUES ('ADMIN', 'CDR');
INSERT OR REPLACE INTO ADDRESS (ADDRKEY, STREET, CITY) VALUES (701, '1 Elm Street', 'Town');
INSERT OR REPLACE INTO APBLDGTYPE VALUES (701, 'Todo');
INSERT OR REPLACE INTO BLDGINSPTYPE (INSPTYPEKEY, INSPTYPE, APTYPEKEY) VALUES (701, 'TODO', 701);
INSERT OR REPLACE INTO APBLDG (APBLDGKEY, APNO, APTYPEKEY, BLDGAPPLSTATUS, ADDRKEY, EXPIREDTTM) VALUES (701, 'B-701', 701, 'ISSUED', 701, NULL);
INSERT OR REPLACE INTO BLDGINSP (APBLDGINSPKEY, INSPTYPEKEY, TYPENO, APBLDGKEY, SCHEDDTTM, ASSIGNEDTO, RESULT) VALUES
    (701, 701, 1, 701, '2030-02-02 09:00:00', 'ADMIN', ' '), (702, 701, 1, 701, '2030-02-03 09:00:00', 'TODO7', ' ');");
        }

        /// <summary>
        /// Finds the value of the zoom link whose text is exactly the given text; the value has the
        /// form gBldgInspections|n|n, and an empty string comes back when no link matches.
        /// </summary>
        static string Zoom(Browser b, string text)
        {
            return Regex.Match(b.Html, "value=\"(gBldgInspections\\|\\d+\\|\\d+)\">" + text + "<").Groups[1].Value;
        }

        [Fact]
        public void HostPageShowsTheAddressAndItsLinksOpenTheViewerAndTheApplicationPlaceholder()
        {
            Browser b = site.Browser();
            b.Get("ToDo.aspx");
            // The address column joins the street and the city.
            Assert.Contains("<td>1 Elm Street, Town</td>", b.Html);
            Uri list = b.Location;
            // Zooming on the application number opens the application viewer placeholder for
            // application 701.
            b.Click("none", "wrzoom", Zoom(b, "B-701"));
            Assert.Contains("BldgApplicationViewerApplet", b.Html);
            Assert.Contains("Arguments: 701", b.Html);
            b.Get(list.PathAndQuery);
            // Zooming on the inspection number navigates to the inspection viewer page instead.
            b.Click("none", "wrzoom", Zoom(b, "701"));
            Assert.Contains("BldgInspectionViewer.aspx", b.Location.AbsolutePath);
        }

        [Fact]
        public void ListPageReloadsForTheTypedInspectorOrTheUserAndRecordsTheSelectedRow()
        {
            Browser b = site.Browser();
            b.Get("ToDo.aspx");
            // The busobjpage link leads from the host page to the list's own page.
            b.Get(Regex.Match(b.Html, "id=\"busobjpage\" href=\"([^\"]*)\"").Groups[1].Value);
            Uri list = b.Location;
            b.Click("btnReload", "ebInspector", "TODO7");
            Assert.Contains(">702<", b.Html);
            Assert.DoesNotContain(">701<", b.Html);
            // An empty inspector box reloads for the signed-in user, whose only row is 701.
            b.Click("btnReload", "ebInspector", "");
            Assert.Contains(">701<", b.Html);
            Assert.DoesNotContain(">702<", b.Html);
            b.Click("ebInspector$popup");
            Assert.Contains("Welririx.Resources.InspectorPopupApplet", b.Html);
            b.Get(list.PathAndQuery);
            // Selecting 701 and pressing Record Results navigates to the record-result page with
            // that inspection loaded.
            b.Click("btnRecordResults", "gBldgInspections$sel", "701");
            Assert.Contains("BldgInspectionRecordResult.aspx", b.Location.AbsolutePath);
            Assert.Equal("701", b.Field("ebInspectionNo"));
        }
    }
}
