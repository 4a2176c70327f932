/*
 * Maps the building filter groups that narrow which result codes an inspection type may use. A
 * group row, its links to inspection types and its links to result codes live in the same three
 * tables that CDRUtils.ValidateFilterCode queries. A type with no linked group of the result-code
 * type, or with a linked group that shows all codes, may use any effective code; otherwise it may
 * use only the codes linked to one of its groups.
 */
using Welririx.Core;
using Welririx.Core.Attributes;
using Welririx.Core.Business;

namespace Welririx.CDR.Building
{
    public interface IFilterGroup : IComponent
    {
        int FilterGroupKey { get; set; }
        string Name { get; set; }
        bool ShowAllCode { get; set; }
    }

    public interface IFilterGroupCollection : IComponentCollection
    {
        Result Add(IFilterGroup item);
        Result FindByKey(object key, ref IFilterGroup found);
    }

    [Table("BLDGFILTERGROUP")]
    public class FilterGroup : Component, IFilterGroup
    {
        [Column("FILTERGROUPKEY", IsKey = true)] public int FilterGroupKey { get { return Get<int>(); } set { Set(value); } }
        [Column("NAME")] public string Name { get { return Get<string>(); } set { Set(value); } }
        /// <summary>
        /// ValidateFilterCode matches this column against the requested group type. Only ResultCode
        /// is defined, also named BuildingInspectionReslt.
        /// </summary>
        [Column("GROUPTYPE")] public CDRFilterCodeGroupType GroupType { get { return Get<CDRFilterCodeGroupType>(); } set { Set(value); } }
        /// <summary>
        /// The validation query treats a group as showing all codes only when SHOWALLCODE equals
        /// 'Y'.
        /// </summary>
        [Column("SHOWALLCODE")] public bool ShowAllCode { get { return Get<bool>(); } set { Set(value); } }
        /// <summary>
        /// These are the group's links to inspection types, keyed by its FILTERGROUPKEY.
        /// </summary>
        [Collection("FILTERGROUPKEY")] public IFilterGroupInspectionTypeLinkCollection InspectionTypeLinks { get { return Get<IFilterGroupInspectionTypeLinkCollection>(); } }
    }

    public class FilterGroupCollection : ComponentCollection<IFilterGroup>, IFilterGroupCollection
    {
    }

    /// <summary>Links a filter group to an inspection type it applies to.</summary>
    public interface IFilterGroupInspectionTypeLink : IComponent
    {
    }

    public interface IFilterGroupInspectionTypeLinkCollection : IComponentCollection
    {
    }

    [Table("BLDGFILTERGROUPINSPTYPE")]
    public class FilterGroupInspectionTypeLink : Component, IFilterGroupInspectionTypeLink
    {
        [Column("LINKKEY", IsKey = true)] public int LinkKey { get { return Get<int>(); } set { Set(value); } }
        /// <summary>
        /// ValidateFilterCode matches this INSPTYPEKEY against the inspection type key to find the
        /// groups that apply to a type.
        /// </summary>
        [Column("INSPTYPEKEY")] public IInspectionType InspectionType { get { return Get<IInspectionType>(); } set { Set(value); } }
    }

    public class FilterGroupInspectionTypeLinkCollection : ComponentCollection<IFilterGroupInspectionTypeLink>, IFilterGroupInspectionTypeLinkCollection
    {
    }

    /// <summary>Links a result code to a filter group.</summary>
    public interface IInspectionResultGroupLink : IComponent
    {
        IInspectionResult InspectionResult { get; set; }
    }

    public interface IInspectionResultGroupLinkCollection : IComponentCollection
    {
    }

    [Table("BLDGINSPRESULTGROUPLINK")]
    public class InspectionResultGroupLink : Component, IInspectionResultGroupLink
    {
        [Column("LINKKEY", IsKey = true)] public int LinkKey { get { return Get<int>(); } set { Set(value); } }
        [Column("FILTERGROUPKEY")] public IFilterGroup FilterGroup { get { return Get<IFilterGroup>(); } set { Set(value); } }
        /// <summary>
        /// RESULT holds a result code; the validation query joins it to BLDGINSPRESULT.CODE.
        /// </summary>
        [Column("RESULT")] public IInspectionResult InspectionResult { get { return Get<IInspectionResult>(); } set { Set(value); } }
    }

    public class InspectionResultGroupLinkCollection : ComponentCollection<IInspectionResultGroupLink>, IInspectionResultGroupLinkCollection
    {
    }
}
