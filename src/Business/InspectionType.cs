/*
 * Maps inspection types to BLDGINSPTYPE, keyed by the int INSPTYPEKEY, with a separate string code
 * in INSPTYPE. Each type belongs to one application type and may name a schedule-condition
 * formula. The add-on process state and the effective and expire dates exist only on the class,
 * not on IInspectionType. Add and FindByKey on the collection come from ComponentCollection.
 */
using System;
using Welririx.Core;
using Welririx.Core.Attributes;
using Welririx.Core.Business;

namespace Welririx.CDR.Building
{
    public interface IInspectionType : IComponent
    {
        int InspectionTypeKey { get; set; }
        string Code { get; set; }
        string Description { get; set; }
        IApplicationType ApplicationType { get; set; }
        IFormula ScheduleConditionFormula { get; set; }
    }

    public interface IInspectionTypeCollection : IComponentCollection
    {
        Result Add(IInspectionType item);
        Result FindByKey(object key, ref IInspectionType found);
    }

    [Table("BLDGINSPTYPE")]
    public class InspectionType : Component, IInspectionType
    {
        [Column("INSPTYPEKEY", IsKey = true)] public int InspectionTypeKey { get { return Get<int>(); } set { Set(value); } }
        /// <summary>
        /// Code is the INSPTYPE column and not the key, so FindByKey works on InspectionTypeKey.
        /// </summary>
        [Column("INSPTYPE")] public string Code { get { return Get<string>(); } set { Set(value); } }
        [Column("DESCRIPTION")] public string Description { get { return Get<string>(); } set { Set(value); } }
        [Column("APTYPEKEY")] public IApplicationType ApplicationType { get { return Get<IApplicationType>(); } set { Set(value); } }
        /// <summary>
        /// The formula held in SCHEDCONDHANDLERKEY; it is exposed on the interface.
        /// </summary>
        [Column("SCHEDCONDHANDLERKEY")] public IFormula ScheduleConditionFormula { get { return Get<IFormula>(); } set { Set(value); } }
        /// <summary>
        /// Not on IInspectionType, so it is reachable only through the class.
        /// </summary>
        [Column("ADDONPROCSTATEKEY")] public IProcessState AddOnProcessState { get { return Get<IProcessState>(); } set { Set(value); } }
        [Column("EFFECTIVEDATE")] public DateTime EffectiveDate { get { return Get<DateTime>(); } set { Set(value); } }
        [Column("EXPIREDATE")] public DateTime ExpireDate { get { return Get<DateTime>(); } set { Set(value); } }
    }

    public class InspectionTypeCollection : ComponentCollection<IInspectionType>, IInspectionTypeCollection
    {
    }
}
