using System;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Attributes;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.CDR.Building;

namespace Welririx.CDR
{
    public enum CDRProductFamily { Building = 1, BUILDING = Building }

    /// <summary>What a filter group filters; the building result codes go by both names.</summary>
    public enum CDRFilterCodeGroupType { ResultCode = 1, BuildingInspectionReslt = ResultCode }

    public enum BuildingInspectionResultAction { None = 0, ReInspection = 1, Complies = 2 }

    public enum ApplicationSiteOption { ShowAddress = 0, ShowParcel = 1 }

    public enum CDRConstraintsEnum { None = 0, NotRequired = 1, Require = 2 }

    public enum CDRConstraintControlEnum
    {
        Valuation = 1, UserInput1 = 2, UserInput5 = 3, UserInput8 = 4, WorkType = 5, BuildingName = 6,
        NumberOfPlans = 7, NumberOfPages = 8, Priority = 9, OccupancyType = 10, SiteInformation = 11
    }

    public interface ITemplateSetup : IComponent
    {
        CDRProductFamily CDRProductFamily { get; set; }
        ApplicationSiteOption PropertyOption { get; set; }
        bool ShowAsset { get; set; }
    }

    /// <summary>The setup of one product family (key = the family).</summary>
    [Table("CDRTEMPLATESETUP")]
    public class TemplateSetup : Component, ITemplateSetup
    {
        [Column("PRODUCTFAMILY", IsKey = true)] public CDRProductFamily CDRProductFamily { get { return Get<CDRProductFamily>(); } set { Set(value); } }
        [Column("PROPERTYOPTION")] public ApplicationSiteOption PropertyOption { get { return Get<ApplicationSiteOption>(); } set { Set(value); } }
        [Column("SHOWASSET")] public bool ShowAsset { get { return Get<bool>(); } set { Set(value); } }
    }

    public static class CDRUtils
    {
        /// <summary>
        /// Whether the code may be used as a result of the inspection type: with no filter group
        /// of the group type linked to the type, or one of them showing all codes, any effective
        /// code of BLDGINSPRESULT; otherwise only effective codes linked to one of those groups.
        /// Effective = no effective date or one on or before today, and no expire date or one after today.
        /// </summary>
        public static bool ValidateFilterCode(CDRProductFamily family, CDRFilterCodeGroupType groupType, int inspectionTypeKey, string code, IAccessUser user)
        {
            Provider provider = user != null ? user.GetProvider() : Provider.Default;
            object[] args = { code, ServerApplication.GetDateToday(), groupType, inspectionTypeKey };
            const string groups = " FROM BLDGFILTERGROUP g JOIN BLDGFILTERGROUPINSPTYPE t ON t.FILTERGROUPKEY = g.FILTERGROUPKEY" +
                " WHERE g.GROUPTYPE = @p2 AND t.INSPTYPEKEY = @p3";
            const string effective = " AND (r.EFFECTIVEDATE IS NULL OR r.EFFECTIVEDATE <= @p1) AND (r.EXPIREDATE IS NULL OR r.EXPIREDATE > @p1)";
            bool allCodes = Count(provider, "SELECT COUNT(*)" + groups, args) == 0
                || Count(provider, "SELECT COUNT(*)" + groups + " AND g.SHOWALLCODE = 'Y'", args) > 0;
            string sql = allCodes
                ? "SELECT COUNT(*) FROM BLDGINSPRESULT r WHERE r.CODE = @p0" + effective
                : "SELECT COUNT(*) FROM BLDGINSPRESULT r JOIN BLDGINSPRESULTGROUPLINK l ON l.RESULT = r.CODE" +
                  " WHERE r.CODE = @p0" + effective + " AND l.FILTERGROUPKEY IN (SELECT g.FILTERGROUPKEY" + groups + ")";
            return Count(provider, sql, args) > 0;
        }

        /// <summary>Runs the handler with (application, inspection); false refuses.</summary>
        internal static Result CheckHandler(IFormula handler, UserInfo user, IInspection inspection, int errorCode, string refusal)
        {
            Result result = Result.Success;
            if (handler.HandlerKey > 1)
            {
                object value;
                result = ServerApplication.InvokeSpecificEvent(handler.HandlerKey, user, out value, inspection.BuildingApplication, inspection);
                if (result.IsSuccess && value is bool && !(bool)value)
                    result = new Result(errorCode, ResultSeverity.Error, refusal);
            }
            return result;
        }

        internal static bool IsBlank(string value)
        {
            return value == null || value.Trim().Length == 0;
        }

        static int Count(Provider provider, string sql, object[] args)
        {
            return Converter.CastToInt(provider.ExecuteScalar(sql, args));
        }
    }
}
