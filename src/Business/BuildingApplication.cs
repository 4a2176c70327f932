/*
 * Maps a building application and its lookup rows to components. Each property reads and writes
 * its value through Get and Set under the column named in its attribute, key properties carry
 * IsKey, and Collection properties expose child rows keyed by the parent's key column. The
 * interfaces expose the members other code uses, while some columns, such as the assigned
 * inspector, are reachable only through the classes. GetAssignedInspector is the one piece of
 * logic: it picks an inspector for a follow-up inspection from the application or from the
 * inspection.
 */
using System;
using Welririx.AssetManagement;
using Welririx.Core;
using Welririx.Core.Attributes;
using Welririx.Core.Business;
using Welririx.Property;
using Welririx.Resources;

namespace Welririx.CDR.Building
{
    public interface IBuildingApplication : IComponent
    {
        int BuildingApplicationKey { get; set; }
        string ApplicationNumber { get; set; }
        IApplicationType ApplicationType { get; set; }
        IBuildingApplicationStatus BuildingApplicationStatus { get; set; }
        IProcessState ProcessState { get; set; }
        IAddress Address { get; set; }
        IParcel Parcel { get; set; }
        IProperty Property { get; set; }
        IAsset Asset { get; set; }
        double LinearFromFeet { get; set; }
        double LinearToFeet { get; set; }
        DateTime? ExpireDateTime { get; set; }
        IApplicationDetailCollection ApplicationDetails { get; }
        IInspectionCollection Inspections { get; }
        Result GetAssignedInspector(IInspection inspection, ref IEmployee inspector);
    }

    [Table("APBLDG")]
    public class BuildingApplication : Component, IBuildingApplication
    {
        /// <summary>
        /// ApplicationDetail and Inspection point back to this key through their own APBLDGKEY
        /// columns, which are the columns the two Collection properties name.
        /// </summary>
        [Column("APBLDGKEY", IsKey = true)] public int BuildingApplicationKey { get { return Get<int>(); } set { Set(value); } }
        [Column("APNO")] public string ApplicationNumber { get { return Get<string>(); } set { Set(value); } }
        /// <summary>
        /// For reference properties such as this one, the column stores the referenced row's key.
        /// ApplicationDetailType refers to the same type table through its own APTYPEKEY.
        /// </summary>
        [Column("APTYPEKEY")] public IApplicationType ApplicationType { get { return Get<IApplicationType>(); } set { Set(value); } }
        [Column("BLDGAPPLSTATUS")] public IBuildingApplicationStatus BuildingApplicationStatus { get { return Get<IBuildingApplicationStatus>(); } set { Set(value); } }
        [Column("PROCSTATEKEY")] public IProcessState ProcessState { get { return Get<IProcessState>(); } set { Set(value); } }
        [Column("ADDRKEY")] public IAddress Address { get { return Get<IAddress>(); } set { Set(value); } }
        [Column("PARCELKEY")] public IParcel Parcel { get { return Get<IParcel>(); } set { Set(value); } }
        [Column("PROPERTYKEY")] public IProperty Property { get { return Get<IProperty>(); } set { Set(value); } }
        [Column("ASSETKEY")] public IAsset Asset { get { return Get<IAsset>(); } set { Set(value); } }
        [Column("LINEARFROMFEET")] public double LinearFromFeet { get { return Get<double>(); } set { Set(value); } }
        [Column("LINEARTOFEET")] public double LinearToFeet { get { return Get<double>(); } set { Set(value); } }
        /// <summary>
        /// This date is nullable, so an unset expiry is null rather than the
        /// NullDefault.DateTimeDefault marker that the inspection dates use.
        /// </summary>
        [Column("EXPIREDTTM")] public DateTime? ExpireDateTime { get { return Get<DateTime?>(); } set { Set(value); } }
        /// <summary>
        /// This property is not on IBuildingApplication, so callers holding the interface reach it
        /// only through GetAssignedInspector.
        /// </summary>
        [Column("INSPECTOR")] public IEmployee AssignedInspector { get { return Get<IEmployee>(); } set { Set(value); } }
        [Column("APPLNAME")] public string ApplicationName { get { return Get<string>(); } set { Set(value); } }
        [Column("APPLLOC")] public string ApplicationLocation { get { return Get<string>(); } set { Set(value); } }
        [Column("CALCVALUATION")] public double CalculatedValuation { get { return Get<double>(); } set { Set(value); } }
        [Column("DECLVALUATION")] public double DeclaredValuation { get { return Get<double>(); } set { Set(value); } }
        [Column("BLDGAREA")] public double BuildingArea { get { return Get<double>(); } set { Set(value); } }
        [Column("WORKTYPE")] public string WorkType { get { return Get<string>(); } set { Set(value); } }
        [Column("PRIORITY")] public string Priority { get { return Get<string>(); } set { Set(value); } }
        [Column("OCCUPANCYTYPE")] public string OccupancyType { get { return Get<string>(); } set { Set(value); } }
        [Column("NOOFPLANS")] public int NumberOfPlans { get { return Get<int>(); } set { Set(value); } }
        [Column("NOOFPAGES")] public int NumberOfPages { get { return Get<int>(); } set { Set(value); } }
        [Column("COMMENTS")] public string Comments { get { return Get<string>(); } set { Set(value); } }
        /// <summary>
        /// Both collections are keyed by this application's APBLDGKEY and are read-only properties,
        /// so children go in through the collection, for example IApplicationDetailCollection.Add.
        /// </summary>
        [Collection("APBLDGKEY")] public IApplicationDetailCollection ApplicationDetails { get { return Get<IApplicationDetailCollection>(); } }
        [Collection("APBLDGKEY")] public IInspectionCollection Inspections { get { return Get<IInspectionCollection>(); } }

        /// <summary>
        /// The inspector for a follow-up of the inspection: the application's assigned inspector,
        /// else the inspection's own assignee; only employees flagged as inspectors count.
        /// inspector is left unchanged when there is none.
        /// </summary>
        public Result GetAssignedInspector(IInspection inspection, ref IEmployee inspector)
        {
            Result result = Result.Success;
            // Candidates are tried in priority order: the application's inspector first, then the
            // inspection's assignee. A null inspection leaves only the first.
            string[] candidates = { AssignedInspector.EmployeeID, inspection == null ? null : inspection.AssignedTo.EmployeeID };
            foreach (string employeeId in candidates)
            {
                // Null, empty or whitespace-only IDs are skipped without a load.
                if (CDRUtils.IsBlank(employeeId))
                    continue;
                IEmployee employee = ServerApplication.NewComponent<IEmployee>();
                employee.EmployeeID = employeeId;
                result = employee.LoadByKey();
                // A candidate counts only if its load succeeds, finds a row, and the employee is
                // flagged IsInspector. Example: the application's inspector E1 loads but is not an
                // inspector, and the inspection's assignee E2 is one, so inspector becomes E2 and
                // the loop stops.
                if (result.IsSuccess && !result.IsNoDataFound && employee.IsInspector)
                {
                    inspector = employee;
                    break;
                }
                // A rejected candidate's load result is discarded. When neither candidate
                // qualifies, the method returns Success and inspector keeps the value it was
                // passed.
                result = Result.Success;
            }
            return result;
        }
    }

    public interface IBuildingApplicationStatus : IComponent
    {
        string Code { get; set; }
    }

    [Table("APBLDGSTATUS")]
    public class BuildingApplicationStatus : Component, IBuildingApplicationStatus
    {
        [Column("BLDGAPPLSTATUS", IsKey = true)] public string Code { get { return Get<string>(); } set { Set(value); } }
        [Column("DESCRIPTION")] public string Description { get { return Get<string>(); } set { Set(value); } }
    }

    public interface IApplicationType : IComponent
    {
        int ApplicationTypeKey { get; set; }
        string ApplicationType { get; set; }
    }

    /// <summary>
    /// Declares the code for ApplicationType: a class may not declare a member of its own name
    /// (CS0542), but it may inherit one, which keeps the common ID "ApplicationType.ApplicationType".
    /// </summary>
    public abstract class ApplicationTypeBase : Component
    {
        [Column("APTYPE")] public string ApplicationType { get { return Get<string>(); } set { Set(value); } }
    }

    [Table("APBLDGTYPE")]
    public class ApplicationType : ApplicationTypeBase, IApplicationType
    {
        [Column("APTYPEKEY", IsKey = true)] public int ApplicationTypeKey { get { return Get<int>(); } set { Set(value); } }
    }

    public interface IProcessState : IComponent
    {
        int ProcessStateKey { get; set; }
    }

    [Table("PROCSTATE")]
    public class ProcessState : Component, IProcessState
    {
        /// <summary>
        /// This table is referenced by the application's PROCSTATEKEY and by Constraint.Milestone.
        /// </summary>
        [Column("PROCSTATEKEY", IsKey = true)] public int ProcessStateKey { get { return Get<int>(); } set { Set(value); } }
        [Column("DESCRIPTION")] public string Description { get { return Get<string>(); } set { Set(value); } }
    }

    public interface IApplicationDetail : IComponent
    {
        int ApplicationDetailKey { get; set; }
        IApplicationDetailType ApplicationDetailType { get; set; }
        IBuildingApplication BuildingApplication { get; set; }
        Result AddApplicationDetail();
    }

    public interface IApplicationDetailCollection : IComponentCollection
    {
        Result Add(IApplicationDetail item);
    }

    [Table("APBLDGDTL")]
    public class ApplicationDetail : Component, IApplicationDetail
    {
        [Column("APBLDGDTLKEY", IsKey = true)] public int ApplicationDetailKey { get { return Get<int>(); } set { Set(value); } }
        [Column("APBLDGDTLTYPEKEY")] public IApplicationDetailType ApplicationDetailType { get { return Get<IApplicationDetailType>(); } set { Set(value); } }
        [Column("APBLDGKEY")] public IBuildingApplication BuildingApplication { get { return Get<IBuildingApplication>(); } set { Set(value); } }

        /// <summary>Stores a new detail of the set type for the set application.</summary>
        public Result AddApplicationDetail()
        {
            // Add always runs with key 0, whatever key the carrier held from an earlier load or
            // add.
            ApplicationDetailKey = 0;
            return Add();
        }
    }

    /// <summary>
    /// The class has no members of its own; the Add required by IApplicationDetailCollection is
    /// supplied by the generic ComponentCollection base.
    /// </summary>
    public class ApplicationDetailCollection : ComponentCollection<IApplicationDetail>, IApplicationDetailCollection
    {
    }

    public interface IApplicationDetailType : IComponent
    {
        int ApplicationDetailTypeKey { get; set; }
        IAccessItem AccessItem { get; set; }
        string Description { get; set; }
    }

    [Table("APBLDGDTLTYPE")]
    public class ApplicationDetailType : Component, IApplicationDetailType
    {
        [Column("APBLDGDTLTYPEKEY", IsKey = true)] public int ApplicationDetailTypeKey { get { return Get<int>(); } set { Set(value); } }
        [Column("APTYPEKEY")] public IApplicationType ApplicationType { get { return Get<IApplicationType>(); } set { Set(value); } }
        [Column("ACCESSID")] public IAccessItem AccessItem { get { return Get<IAccessItem>(); } set { Set(value); } }
        [Column("DESCRIPTION")] public string Description { get { return Get<string>(); } set { Set(value); } }
    }

    public interface IConstraint : IComponent
    {
        /// <summary>
        /// Only Setting is on IConstraint; the control type and milestone are read through the
        /// class.
        /// </summary>
        CDRConstraintsEnum Setting { get; set; }
    }

    /// <summary>Whether a field is required while an application is at a process state (milestone).</summary>
    [Table("BLDGCONSTRAINT")]
    public class Constraint : Component, IConstraint
    {
        [Column("CONSTRAINTKEY", IsKey = true)] public int ConstraintKey { get { return Get<int>(); } set { Set(value); } }
        /// <summary>
        /// This holds one of the CDRConstraintControlEnum fields, such as Valuation or
        /// SiteInformation.
        /// </summary>
        [Column("CONTROLTYPE")] public CDRConstraintControlEnum ConstraintControlType { get { return Get<CDRConstraintControlEnum>(); } set { Set(value); } }
        [Column("PROCSTATEKEY")] public IProcessState Milestone { get { return Get<IProcessState>(); } set { Set(value); } }
        [Column("SETTING")] public CDRConstraintsEnum Setting { get { return Get<CDRConstraintsEnum>(); } set { Set(value); } }
    }

    public interface IFormula : IComponent
    {
        /// <summary>
        /// CDRUtils.CheckHandler invokes a handler only when this key is above 1, so keys 0 and 1
        /// mean no rule runs and the check passes.
        /// </summary>
        int HandlerKey { get; set; }
    }

    /// <summary>A rule handler (platform table HANDLER): METHOD names the static method to run.</summary>
    [Table("HANDLER")]
    public class Formula : Component, IFormula
    {
        [Column("HANDLERKEY", IsKey = true)] public int HandlerKey { get { return Get<int>(); } set { Set(value); } }
        [Column("HANDLERDISPLAYNAME")] public string HandlerDisplayName { get { return Get<string>(); } set { Set(value); } }
    }

    public interface IAccessItem : IComponent
    {
        int AccessId { get; set; }
    }

    /// <summary>An access item (platform table ACCESSITEM): PATH is the right that guards it.</summary>
    [Table("ACCESSITEM")]
    public class AccessItem : Component, IAccessItem
    {
        [Column("ACCESSID", IsKey = true)] public int AccessId { get { return Get<int>(); } set { Set(value); } }
    }
}
