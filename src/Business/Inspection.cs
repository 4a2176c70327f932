/*
 * Stores building inspections, each a visit of one application, and records their results.
 * AddInspection numbers a new visit per application and inspection type and sets its schedule
 * flags, and every call to Update passes through the override, which refreshes those flags.
 * RecordInspectionResult stamps times and saves, optionally adds a follow-up visit through
 * AddReInspection, updates open code violations and appends a log row. It then clears the
 * violation and log collections whose rows the SQL changed. The OpenViolation clause is shared by
 * the counting and updating queries, so both agree on what counts as open.
 */
using System;
using Welririx.Core;
using Welririx.Core.Attributes;
using Welririx.Core.Business;
using Welririx.Resources;

namespace Welririx.CDR.Building
{
    public interface IInspection : IComponent
    {
        int InspectionKey { get; set; }
        IInspectionType InspectionType { get; set; }
        int InspectionTypeNumber { get; set; }
        IBuildingApplication BuildingApplication { get; set; }
        string Location { get; set; }
        DateTime CallDateTime { get; set; }
        IEmployee CallBy { get; set; }
        DateTime ScheduledDateTime { get; set; }
        IEmployee ScheduledBy { get; set; }
        IEmployee AssignedTo { get; set; }
        bool IsScheduled { get; set; }
        bool IsAssigned { get; set; }
        string TimePreference { get; set; }
        IEmployee InspectedBy { get; set; }
        DateTime StartDateTime { get; set; }
        DateTime CompletedDateTime { get; set; }
        IInspectionResult InspectionResult { get; set; }
        DateTime ResultDateTime { get; set; }
        IEmployee ResultBy { get; set; }
        bool IsPartial { get; set; }
        double InspectionHours { get; set; }
        double OdometerStart { get; set; }
        double OdometerStop { get; set; }
        int SameTripInspection { get; set; }
        string Comments { get; set; }
        string InspectionStatus { get; set; }
        DateTime LastModifiedDateTime { get; set; }
        IInspectionDetailCollection InspectionDetails { get; }
        IInspectionAttachmentCollection InspectionAttachments { get; }
        IInspectionCodeViolationCollection InspectionCodeViolations { get; }
        IInspectionLogCollection Log { get; }

        Result AddInspection();
        Result CheckScheduleCondition();
        int GetOpenCodeViolationCount();
        Result RecordInspectionResult();
        Result RecordInspectionResult(IInspection reInspection, IInspectionCodeViolation violation);
    }

    public interface IInspectionCollection : IComponentCollection
    {
        Result Add(IInspection item);
    }

    [Table("BLDGINSP")]
    public class Inspection : Component, IInspection
    {
        // A code violation is open while its status is not flagged ISCLOSED = 'Y' in BLDGVIOLSTATUS.
        const string OpenViolation = " AND COALESCE(VIOLSTATUS, ' ') NOT IN (SELECT CODE FROM BLDGVIOLSTATUS WHERE ISCLOSED = 'Y')";

        [Column("APBLDGINSPKEY", IsKey = true)] public int InspectionKey { get { return Get<int>(); } set { Set(value); } }
        [Column("INSPTYPEKEY")] public IInspectionType InspectionType { get { return Get<IInspectionType>(); } set { Set(value); } }
        /// <summary>
        /// This is the visit number within one application and inspection type, assigned by
        /// AddInspection.
        /// </summary>
        [Column("TYPENO")] public int InspectionTypeNumber { get { return Get<int>(); } set { Set(value); } }
        [Column("APBLDGKEY")] public IBuildingApplication BuildingApplication { get { return Get<IBuildingApplication>(); } set { Set(value); } }
        [Column("LOC")] public string Location { get { return Get<string>(); } set { Set(value); } }
        [Column("CALLDTTM")] public DateTime CallDateTime { get { return Get<DateTime>(); } set { Set(value); } }
        [Column("CALLBY")] public IEmployee CallBy { get { return Get<IEmployee>(); } set { Set(value); } }
        [Column("SCHEDDTTM")] public DateTime ScheduledDateTime { get { return Get<DateTime>(); } set { Set(value); } }
        [Column("SCHEDBY")] public IEmployee ScheduledBy { get { return Get<IEmployee>(); } set { Set(value); } }
        [Column("ASSIGNEDTO")] public IEmployee AssignedTo { get { return Get<IEmployee>(); } set { Set(value); } }
        /// <summary>
        /// IsScheduled and IsAssigned are recomputed from ScheduledDateTime and AssignedTo on every
        /// AddInspection and Update, so values set directly are overwritten.
        /// </summary>
        [Column("ISSCHEDULED")] public bool IsScheduled { get { return Get<bool>(); } set { Set(value); } }
        [Column("ISASSIGNED")] public bool IsAssigned { get { return Get<bool>(); } set { Set(value); } }
        [Column("TIMEPREF")] public string TimePreference { get { return Get<string>(); } set { Set(value); } }
        [Column("INSPECTEDBY")] public IEmployee InspectedBy { get { return Get<IEmployee>(); } set { Set(value); } }
        [Column("STARTDTTM")] public DateTime StartDateTime { get { return Get<DateTime>(); } set { Set(value); } }
        [Column("COMPLETEDDTTM")] public DateTime CompletedDateTime { get { return Get<DateTime>(); } set { Set(value); } }
        [Column("RESULT")] public IInspectionResult InspectionResult { get { return Get<IInspectionResult>(); } set { Set(value); } }
        [Column("RESULTDTTM")] public DateTime ResultDateTime { get { return Get<DateTime>(); } set { Set(value); } }
        [Column("RESULTBY")] public IEmployee ResultBy { get { return Get<IEmployee>(); } set { Set(value); } }
        [Column("ISPARTIAL")] public bool IsPartial { get { return Get<bool>(); } set { Set(value); } }
        [Column("INSPHOURS")] public double InspectionHours { get { return Get<double>(); } set { Set(value); } }
        [Column("ODOMSTART")] public double OdometerStart { get { return Get<double>(); } set { Set(value); } }
        [Column("ODOMSTOP")] public double OdometerStop { get { return Get<double>(); } set { Set(value); } }
        [Column("SAMETRIPINSP")] public int SameTripInspection { get { return Get<int>(); } set { Set(value); } }
        [Column("COMMENTS")] public string Comments { get { return Get<string>(); } set { Set(value); } }
        [Column("INSPSTATUS")] public string InspectionStatus { get { return Get<string>(); } set { Set(value); } }
        [Column("LASTMODDTTM")] public DateTime LastModifiedDateTime { get { return Get<DateTime>(); } set { Set(value); } }
        [Collection("APBLDGINSPKEY")] public IInspectionDetailCollection InspectionDetails { get { return Get<IInspectionDetailCollection>(); } }
        [Collection("APBLDGINSPKEY")] public IInspectionAttachmentCollection InspectionAttachments { get { return Get<IInspectionAttachmentCollection>(); } }
        [Collection("APBLDGINSPKEY")] public IInspectionCodeViolationCollection InspectionCodeViolations { get { return Get<IInspectionCodeViolationCollection>(); } }
        [Collection("APBLDGINSPKEY")] public IInspectionLogCollection Log { get { return Get<IInspectionLogCollection>(); } }

        /// <summary>
        /// Inserts this inspection as a new visit of its application and type: the next type
        /// number, IsScheduled/IsAssigned from the date and assignee.
        /// </summary>
        public Result AddInspection()
        {
            // Needs BuildingApplication and InspectionType keys set. Example: with visits 1 and 2
            // of this type on this application, the query gives 3; with none, COALESCE turns the
            // null MAX into 0 and the visit is 1.
            InspectionTypeNumber = Converter.CastToInt(ExecuteScalar(
                "SELECT COALESCE(MAX(TYPENO), 0) + 1 FROM BLDGINSP WHERE APBLDGKEY = @p0 AND INSPTYPEKEY = @p1",
                BuildingApplication.BuildingApplicationKey, InspectionType.InspectionTypeKey));
            // The flags are set before Add, so the inserted row already stores them consistently
            // with its date and assignee.
            SetScheduleFlags();
            LastModifiedDateTime = ServerApplication.GetDateNow();
            return Add();
        }

        /// <summary>
        /// Saves this inspection with IsScheduled/IsAssigned following the date and assignee.
        /// </summary>
        public override Result Update()
        {
            // RecordInspectionResult saves through this override too, so a date or assignee
            // changed before recording also updates the flags.
            SetScheduleFlags();
            return base.Update();
        }

        void SetScheduleFlags()
        {
            // NullDefault.DateTimeDefault marks an unset date; any other value, past or future,
            // counts as scheduled. A blank or whitespace-only assignee ID counts as unassigned.
            IsScheduled = ScheduledDateTime != NullDefault.DateTimeDefault;
            IsAssigned = !CDRUtils.IsBlank(AssignedTo.EmployeeID);
        }

        /// <summary>
        /// Runs the inspection type's schedule condition handler with (application, inspection);
        /// a false answer refuses the schedule.
        /// </summary>
        public Result CheckScheduleCondition()
        {
            // A type whose handler key is 0 or 1 always passes. A handler answering false yields
            // error 2944992 naming the type code, a non-bool answer passes, and an invocation
            // failure is returned as it is.
            return CDRUtils.CheckHandler(InspectionType.ScheduleConditionFormula, UserInfo, this, 2944992, InspectionType.Code + " cannot be scheduled.");
        }

        public int GetOpenCodeViolationCount()
        {
            // COALESCE turns a null status into a single space, so a violation with no status
            // counts as open unless a closed status has that code.
            return Converter.CastToInt(ExecuteScalar(
                "SELECT COUNT(*) FROM BLDGINSPCODEVIOL WHERE APBLDGINSPKEY = @p0" + OpenViolation, InspectionKey));
        }

        public Result RecordInspectionResult()
        {
            // With no carriers, the result is still saved, stamped and logged, but no follow-up is
            // added and no violation changes, even when a re-inspection is due.
            return RecordInspectionResult(null, null);
        }

        /// <summary>
        /// Saves the result fields; when a re-inspection is due (result action ReInspection, or a
        /// partial inspection whose result checks for partials) adds the follow-up visit from the
        /// reInspection carrier; applies a violation carrier's status and time to the open code
        /// violations of this inspection. Null carriers and a blank violation status are ignored.
        /// </summary>
        public Result RecordInspectionResult(IInspection reInspection, IInspectionCodeViolation violation)
        {
            Result result = Result.Success;
            try
            {
                DateTime now = ServerApplication.GetDateNow();
                // The result time is stamped only if it is still unset and a code is present, so a
                // time copied in beforehand, as the group applet does, is kept.
                if (ResultDateTime == NullDefault.DateTimeDefault && !CDRUtils.IsBlank(InspectionResult.Code))
                    ResultDateTime = now;
                LastModifiedDateTime = now;
                // This is decided before the save. Example: an action of ReInspection makes a
                // follow-up due whatever IsPartial is. An action of Complies still makes one due
                // when the result has CheckForPartial set and this inspection is partial.
                bool reInspectionDue = InspectionResult.ResultAction == BuildingInspectionResultAction.ReInspection
                    || (InspectionResult.CheckForPartial && IsPartial);

                // The follow-up, violation and log steps run only if this save succeeds, but the
                // two collections are cleared either way.
                result = Update();
                if (result.IsSuccess && reInspection != null && reInspectionDue)
                    result = AddReInspection(reInspection, now);
                if (result.IsSuccess && violation != null && !CDRUtils.IsBlank(violation.ViolationStatus.Code))
                {
                    // A carrier holding the unset-date marker falls back to the recording time.
                    DateTime statusTime = violation.StatusDateTime == NullDefault.DateTimeDefault ? now : violation.StatusDateTime;
                    // Only this inspection's violations whose status is open before the update are
                    // changed; closed ones keep their status.
                    result = ExecuteNonQuery("UPDATE BLDGINSPCODEVIOL SET VIOLSTATUS = @p0, STATUSDTTM = @p1 WHERE APBLDGINSPKEY = @p2" + OpenViolation,
                        violation.ViolationStatus.Code, statusTime, InspectionKey);
                }
                // The key is one above the highest in the whole log table and at least 2. An empty
                // table gives MAX(2, 1) = 2, and a highest key of 40 gives 41. LOGBY is a single
                // space when no ResultBy is set.
                if (result.IsSuccess)
                    result = ExecuteNonQuery("INSERT INTO BLDGINSPLOG (LOGKEY, APBLDGINSPKEY, LOGDTTM, LOGBY, DESCRIPTION) " +
                        "SELECT MAX(2, COALESCE(MAX(LOGKEY), 0) + 1), @p0, @p1, @p2, @p3 FROM BLDGINSPLOG",
                        InspectionKey, now, CDRUtils.IsBlank(ResultBy.EmployeeID) ? " " : ResultBy.EmployeeID,
                        "Result recorded: " + InspectionResult.Code.Trim());
                // The violations and log were written by SQL: their collections load again when next read.
                InspectionCodeViolations.Clear();
                Log.Clear();
            }
            catch (Exception ex)
            {
                // Any exception becomes error 2944993 carrying its message and the exception.
                // Steps that finished before it are not reversed here, and the collections are not
                // cleared.
                result = new Result(2944993, ResultSeverity.Error, "The inspection result could not be recorded: " + ex.Message, ex);
            }
            return result;
        }

        Result AddReInspection(IInspection carrier, DateTime now)
        {
            // The follow-up copies the application, type and location from this inspection, with
            // call time now and the caller taken from ResultBy. Its schedule date, assignee, time
            // preference and comments come from the carrier.
            IInspection next = ServerApplication.NewComponent<IInspection>();
            next.BuildingApplication.BuildingApplicationKey = BuildingApplication.BuildingApplicationKey;
            next.InspectionType.InspectionTypeKey = InspectionType.InspectionTypeKey;
            next.Location = Location;
            next.CallDateTime = now;
            next.CallBy.EmployeeID = ResultBy.EmployeeID;
            next.ScheduledDateTime = carrier.ScheduledDateTime;
            // ScheduledBy is filled only when the carrier brings a schedule date, in line with
            // IsScheduled being false otherwise.
            if (carrier.ScheduledDateTime != NullDefault.DateTimeDefault)
                next.ScheduledBy.EmployeeID = ResultBy.EmployeeID;
            next.AssignedTo.EmployeeID = carrier.AssignedTo.EmployeeID;
            next.TimePreference = carrier.TimePreference;
            next.Comments = carrier.Comments;
            // AddInspection gives the follow-up the next type number, for example 3 after visits 1
            // and 2, and sets its flags.
            return next.AddInspection();
        }
    }

    public class InspectionCollection : ComponentCollection<IInspection>, IInspectionCollection
    {
    }
}
