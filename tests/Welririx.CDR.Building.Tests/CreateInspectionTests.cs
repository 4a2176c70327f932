/*
 * Creates building inspections two ways: through the site's page in a browser on the shared Site
 * database, and in process on a fresh database per test. The page test picks a type from the
 * popup, saves two inspections for one application and checks both stored rows. The in-process
 * tests launch the create applet through Open, bind and fill its fields, then call its save or
 * popup method directly.
 */
using System;
using System.Linq;
using Welririx.Core.AccessControl;
using Welririx.UI.Web;
using Xunit;

namespace Welririx.CDR.Building.Tests
{
    /// <summary>Create Building Inspection through its page: type popup, then two inspections for one application.</summary>
    [Collection("Site")]
    public class CreateInspectionPageTests
    {
        readonly Site site;

        public CreateInspectionPageTests(Site site)
        {
            this.site = site;
        }

        [Fact]
        public void CreatesInspectionsWithTheNextTypeNumber()
        {
            // The Site collection shares one database, so rows that other tests may also seed are
            // added with OR IGNORE or a NOT EXISTS guard, and this test's own rows use keys around
            // 1302.
            site.Db.Exec(@"
INSERT OR IGNORE INTO EMPLOYEE (EMPLOYEEID, NAME, ISINSPECTOR) VALUES ('ADMIN', 'Al', 'N'), ('INSP1', 'Ann', 'Y');
INSERT INTO USERACCESS SELECT 'ADMIN', 'CDR' WHERE NOT EXISTS (SELECT 1 FROM USERACCESS WHERE EMPLOYEEID = 'ADMIN' AND PATH = 'CDR');
INSERT INTO APBLDGTYPE VALUES (1302, 'Create test');
INSERT INTO APBLDG (APBLDGKEY, APNO, APTYPEKEY, INSPECTOR) VALUES (1302, 'C13-1', 1302, ' ');
INSERT INTO BLDGINSPTYPE (INSPTYPEKEY, INSPTYPE, APTYPEKEY) VALUES (1302, 'C13FRAME', 1302), (1303, 'C13FINAL', 1302);
INSERT INTO BLDGINSP (APBLDGINSPKEY, INSPTYPEKEY, TYPENO, APBLDGKEY) VALUES (1302, 1302, 1, 1302);");
            Browser b = site.Browser();
            b.Get("Building/CreateBldgInspection.aspx");
            // The application number is posted along with the popup click, and the search is
            // expected to list C13FINAL, the other type of C13-1's application type.
            b.Click("ebInspectionType$popup", "ebApplicationNumber", "C13-1");
            b.Click("btnSearch");
            Assert.Contains("C13FINAL", b.Html);
            b.Click("btnSelect", "uccSearch_uc$gdSearch$sel", "C13FRAME");
            Assert.Equal("C13FRAME", b.Field("ebInspectionType"));

            b.Click("btnSave", "ebAssignedTo", "INSP1", "ebScheduledDateTime", "2030-01-09 10:00", "ebLocation", "Wall");
            Assert.Contains("was created.", b.Html);
            // The seeded row holds type number 1, so the two new rows expect 2 and 3. The first
            // row stores Wall, INSP1, the date, ADMIN as scheduler and Y for both flags. The
            // second row keeps a blank assignee and scheduler, no date and N, N. Both record ADMIN
            // as caller and a call time, which is the final 1.
            b.Click("btnSave", "ebInspectionType", "C13FRAME", "ebApplicationNumber", "C13-1");
            Assert.Equal("2|Wall|INSP1|2030-01-09 10:00:00|ADMIN|Y|Y|ADMIN|1; 3|| || |N|N|ADMIN|1", site.Db.Scalar(@"SELECT GROUP_CONCAT(TYPENO || '|' || COALESCE(LOC, '') || '|'
                || ASSIGNEDTO || '|' || COALESCE(SCHEDDTTM, '') || '|' || SCHEDBY || '|' || ISSCHEDULED || '|' || ISASSIGNED || '|' || CALLBY || '|'
                || (CALLDTTM IS NOT NULL), '; ')
                FROM (SELECT * FROM BLDGINSP WHERE APBLDGKEY = 1302 AND APBLDGINSPKEY > 1302 ORDER BY TYPENO)"));
        }
    }

    public class CreateInspectionTests
    {
        /// <summary>
        /// ELEC belongs to Commercial while B-1 is Residential, CLERK is not an inspector, and FOOT
        /// carries handler 2. Each of these produces one of the refusals below.
        /// </summary>
        const string Data = @"
INSERT INTO EMPLOYEE (EMPLOYEEID, NAME, ISINSPECTOR) VALUES ('ADMIN', 'Al', 'N'), ('INSP1', 'Ann', 'Y'), ('CLERK', 'Cy', 'N');
INSERT INTO HANDLER (HANDLERKEY, HANDLERDISPLAYNAME, METHOD) VALUES (2, 'Working days', 'Welririx.CDR.Building.ScheduleConditions.WorkingDaysOnly');
INSERT INTO APBLDGTYPE VALUES (2, 'Residential'), (3, 'Commercial');
INSERT INTO APBLDG (APBLDGKEY, APNO, APTYPEKEY, BLDGAPPLSTATUS, INSPECTOR) VALUES (2, 'B-1', 2, 'ISSUED', ' ');
INSERT INTO BLDGINSPTYPE (INSPTYPEKEY, INSPTYPE, APTYPEKEY, SCHEDCONDHANDLERKEY) VALUES (2, 'FOOT', 2, 2), (3, 'ELEC', 3, NULL), (4, 'FRAME', 2, NULL);";

        /// <summary>The create window as its page drives it: fields as (id, bound property, value).</summary>
        static VisualApplet Open(string user, params string[] fields)
        {
            AppletHost.Reset();
            AppletHost.DefaultUser = AccessUser.SignIn(user);
            VisualApplet a = AppletHost.Current.Launch("Welririx.CDR.Building.CreateBldgInspectionApplet");
            // Fields come in triples of control id, property path under Inspection, and value, and
            // each control is bound before its value is set.
            for (int i = 0; i < fields.Length; i += 3)
            {
                a.Binds[fields[i]] = "Inspection." + fields[i + 1];
                a.SetControlValue(fields[i], fields[i + 2]);
            }
            return a;
        }

        /// <summary>
        /// Each row fails one check: an unknown application, a type of another application type, a
        /// non-inspector, and FOOT on 12 Jan 2030, a Saturday.
        /// </summary>
        [Theory]
        [InlineData("B-9", "FOOT", "", "", "Unknown application number B-9.")]
        [InlineData("B-1", "ELEC", "", "", "Unknown inspection type ELEC for this application.")]
        [InlineData("B-1", "FOOT", "CLERK", "", "CLERK is not an inspector.")]
        [InlineData("B-1", "FOOT", "INSP1", "2030-01-12 10:00", "FOOT cannot be scheduled.")]
        public void RefusalSavesNothing(string application, string type, string assignedTo, string scheduled, string message)
        {
            using (TestDb db = new TestDb())
            {
                db.Exec(Data);
                VisualApplet a = Open("ADMIN", "ebApplicationNumber", "BuildingApplication.ApplicationNumber", application, "ebInspectionType", "InspectionType.Code", type,
                    "ebAssignedTo", "AssignedTo.EmployeeID", assignedTo, "ebScheduledDateTime", "ScheduledDateTime", scheduled);
                a.CallMethod("OnSave");
                // The user is cleared before the asserts, so a failed assertion cannot leave ADMIN
                // signed in.
                AppletHost.DefaultUser = null;
                Assert.Equal(new[] { message }, a.Messages);
                Assert.Equal(0L, db.Scalar("SELECT COUNT(*) FROM BLDGINSP"));
            }
        }

        [Fact]
        public void TypePopupListsOnlyTheTypesTheUserMayCreateForTheApplication()
        {
            using (TestDb db = new TestDb())
            {
                // INSP1's only right is Create Inspection for FRAME under Residential, so FOOT
                // drops out, and ELEC belongs to Commercial in any case.
                db.Exec(Data + "INSERT INTO USERACCESS VALUES ('INSP1', 'CDR/Building/Application Types/Residential/Inspection/FRAME/Create Inspection/Create Inspection');");
                VisualApplet a = Open("INSP1", "ebApplicationNumber", "BuildingApplication.ApplicationNumber", "B-1");
                Assert.True(a.CallMethod("OnInspectionTypePopup").IsSuccess);
                // The popup is the applet whose parent is the create window, and Types reads the
                // keys of its search grid.
                Assert.Equal(new[] { "FRAME" }, PopupRestrictionTests.Types(AppletHost.Current.Applets.Single(c => c.Parent == a)));
            }
        }
    }
}
