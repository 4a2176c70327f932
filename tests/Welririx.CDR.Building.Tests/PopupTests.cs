/*
 * Exercises the module's popups at two levels. PopupTests drives them through a browser on the
 * shared Site database and reseeds its rows in the constructor before each test.
 * PopupRestrictionTests launches the popup applets in process on a fresh database, fills a grid
 * state and reads back which keys survive the access and status checks. Its Types helper is also
 * used by the create inspection tests to read the type popup's rows.
 */
using System.Linq;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Xunit;

namespace Welririx.CDR.Building.Tests
{
    /// <summary>The popups opened from the module's windows, as a user drives them through the site.</summary>
    [Collection("Site")]
    public class PopupTests
    {
        readonly Site site;

        public PopupTests(Site site)
        {
            this.site = site;
            // Runs before every test against a database that other tests also use, so each
            // statement tolerates existing rows through OR IGNORE, OR REPLACE or a NOT EXISTS
            // guard. The detail rows of 1102 and 1103 are deleted and reseeded because the detail
            // types test adds one to 1103, which would otherwise remain for the next run.
            site.Db.Exec(@"
INSERT OR IGNORE INTO EMPLOYEE VALUES ('ADMIN', 'Admin', 'N');
INSERT INTO USERACCESS SELECT 'ADMIN', 'CDR' WHERE NOT EXISTS (SELECT 1 FROM USERACCESS WHERE EMPLOYEEID = 'ADMIN' AND PATH = 'CDR');
INSERT OR IGNORE INTO APBLDGSTATUS VALUES ('ISSUED', 'Issued');
INSERT OR REPLACE INTO APBLDGTYPE VALUES (1102, 'Popup type');
INSERT OR REPLACE INTO APBLDG (APBLDGKEY, APNO, APTYPEKEY, BLDGAPPLSTATUS, INSPECTOR) VALUES (1102, 'P-1102', 1102, 'ISSUED', ' ');
INSERT OR REPLACE INTO BLDGINSPTYPE (INSPTYPEKEY, INSPTYPE, DESCRIPTION, APTYPEKEY) VALUES (1102, 'PT1', 'Popup footing', 1102), (1103, 'PT2', 'Popup framing', 1102);
INSERT OR REPLACE INTO BLDGINSP (APBLDGINSPKEY, INSPTYPEKEY, TYPENO, APBLDGKEY, LOC, ASSIGNEDTO, RESULT, ISPARTIAL, SAMETRIPINSP) VALUES
    (1102, 1102, 1, 1102, 'Lot 1', ' ', ' ', 'N', 0), (1103, 1103, 1, 1102, 'Lot 2', ' ', ' ', 'N', 0);
INSERT OR REPLACE INTO ACCESSITEM VALUES (1102, 'CDR/Building/Inspection Details/Popup/Edit');
INSERT OR REPLACE INTO BLDGINSPDTLTYPE (APBLDGINSPDTLTYPEKEY, INSPTYPEKEY, ACCESSID, DESCRIPTION, DISPLAYORDER, CLASSNAME) VALUES (1102, 1102, 1102, 'Popup check', 1, 'A.B.Check');
DELETE FROM BLDGINSPDTL WHERE APBLDGINSPKEY IN (1102, 1103);
INSERT INTO BLDGINSPDTL VALUES (1102, 1102, 1102);
INSERT OR REPLACE INTO BLDGINSPDTLLOG VALUES (1102, 1102, '2026-12-01 10:00:00', 'ADMIN', 'Popup log entry');");
        }

        [Fact]
        public void TypePopupWithoutApplicationTypeShowsItsColumnAndSelectsIntoTheCreateWindow()
        {
            Browser b = site.Browser();
            b.Get("Building/CreateBldgInspection.aspx");
            b.Click("ebInspectionType$popup");
            // No application number is posted, so the Application Type column is expected. The
            // text "Popup f" matches both "Popup footing" and "Popup framing", so PT2 stays listed
            // beside PT1.
            b.Click("btnSearch", "uccSearch_uc$ebInspTypeDescription", "Popup f");
            Assert.Contains("<th>Application Type</th>", b.Html);
            Assert.Contains("<td>Popup type</td>", b.Html);
            Assert.Contains("value=\"PT2\"", b.Html);
            b.Click("btnSelect", "uccSearch_uc$gdSearch$sel", "PT1");
            Assert.Equal("PT1", b.Field("ebInspectionType"));
        }

        [Fact]
        public void InspectionPopupPutsTheChosenKeyInTheSameTripBox()
        {
            Browser b = site.Browser();
            b.Get("Default.aspx?launch=Welririx.CDR.Building.BldgInspectionRecordResultApplet&key=1102");
            b.Click("tpgProblems_uc$ebSameTripInspNo$popup");
            // The range 1100 to 1199 and application number P-11 are expected to leave exactly the
            // two seeded inspections. The regex collects the selection values in page order.
            b.Click("btnSearch", "uccSearch_uc$srInspNo$from", "1100", "uccSearch_uc$srInspNo$to", "1199", "uccSearch_uc$ebApplicationNumber", "P-11");
            Assert.Equal(new[] { "1102", "1103" }, System.Text.RegularExpressions.Regex.Matches(b.Html, "gdSearch\\$sel\" value=\"(\\d+)\"").Cast<System.Text.RegularExpressions.Match>().Select(m => m.Groups[1].Value));
            b.Click("btnSelect", "uccSearch_uc$gdSearch$sel", "1103");
            Assert.Equal("1103", b.Field("ebSameTripInspNo"));
        }

        [Fact]
        public void DetailTypesPopupEnablesSelectOnARowAndAddsThatDetail()
        {
            Browser b = site.Browser();
            b.Get("Default.aspx?launch=Welririx.CDR.Building.BldgInspectionViewerApplet&key=1103");
            b.Click("tpgApplViewer9_uc$btnAddInspectionDetail");
            Assert.Contains("name=\"NavBarSelectButton\" value=\"Select\" disabled", b.Html);
            // Posting with "none" as the button sends just the grid selection, and the returned
            // page must have no disabled control left.
            b.Click("none", "InspectionDetailTypeGrid$sel", "1102");
            Assert.DoesNotContain("disabled", b.Html);
            b.Click("NavBarSelectButton");
            Assert.Contains("Popup check", b.Html);
            // The constructor's delete keeps this query to the one row the test just added.
            Assert.Equal(1102L, site.Db.Scalar("SELECT APBLDGINSPDTLTYPEKEY FROM BLDGINSPDTL WHERE APBLDGINSPKEY = 1103"));
        }

        [Fact]
        public void DetailLogOpensFromTheDetailsGridZoom()
        {
            Browser b = site.Browser();
            b.Get("Default.aspx?launch=Welririx.CDR.Building.BldgInspectionViewerApplet&key=1102");
            // The zoom is posted through the wrzoom field naming the inspection details grid, and
            // the browser is expected to land on the detail log of inspection 1102's only detail.
            b.Click("none", "wrzoom", "tpgApplViewer9_uc_gridInspectionDetails|0|0");
            Assert.Contains("BldgInspectionDetailLog.aspx", b.Location.ToString());
            Assert.Equal("Popup check", b.Field("ebDescription"));
            Assert.Contains("Popup log entry", b.Html);
        }
    }

    /// <summary>The restriction branches of the popups, in-process on a fresh database.</summary>
    public class PopupRestrictionTests
    {
        /// <summary>
        /// Inspection 2 is FOOT on B-1 and inspection 3 is ELEC, the one type with no application
        /// type. U1 starts with no rights, and each test adds its own.
        /// </summary>
        const string Data = @"
INSERT INTO EMPLOYEE VALUES ('U1', 'U1', 'Y');
INSERT INTO APBLDGTYPE VALUES (2, 'Res');
INSERT INTO APBLDG (APBLDGKEY, APNO, APTYPEKEY, BLDGAPPLSTATUS) VALUES (2, 'B-1', 2, 'ISSUED');
INSERT INTO BLDGINSPTYPE (INSPTYPEKEY, INSPTYPE, DESCRIPTION, APTYPEKEY) VALUES (2, 'FOOT', 'Footing', 2), (3, 'FRAME', 'Framing', 2), (4, 'ELEC', 'Elec', NULL);
INSERT INTO BLDGINSP (APBLDGINSPKEY, INSPTYPEKEY, APBLDGKEY) VALUES (2, 2, 2), (3, 4, 2);";

        static VisualApplet Launch(string user, string moniker, params object[] args)
        {
            AppletHost.Reset();
            AppletHost.DefaultUser = AccessUser.SignIn(user);
            return AppletHost.Current.Launch("Welririx.CDR.Building." + moniker, args);
        }

        static IInspection Inspection(int key)
        {
            IInspection inspection = ServerApplication.NewComponent<IInspection>();
            inspection.InspectionKey = key;
            inspection.LoadByKey();
            return inspection;
        }

        static string[] Keys(VisualApplet a, string grid, string keyColumn, string method, params string[] binds)
        {
            // Uses each bind for all three column arguments and sets the state on the applet
            // before the method runs. The method's rows are then read back as key text.
            GridState state = new GridState(grid) { KeyColumn = keyColumn };
            foreach (string bind in binds)
                state.AddColumn(bind, bind, bind);
            a.SetControlValue(grid, state);
            Assert.True(a.CallMethod(method).IsSuccess);
            return state.Rows.Select(r => GridState.KeyText(r.Key)).ToArray();
        }

        internal static string[] Types(VisualApplet a)
        {
            return Keys(a, "gdSearch", "INSPTYPE", "PerformSearch", "InspectionType.Code");
        }

        [Fact]
        public void TypePopupDropsTypesWithoutCreateOrStatusRightAndNeedsAnApplicationTypeWhenAsked()
        {
            using (var db = new TestDb())
            {
                db.Exec(Data + "INSERT INTO USERACCESS VALUES ('U1', 'CDR/Building/Application Types/Res/Inspection/FOOT');");
                const string popup = "BldgInspectionTypePopupApplet";
                // U1 may see only FOOT under Res, so with the trailing flag true FRAME is dropped,
                // and with it false both Res types are listed. Granting the ISSUED create status
                // right brings FRAME back under the true flag.
                Assert.Equal(new[] { "FOOT" }, Types(Launch("U1", popup, true, Inspection(2), true)));
                Assert.Equal(new[] { "FOOT", "FRAME" }, Types(Launch("U1", popup, true, Inspection(2), false)));
                db.Exec("INSERT INTO USERACCESS VALUES ('U1', 'CDR/Building/Status Codes/Inspection/Create Inspection/Status/ISSUED');");
                Assert.Equal(new[] { "FOOT", "FRAME" }, Types(Launch("U1", popup, true, Inspection(2), true)));
                // With the integer 1 in place of an inspection, a final flag of true yields no
                // types, while false lists all three, ELEC included.
                Assert.Empty(Types(Launch("U1", popup, true, 1, false, true)));
                Assert.Equal(3, Types(Launch("U1", popup, true, 1, false, false)).Length);
            }
        }

        [Fact]
        public void DetailTypesPopupDropsRowsWithoutTheAddRightForTheStatus()
        {
            using (var db = new TestDb())
            {
                db.Exec(Data + @"
INSERT INTO ACCESSITEM VALUES (2, 'CDR/Building/Inspection Details/A/Edit'), (3, 'CDR/Building/Inspection Details/B/Edit');
INSERT INTO BLDGINSPDTLTYPE (APBLDGINSPDTLTYPEKEY, INSPTYPEKEY, ACCESSID, DESCRIPTION, CLASSNAME) VALUES
    (2, 2, 2, 'A', 'X.A'), (3, 3, 3, 'B', 'X.B'), (4, 2, NULL, 'C', 'X.C'), (5, NULL, NULL, 'D', NULL);
INSERT INTO USERACCESS VALUES ('U1', 'CDR/Building/Inspection Details/A/Add'), ('U1', 'CDR/Building/Inspection Details/B'),
    ('U1', 'CDR/Building/Status Codes/Inspection/Inspection Detail/Add/Status/ISSUED');");
                const string popup = "BldgInspectionDetailsPopupApplet";
                // For FOOT inspection 2, the false flag keeps rows 2, 3 and 4, and the true flag
                // drops 4, which has no access item. ELEC inspection 3 gets only row 5, the row
                // with no inspection type.
                Assert.Equal(new[] { "2", "3", "4" }, Keys(Launch("U1", popup, Inspection(2), false), "InspectionDetailTypeGrid", "APBLDGINSPDTLTYPEKEY", "InitialLoad", "InspectionDetailType.Description"));
                Assert.Equal(new[] { "2", "3" }, Keys(Launch("U1", popup, Inspection(2), true), "InspectionDetailTypeGrid", "APBLDGINSPDTLTYPEKEY", "InitialLoad", "InspectionDetailType.Description"));
                Assert.Equal(new[] { "5" }, Keys(Launch("U1", popup, Inspection(3), false), "InspectionDetailTypeGrid", "APBLDGINSPDTLTYPEKEY", "InitialLoad", "InspectionDetailType.Description"));
                // Without the ISSUED status right, the true flag leaves no row at all, not even A,
                // for which U1 still holds an Add right.
                db.Exec("DELETE FROM USERACCESS WHERE PATH LIKE '%Status/ISSUED'");
                Assert.Empty(Keys(Launch("U1", popup, Inspection(2), true), "InspectionDetailTypeGrid", "APBLDGINSPDTLTYPEKEY", "InitialLoad", "InspectionDetailType.Description"));
            }
        }

        [Fact]
        public void DetailLogWithAnEmptyKeyOpensBlank()
        {
            using (var db = new TestDb())
            {
                db.Exec(Data);
                // An empty key still opens the detail log page and raises no message.
                VisualApplet a = Launch("U1", "BldgInspectionDetailLogApplet", "");
                Assert.EndsWith("/BldgInspectionDetailLog.aspx", a.OpenedUrl);
                Assert.Empty(a.Messages);
            }
        }
    }
}
