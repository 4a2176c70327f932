/*
 * Maps inspection details, their types, detail logs, attachments and inspection logs to database
 * tables through Table and Column attributes, with every property reading and writing through the
 * Component base's Get and Set. A detail ties one inspection to one detail type, and
 * AddInspectionDetail asks that type's add-on condition formula, through CDRUtils.CheckHandler,
 * whether the detail may join the inspection before it calls Add. The detail log collection loads
 * only the entries of the detail key stored in its InspectionDetail property, so that key must be
 * set before Load. Both log classes take their key, time, author and description columns from
 * LogEntry.
 */
using System;
using Welririx.Core;
using Welririx.Core.Attributes;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Resources;

namespace Welririx.CDR.Building
{
    public interface IInspectionDetail : IComponent
    {
        int InspectionDetailKey { get; set; }
        IInspectionDetailType InspectionDetailType { get; set; }
        IInspection Inspection { get; set; }
        Result AddInspectionDetail();
    }

    public interface IInspectionDetailCollection : IComponentCollection
    {
        Result Add(IInspectionDetail item);
    }

    [Table("BLDGINSPDTL")]
    public class InspectionDetail : Component, IInspectionDetail
    {
        /// <summary>
        /// AddInspectionDetail sets this key to 0 before calling Add.
        /// </summary>
        [Column("APBLDGINSPDTLKEY", IsKey = true)] public int InspectionDetailKey { get { return Get<int>(); } set { Set(value); } }
        [Column("APBLDGINSPKEY")] public IInspection Inspection { get { return Get<IInspection>(); } set { Set(value); } }
        [Column("APBLDGINSPDTLTYPEKEY")] public IInspectionDetailType InspectionDetailType { get { return Get<IInspectionDetailType>(); } set { Set(value); } }

        /// <summary>
        /// Stores a new detail of the set type for the set inspection, unless the detail type's
        /// add-on condition handler answers false for (application, inspection).
        /// </summary>
        public Result AddInspectionDetail()
        {
            // Needs InspectionDetailType and Inspection set beforehand, since a null
            // InspectionDetailType throws a NullReferenceException here. The refusal text is built
            // from the type's Description, so a type described as "Footing" gives "Footing cannot
            // be added to this inspection."; the number is passed to the checker as given.
            Result result = CDRUtils.CheckHandler(InspectionDetailType.AddOnConditionFormula, UserInfo, Inspection,
                2944994, InspectionDetailType.Description + " cannot be added to this inspection.");
            // Only a successful check zeroes the key and calls Add, so a refusal returns the
            // checker's result and leaves the key untouched.
            if (result.IsSuccess)
            {
                InspectionDetailKey = 0;
                result = Add();
            }
            // Either the refusal from the condition check or the result of Add.
            return result;
        }
    }

    /// <summary>
    /// Add and the other members come from ComponentCollection, since the body adds nothing.
    /// </summary>
    public class InspectionDetailCollection : ComponentCollection<IInspectionDetail>, IInspectionDetailCollection
    {
    }

    public interface IInspectionDetailType : IComponent
    {
        int InspectionDetailTypeKey { get; set; }
        IInspectionType InspectionType { get; set; }
        IAccessItem AccessItem { get; set; }
        string Description { get; set; }
        IFormula AddOnConditionFormula { get; set; }
    }

    [Table("BLDGINSPDTLTYPE")]
    public class InspectionDetailType : Component, IInspectionDetailType
    {
        [Column("APBLDGINSPDTLTYPEKEY", IsKey = true)] public int InspectionDetailTypeKey { get { return Get<int>(); } set { Set(value); } }
        [Column("INSPTYPEKEY")] public IInspectionType InspectionType { get { return Get<IInspectionType>(); } set { Set(value); } }
        [Column("ACCESSID")] public IAccessItem AccessItem { get { return Get<IAccessItem>(); } set { Set(value); } }
        [Column("DESCRIPTION")] public string Description { get { return Get<string>(); } set { Set(value); } }
        /// <summary>
        /// DisplayOrder, PagePath and ClassName are not on IInspectionDetailType, so callers
        /// holding only the interface cannot reach them.
        /// </summary>
        [Column("DISPLAYORDER")] public int DisplayOrder { get { return Get<int>(); } set { Set(value); } }
        [Column("PAGEPATH")] public string PagePath { get { return Get<string>(); } set { Set(value); } }
        [Column("CLASSNAME")] public string ClassName { get { return Get<string>(); } set { Set(value); } }
        /// <summary>
        /// The formula that AddInspectionDetail hands to CDRUtils.CheckHandler before storing a
        /// detail of this type.
        /// </summary>
        [Column("ADDONCONDHANDLERKEY")] public IFormula AddOnConditionFormula { get { return Get<IFormula>(); } set { Set(value); } }
    }

    public interface IInspectionDetailLog : IComponent
    {
    }

    /// <summary>The log entries of one inspection detail, the one whose key is set in InspectionDetail.</summary>
    public interface IInspectionDetailLogCollection : IComponentCollection
    {
        /// <summary>
        /// An int key, unlike InspectionDetailLog.InspectionDetail, which holds the detail
        /// component itself.
        /// </summary>
        int InspectionDetail { get; set; }
    }

    /// <summary>The columns of both log tables (BLDGINSPDTLLOG, BLDGINSPLOG).</summary>
    public abstract class LogEntry : Component
    {
        [Column("LOGKEY", IsKey = true)] public int LogKey { get { return Get<int>(); } set { Set(value); } }
        [Column("LOGDTTM")] public DateTime LogDateTime { get { return Get<DateTime>(); } set { Set(value); } }
        [Column("LOGBY")] public IEmployee LoggedBy { get { return Get<IEmployee>(); } set { Set(value); } }
        [Column("DESCRIPTION")] public string Description { get { return Get<string>(); } set { Set(value); } }
    }

    [Table("BLDGINSPDTLLOG")]
    public class InspectionDetailLog : LogEntry, IInspectionDetailLog
    {
        /// <summary>
        /// The column that InspectionDetailLogCollection.Load filters on through the
        /// InspectionDetailLog.InspectionDetail property path.
        /// </summary>
        [Column("APBLDGINSPDTLKEY")] public IInspectionDetail InspectionDetail { get { return Get<IInspectionDetail>(); } set { Set(value); } }
    }

    public class InspectionDetailLogCollection : ComponentCollection<IInspectionDetailLog>, IInspectionDetailLogCollection
    {
        /// <summary>
        /// Defaults to 0 until a caller sets it.
        /// </summary>
        public int InspectionDetail { get; set; }

        /// <summary>
        /// Builds a single equality condition on the detail key and loads through it. With
        /// InspectionDetail = 15 only the log rows of detail 15 are read, and left at 0 the filter
        /// asks for detail key 0.
        /// </summary>
        public override Result Load()
        {
            DBOperativeCollection where = new DBOperativeCollection();
            where.Add(new IDOperativeByCommonID("CDR.Building", "InspectionDetailLog.InspectionDetail", ComparisonOperator.EqualTo, InspectionDetail));
            return Load(where);
        }
    }

    public interface IInspectionAttachment : IComponent
    {
    }

    public interface IInspectionAttachmentCollection : IComponentCollection
    {
    }

    [Table("BLDGINSPATTACH")]
    public class InspectionAttachment : Component, IInspectionAttachment
    {
        /// <summary>
        /// Maps only its key column, and IInspectionAttachment declares no members.
        /// </summary>
        [Column("ATTACHKEY", IsKey = true)] public int AttachmentKey { get { return Get<int>(); } set { Set(value); } }
    }

    public class InspectionAttachmentCollection : ComponentCollection<IInspectionAttachment>, IInspectionAttachmentCollection
    {
    }

    public interface IInspectionLog : IComponent
    {
    }

    public interface IInspectionLogCollection : IComponentCollection
    {
    }

    /// <summary>
    /// Carries only the LogEntry columns and no column linking it to an inspection.
    /// </summary>
    [Table("BLDGINSPLOG")]
    public class InspectionLog : LogEntry, IInspectionLog
    {
    }

    public class InspectionLogCollection : ComponentCollection<IInspectionLog>, IInspectionLogCollection
    {
    }
}
