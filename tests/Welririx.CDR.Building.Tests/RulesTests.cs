/*
 * Runs the inspection rules directly on components created through ServerApplication.NewComponent,
 * over a database the constructor seeds and Dispose drops for each test. Load fills an inspection
 * by key, Violation builds a violation carrier holding a status and a fixed status time, and Row
 * reads one inspection row's columns joined by '|'. The tests pass RecordInspectionResult an
 * optional re-inspection carrier and an optional violation carrier, and the mix of result code,
 * partial flag and carriers decides whether a follow-up inspection is added or violations are
 * closed.
 */
using System;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Resources;
using Xunit;

namespace Welririx.CDR.Building.Tests
{
    /// <summary>The business rules, run through the real classes on a fresh database per test.</summary>
    public class RulesTests : IDisposable
    {
        readonly TestDb db = new TestDb();

        public RulesTests()
        {
            // Inspection 2 is FOOT on application 2, which has an expiry and inspector INSP1; it
            // is scheduled and assigned, with violations 2 and 3 open and 4 complied. Inspection 3
            // is FRAME on the same application, unscheduled and unassigned, with violation 5 open.
            // Inspection 4 is FRAME on application 3, whose inspector CLERK is not an inspector,
            // and is assigned to INSP2.
            db.Exec(@"
INSERT INTO EMPLOYEE (EMPLOYEEID, NAME, ISINSPECTOR) VALUES ('INSP1', 'Ann', 'Y'), ('INSP2', 'Bob', 'Y'), ('CLERK', 'Cy', 'N');
INSERT INTO HANDLER (HANDLERKEY, HANDLERDISPLAYNAME, METHOD) VALUES (2, 'Working days', 'Welririx.CDR.Building.ScheduleConditions.WorkingDaysOnly');
INSERT INTO APBLDGTYPE VALUES (2, 'Residential');
INSERT INTO APBLDG (APBLDGKEY, APNO, APTYPEKEY, BLDGAPPLSTATUS, EXPIREDTTM, INSPECTOR) VALUES
    (2, 'B-1', 2, 'ISSUED', '2030-01-31 00:00:00', 'INSP1'), (3, 'B-2', 2, 'ISSUED', NULL, 'CLERK');
INSERT INTO BLDGINSPTYPE (INSPTYPEKEY, INSPTYPE, APTYPEKEY, SCHEDCONDHANDLERKEY) VALUES (2, 'FOOT', 2, 2), (3, 'FRAME', 2, NULL), (4, 'FINAL', 2, NULL), (5, 'ELEC', 2, NULL);
INSERT INTO BLDGVIOLSTATUS VALUES ('OPEN', 'Open', 'N'), ('COMP', 'Complied', 'Y');
INSERT INTO BLDGINSPRESULT (CODE, CHECKFORPARTIAL, RESULTACTION, AUTOCOMPLSTATUS, EXPIREDATE) VALUES
    ('APPR', 'N', 2, 'COMP', NULL), ('CORR', 'N', 1, ' ', NULL), ('PART', 'Y', 0, ' ', NULL), ('CANC', 'N', 0, ' ', NULL), ('OLD', 'N', 1, ' ', '2001-01-01 00:00:00');
INSERT INTO BLDGINSP (APBLDGINSPKEY, INSPTYPEKEY, TYPENO, APBLDGKEY, LOC, SCHEDDTTM, ASSIGNEDTO, RESULT, ISPARTIAL, ISSCHEDULED, ISASSIGNED) VALUES
    (2, 2, 1, 2, 'Lot 4', '2030-01-07 09:00:00', 'INSP1', ' ', 'N', 'Y', 'Y'), (3, 3, 1, 2, 'Lot 4', NULL, ' ', ' ', 'N', 'N', 'N'),
    (4, 3, 1, 3, 'Unit 2', NULL, 'INSP2', ' ', 'N', 'N', 'Y');
INSERT INTO BLDGINSPCODEVIOL (CODEVIOLKEY, APBLDGINSPKEY, VIOLSTATUS, STATUSDTTM) VALUES
    (2, 2, 'OPEN', NULL), (3, 2, 'OPEN', NULL), (4, 2, 'COMP', '2029-12-01 00:00:00'), (5, 3, 'OPEN', NULL);");
        }

        public void Dispose()
        {
            db.Dispose();
        }

        static IInspection Load(int key)
        {
            // NewComponent supplies the implementation; the key must be set before LoadByKey.
            IInspection inspection = ServerApplication.NewComponent<IInspection>();
            inspection.InspectionKey = key;
            Assert.True(inspection.LoadByKey().IsSuccess);
            return inspection;
        }

        static IInspectionCodeViolation Violation(string status)
        {
            IInspectionCodeViolation violation = ServerApplication.NewComponent<IInspectionCodeViolation>();
            violation.ViolationStatus.Code = status;
            // The fixed time is what the violation tests expect to find written onto closed
            // violations.
            violation.StatusDateTime = new DateTime(2030, 1, 8, 16, 0, 0);
            return violation;
        }

        string Row(string columns, string where)
        {
            // Unlike the other files' Row, this reads a single row: the first match of the where
            // clause.
            return Convert.ToString(db.Scalar("SELECT " + columns.Replace(",", " || '|' || ") + " FROM BLDGINSP WHERE " + where));
        }

        [Fact]
        public void PlainRecordSavesTheResultWithoutFollowUp()
        {
            IInspection inspection = Load(2);
            inspection.InspectionResult.Code = "CANC";
            inspection.InspectedBy.EmployeeID = "INSP1";
            inspection.ResultBy.EmployeeID = "INSP2";

            // With no carriers passed, no follow-up is added and the inspection count stays 3.
            Assert.True(inspection.RecordInspectionResult().IsSuccess);
            Assert.Equal("CANC|INSP1|INSP2", Row("RESULT,INSPECTEDBY,RESULTBY", "APBLDGINSPKEY = 2"));
            Assert.NotNull(db.Scalar("SELECT RESULTDTTM FROM BLDGINSP WHERE APBLDGINSPKEY = 2"));
            Assert.Equal(3L, db.Scalar("SELECT COUNT(*) FROM BLDGINSP"));
            // The save also logs the result against the inspection.
            Assert.Equal("Result recorded: CANC", db.Scalar("SELECT DESCRIPTION FROM BLDGINSPLOG WHERE APBLDGINSPKEY = 2"));
        }

        [Fact]
        public void DueReInspectionIsAddedScheduledOrNot()
        {
            // Re-inspection result with a scheduled, assigned carrier; the blank violation carrier is ignored.
            IInspection inspection = Load(2);
            inspection.InspectionResult.Code = "CORR";
            inspection.ResultBy.EmployeeID = "INSP1";
            // The carrier supplies only the follow-up's schedule and assignee; everything else is
            // copied from inspection 2.
            IInspection carrier = ServerApplication.NewComponent<IInspection>();
            carrier.ScheduledDateTime = new DateTime(2030, 1, 9, 9, 0, 0);
            carrier.AssignedTo.EmployeeID = "INSP2";
            Assert.True(inspection.RecordInspectionResult(carrier, Violation(" ")).IsSuccess);
            // Follow-up 5 takes TYPENO 2, one past inspection 2's 1. SCHEDBY is the result-by
            // INSP1, and the location and application are copied.
            Assert.Equal("2|Y|Y|INSP2|2030-01-09 09:00:00|INSP1|Lot 4|2",
                Row("TYPENO,ISSCHEDULED,ISASSIGNED,ASSIGNEDTO,SCHEDDTTM,SCHEDBY,LOC,APBLDGKEY", "APBLDGINSPKEY = 5"));
            // The blank-status violation carrier leaves both open violations as they were.
            Assert.Equal(2, inspection.GetOpenCodeViolationCount());

            // A partial inspection whose result checks for partials: follow-up with a blank carrier is unscheduled.
            IInspection partial = Load(3);
            partial.InspectionResult.Code = "PART";
            partial.IsPartial = true;
            // PART checks for partials and the inspection is partial, so a follow-up is added even
            // though its result action is 0.
            Assert.True(partial.RecordInspectionResult(ServerApplication.NewComponent<IInspection>(), Violation(" ")).IsSuccess);
            // Follow-up 6 is FRAME with TYPENO 2. Because the carrier is blank, it is neither
            // scheduled nor assigned and its assignee is a blank.
            Assert.Equal("2|N|N| |3", Row("TYPENO,ISSCHEDULED,ISASSIGNED,ASSIGNEDTO,INSPTYPEKEY", "APBLDGINSPKEY = 6"));
            Assert.Null(db.Scalar("SELECT SCHEDDTTM FROM BLDGINSP WHERE APBLDGINSPKEY = 6"));

            // The same code on a complete inspection, or no carrier at all, adds nothing.
            partial.IsPartial = false;
            Assert.True(partial.RecordInspectionResult(ServerApplication.NewComponent<IInspection>(), null).IsSuccess);
            inspection.InspectionResult.Code = "CORR";
            // Even CORR adds nothing when no carrier is passed.
            Assert.True(inspection.RecordInspectionResult(null, null).IsSuccess);
            // The highest key is still 6, so neither call added a row.
            Assert.Equal(6L, db.Scalar("SELECT MAX(APBLDGINSPKEY) FROM BLDGINSP"));
        }

        [Fact]
        public void ViolationCarrierClosesTheOpenViolations()
        {
            // Compliance popup: blank re-inspection carrier, a status for the open violations.
            IInspection inspection = Load(2);
            inspection.InspectionResult.Code = "APPR";
            Assert.Equal(2, inspection.GetOpenCodeViolationCount());
            // A blank re-inspection carrier adds no inspection, while the COMP status closes both
            // open violations.
            Assert.True(inspection.RecordInspectionResult(ServerApplication.NewComponent<IInspection>(), Violation("COMP")).IsSuccess);
            Assert.Equal(0, inspection.GetOpenCodeViolationCount());
            Assert.Equal("COMP|2030-01-08 16:00:00", Convert.ToString(db.Scalar("SELECT VIOLSTATUS || '|' || STATUSDTTM FROM BLDGINSPCODEVIOL WHERE CODEVIOLKEY = 3")));
            // Violation 4, already complied, keeps its earlier status time.
            Assert.Equal("2029-12-01 00:00:00", db.Scalar("SELECT STATUSDTTM FROM BLDGINSPCODEVIOL WHERE CODEVIOLKEY = 4"));
            Assert.Equal(3L, db.Scalar("SELECT COUNT(*) FROM BLDGINSP"));

            // Automatic compliance status: (null, violation); a blank status changes nothing.
            IInspection other = Load(3);
            other.InspectionResult.Code = "APPR";
            // A blank status leaves inspection 3's open violation as it was.
            Assert.True(other.RecordInspectionResult(null, Violation(" ")).IsSuccess);
            Assert.Equal(1, other.GetOpenCodeViolationCount());
            Assert.True(other.RecordInspectionResult(null, Violation("COMP")).IsSuccess);
            Assert.Equal(0, other.GetOpenCodeViolationCount());
            // The result is written even though no re-inspection carrier is passed.
            Assert.Equal("APPR", Row("RESULT", "APBLDGINSPKEY = 3"));
        }

        [Fact]
        public void ScheduleConditionRefusesWeekendsAndExpiredApplications()
        {
            IInspection inspection = Load(2);
            inspection.ScheduledDateTime = new DateTime(2030, 1, 12, 9, 0, 0); // a Saturday
            // The original value stays the loaded schedule until Update, even after the property
            // changes.
            Assert.Equal(new DateTime(2030, 1, 7, 9, 0, 0), (DateTime)inspection.GetOriginalDataValue("ScheduledDateTime"));
            Result refused = inspection.CheckScheduleCondition();
            Assert.False(refused.IsSuccess);
            // The refusal carries a fixed code and names the inspection type in its description.
            Assert.Equal(2944992, refused.Code);
            Assert.Equal("FOOT cannot be scheduled.", refused.Description);

            inspection.ScheduledDateTime = new DateTime(2030, 2, 4, 9, 0, 0); // after the application expires
            // A date after application 2 expires is refused as well.
            Assert.False(inspection.CheckScheduleCondition().IsSuccess);

            inspection.ScheduledDateTime = new DateTime(2030, 1, 14, 9, 0, 0);
            Assert.True(inspection.CheckScheduleCondition().IsSuccess);
            // An accepted date is saved by Update.
            Assert.True(inspection.Update().IsSuccess);
            Assert.Equal("2030-01-14 09:00:00", Row("SCHEDDTTM", "APBLDGINSPKEY = 2"));

            IInspection noCondition = Load(3);
            noCondition.ScheduledDateTime = new DateTime(2030, 1, 12, 9, 0, 0);
            // FRAME has no schedule-condition handler, so the weekend date is accepted.
            Assert.True(noCondition.CheckScheduleCondition().IsSuccess);
        }

        [Fact]
        public void FilterCodesFollowTheGroupsOfTheInspectionType()
        {
            // Group 2 (kind 1) holds FOOT and links APPR, CORR and OLD. Group 3 (kind 1, show-all)
            // holds FRAME and FINAL. Group 4 has kind 9 and holds ELEC.
            db.Exec(@"
INSERT INTO BLDGFILTERGROUP VALUES (2, 'Structural', 1, 'N'), (3, 'All', 1, 'Y'), (4, 'Other kind', 9, 'N');
INSERT INTO BLDGFILTERGROUPINSPTYPE VALUES (2, 2, 2), (3, 2, 3), (4, 3, 3), (5, 3, 4), (6, 4, 5);
INSERT INTO BLDGINSPRESULTGROUPLINK VALUES (2, 2, 'APPR'), (3, 2, 'CORR'), (4, 2, 'OLD');");
            IAccessUser user = AccessUser.SignIn("INSP1");
            // Checks one code for one inspection type, as the signed-in INSP1.
            Func<int, string, bool> valid = (type, code) => CDRUtils.ValidateFilterCode(
                CDRProductFamily.Building, CDRFilterCodeGroupType.BuildingInspectionReslt, type, code, user);

            // FOOT: only the effective codes of its group.
            Assert.True(valid(2, "APPR"));
            Assert.False(valid(2, "CANC"));
            // OLD is linked to FOOT's group but has expired, so it is refused.
            Assert.False(valid(2, "OLD"));
            // FRAME is also in a show-all group, FINAL only in one: every effective code.
            Assert.True(valid(3, "CANC"));
            Assert.True(valid(4, "PART"));
            Assert.False(valid(4, "OLD"));
            // A code missing from the code table is refused even when every code is allowed.
            Assert.False(valid(4, "NONE"));
            // ELEC has no result-code group (only one of another kind): every effective code.
            Assert.True(valid(5, "CANC"));
            // Even when every code is allowed, the expired OLD is refused.
            Assert.False(valid(5, "OLD"));
        }

        [Fact]
        public void AssignedInspectorComesFromTheApplicationOrTheInspection()
        {
            IEmployee inspector = null;
            IInspection inspection = Load(2);
            // The inspector is returned through the ref argument; application 2's inspector INSP1
            // is used.
            Assert.True(inspection.BuildingApplication.GetAssignedInspector(inspection, ref inspector).IsSuccess);
            Assert.Equal("INSP1", inspector.EmployeeID);

            // Application 3's inspector is a clerk: the inspection's own inspector is used, else none.
            IInspection other = Load(4);
            // Reset before each call so the assertion sees only what this call set.
            inspector = null;
            other.BuildingApplication.GetAssignedInspector(other, ref inspector);
            Assert.Equal("INSP2", inspector.EmployeeID);
            // With the inspection's own assignee blanked, no inspector is found.
            other.AssignedTo.EmployeeID = " ";
            inspector = null;
            other.BuildingApplication.GetAssignedInspector(other, ref inspector);
            Assert.Null(inspector);
        }
    }
}
