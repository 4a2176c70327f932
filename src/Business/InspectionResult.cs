/*
 * Maps inspection result codes, code violation statuses and inspection code violations to their
 * tables, each property reading and writing through the Component base's Get and Set. A result is
 * keyed by its string code, and it carries a partial check flag, a result action and a violation
 * status to apply for automatic compliance. The interfaces expose only part of each class, so the
 * effective and expire dates, the status description and most violation columns are reachable only
 * through the concrete classes. The result collection's Add and FindByKey come from
 * ComponentCollection.
 */
using System;
using Welririx.Core;
using Welririx.Core.Attributes;
using Welririx.Core.Business;

namespace Welririx.CDR.Building
{
    public interface IInspectionResult : IComponent
    {
        string Code { get; set; }
        string Description { get; set; }
        bool CheckForPartial { get; set; }
        BuildingInspectionResultAction ResultAction { get; set; }
        IViolationStatus AutoComplianceCodeViolationStatus { get; set; }
    }

    public interface IInspectionResultCollection : IComponentCollection
    {
        Result Add(IInspectionResult item);
        /// <summary>
        /// Writes the match into the ref parameter. For InspectionResult the key is the string
        /// Code.
        /// </summary>
        Result FindByKey(object key, ref IInspectionResult found);
    }

    [Table("BLDGINSPRESULT")]
    public class InspectionResult : Component, IInspectionResult
    {
        /// <summary>
        /// The key is the string CODE, not an int.
        /// </summary>
        [Column("CODE", IsKey = true)] public string Code { get { return Get<string>(); } set { Set(value); } }
        [Column("DESCRIPTION")] public string Description { get { return Get<string>(); } set { Set(value); } }
        [Column("CHECKFORPARTIAL")] public bool CheckForPartial { get { return Get<bool>(); } set { Set(value); } }
        [Column("RESULTACTION")] public BuildingInspectionResultAction ResultAction { get { return Get<BuildingInspectionResultAction>(); } set { Set(value); } }
        /// <summary>
        /// Holds a violation status, which is keyed by its own string CODE.
        /// </summary>
        [Column("AUTOCOMPLSTATUS")] public IViolationStatus AutoComplianceCodeViolationStatus { get { return Get<IViolationStatus>(); } set { Set(value); } }
        /// <summary>
        /// EffectiveDate and ExpireDate are not on IInspectionResult.
        /// </summary>
        [Column("EFFECTIVEDATE")] public DateTime EffectiveDate { get { return Get<DateTime>(); } set { Set(value); } }
        [Column("EXPIREDATE")] public DateTime ExpireDate { get { return Get<DateTime>(); } set { Set(value); } }
    }

    public class InspectionResultCollection : ComponentCollection<IInspectionResult>, IInspectionResultCollection
    {
    }

    /// <summary>A code violation status; ISCLOSED marks the statuses that close a violation.</summary>
    public interface IViolationStatus : IComponent
    {
        string Code { get; set; }
    }

    [Table("BLDGVIOLSTATUS")]
    public class ViolationStatus : Component, IViolationStatus
    {
        [Column("CODE", IsKey = true)] public string Code { get { return Get<string>(); } set { Set(value); } }
        /// <summary>
        /// Description is not on IViolationStatus.
        /// </summary>
        [Column("DESCRIPTION")] public string Description { get { return Get<string>(); } set { Set(value); } }
    }

    public interface IInspectionCodeViolation : IComponent
    {
        /// <summary>
        /// The interface exposes only the status and its time; the key, violation text, violation
        /// time and location are on the class alone.
        /// </summary>
        IViolationStatus ViolationStatus { get; set; }
        DateTime StatusDateTime { get; set; }
    }

    public interface IInspectionCodeViolationCollection : IComponentCollection
    {
    }

    [Table("BLDGINSPCODEVIOL")]
    public class InspectionCodeViolation : Component, IInspectionCodeViolation
    {
        /// <summary>
        /// An int key, unlike the string-keyed results and statuses.
        /// </summary>
        [Column("CODEVIOLKEY", IsKey = true)] public int CodeViolationKey { get { return Get<int>(); } set { Set(value); } }
        [Column("CODEVIOLATION")] public string CodeViolation { get { return Get<string>(); } set { Set(value); } }
        [Column("VIOLDTTM")] public DateTime ViolationDateTime { get { return Get<DateTime>(); } set { Set(value); } }
        /// <summary>
        /// Links to a ViolationStatus row through its string code.
        /// </summary>
        [Column("VIOLSTATUS")] public IViolationStatus ViolationStatus { get { return Get<IViolationStatus>(); } set { Set(value); } }
        [Column("STATUSDTTM")] public DateTime StatusDateTime { get { return Get<DateTime>(); } set { Set(value); } }
        [Column("LOC")] public string Location { get { return Get<string>(); } set { Set(value); } }
    }

    public class InspectionCodeViolationCollection : ComponentCollection<IInspectionCodeViolation>, IInspectionCodeViolationCollection
    {
    }
}
