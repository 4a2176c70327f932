/*
 * Drives a modal popup for finding and picking building inspection result codes. SetDefaultValues
 * registers three shared components: one result that holds the search code and description, the
 * result list shown in the grid, and a set of filter groups. Each InitView overload fills the
 * search holder and opens the window, and the second one first narrows the filter groups using the
 * inspections being resulted. LoadFilterCode reads those filter groups to choose between a
 * group-linked query and a plain query of the result code table, and it runs again on initial load
 * and on search. Deleting grid rows goes ahead only after a check that no inspection still uses
 * the code.
 */
using System;
using Welririx.Core;
using Welririx.Core.Attributes;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.UI.Web.Controls;
using Welririx.CDR;
using Welririx.UI.Web;
using System.Collections;

namespace Welririx.CDR.Building
{
    public class BldgInspectionResultCodePopupApplet : ChildVisualApplet
    {
        /// <summary>
        /// Shown by DeleteGridRows whenever OnInspectionResultDelete does not report no data found.
        /// </summary>
        private const string CODEINUSE = "The result code cannot be deleted because it is currently in use.";
        /// <summary>
        /// ID under which the filter group collection is registered; InitView fills that collection
        /// and LoadFilterCode reads it.
        /// </summary>
        private const string filterGroup = "FilterGroupCollection";

        public BldgInspectionResultCodePopupApplet()
        {
        }

        protected override string PageUrl
        {
            get
            {
                return PagePath + "/BldgInspectionResultCodePopup.aspx";
            }
        }

        /// <summary>
        /// Key built from this applet's instance ID plus a fixed suffix.
        /// </summary>
        protected string SessionPopupSource
        {
            get
            {
                return VContext.InstanceId + "_SOURCE";
            }
        }

        /// <summary>
        /// The components are registered only when the base defaults succeed, and every other
        /// method looks them up through CompList.GetByID with these IDs.
        /// </summary>
        protected override Result SetDefaultValues()
        {
            Result result = base.SetDefaultValues();
            if (result.IsSuccess)
            {
                CompList.Add("Welririx.CDR.Building.InspectionResult", "InspectionResult");
                CompList.Add("Welririx.CDR.Building.InspectionResultCollection", "InspectionResults");
                CompList.Add("Welririx.CDR.Building.FilterGroupCollection", filterGroup);
            }
            return result;
        }

        /// <summary>
        /// Base loading runs first, then the grid list is filled from the search holder; the
        /// results of both steps are combined into the returned value.
        /// </summary>
        protected override Result InitialLoad()
        {
            Result result = Result.Success;
            
            result += base.InitialLoad();
            IInspectionResult code = (IInspectionResult)CompList.GetByID("InspectionResult");
            result += LoadFilterCode(code);
            
            return result;
        }

        /// <summary>
        /// Replaces the grid's delete: rows are removed only after the usage check, and the result
        /// list is reloaded afterwards.
        /// </summary>
        protected override Result DeleteGridRows(GridState gs)
        {
            Result result = Result.Success;

            // Deletion only goes ahead when the lookup of inspections using each code succeeds
            // with no data found; any other outcome, including a missing grid, is treated as a
            // code being in use.
            result = OnInspectionResultDelete();
            if (result.IsSuccess && result.IsNoDataFound)
            {
                result = base.DeleteGridRows(gs);

                // Reloading the registered list after the base delete keeps it in step with the
                // rows just removed; if no list is registered, the reload is skipped.
                IInspectionResultCollection codes = (IInspectionResultCollection)CompList.GetByID("InspectionResults");
                if (codes != null)
                {
                    result += codes.Load();
                }
            }
            else
            {
                // On refusal nothing is deleted: the grid is refreshed, the in-use message is
                // shown, and the check's result is returned.
                gs.Refresh(true);
                OpenMessageBox(CODEINUSE);
            }

            return result;
        }  

        /// <summary>
        /// Opens a 600-wide popup with the given code and description as search criteria, leaving
        /// the filter groups as they are; IsClean is set before the window opens.
        /// </summary>
        public Result InitView(IInspectionResult oInspRes)
        {
            Result result = Result.Success;
            IsClean = true;

            if (result.IsSuccess)
            {
                IInspectionResult code = (IInspectionResult)CompList.GetByID("InspectionResult");
                code.Code = oInspRes.Code;
                code.Description = oInspRes.Description;
                result = OpenModalWindow(PageUrl, 600, 536, "Result Code Popup");
            }

            return result;
        }
        /// <summary>
        /// Works like the one-argument overload, but first narrows the filter groups to those
        /// linked to the single inspection type the given inspections share, and opens a window 800
        /// wide instead of 600.
        /// </summary>
        public Result InitView(IInspectionResult oInspRes, IInspectionCollection objInspections)
        {
            Result result = Result.Success;
            IsClean = true;
            int iInspTypeKey = 0;
            bool bBlockCodes = false;
            bool bShowAll = false;
            // result code that may be added to the list
            IInspectionResult code;
            IInspectionType invalidType = null;
            IFilterGroup groupMatchFound = null;

            if (result.IsSuccess)
            {
                code = (IInspectionResult)CompList.GetByID("InspectionResult");
                code.Code = oInspRes.Code;
                code.Description = oInspRes.Description;
                // Load list with result codes
                IFilterGroupCollection filterGroups = (IFilterGroupCollection)CompList.GetByID(filterGroup);
                IInspectionTypeCollection insTypeList = (IInspectionTypeCollection)NewComponent("Welririx.CDR.Building.InspectionTypeCollection", CurrentUser.UserInfo);
                if (filterGroups != null && insTypeList != null)
                {
                    // Collects distinct inspection types and skips keys of 1 or less. As soon as a
                    // second type is seen, the list is emptied and the scan stops, so at most one
                    // type is left: keys 5, 1, 5 leave type 5, while 5 then 7 leave none.
                    foreach (IInspection objInsp in objInspections)
                    {
                        iInspTypeKey = Converter.CastToInt(objInsp.InspectionType.InspectionTypeKey);
                        if (iInspTypeKey > 1)
                        {
                            insTypeList.FindByKey(iInspTypeKey, ref invalidType);
                            if (invalidType == null)
                            {
                                insTypeList.Add(objInsp.InspectionType);
                            }
                            if (insTypeList.Count > 1)
                            {
                                insTypeList.Clear();
                                break;
                            }
                        }
                    }
                    // Groups from any earlier call are dropped; when no type is left, the loop
                    // below does nothing and the collection stays empty.
                    filterGroups.Clear();
                    foreach (IInspectionType insTypeLink in insTypeList)
                    {
                        DBOperativeCollection whereClause = new DBOperativeCollection();
                        IFilterGroupCollection filterList = (IFilterGroupCollection)NewComponent("Welririx.CDR.Building.FilterGroupCollection", CurrentUser.UserInfo);
                        if (filterGroups != null && filterList != null)
                        {
                            // Only groups of the result-code type that link to this inspection
                            // type are loaded.
                            whereClause.Add(new IDOperativeByCommonID("CDR.Building", "FilterGroup.GroupType", ComparisonOperator.Equals, CDRFilterCodeGroupType.ResultCode));
                            whereClause.Add(new IDOperativeByCommonID("CDR.Building", "FilterGroup.InspectionTypeLinks.InspectionType", ComparisonOperator.Equals, insTypeLink.InspectionTypeKey));
                            result += filterList.Load(whereClause);
                            // A type with no such group sets bBlockCodes, and the collection is
                            // then emptied below.
                            if (filterList.Count == 0)
                            {
                                bBlockCodes = true;
                                break;
                            }
                            foreach (IFilterGroup objFilterGroup in filterList)
                            {
                                // A group marked to show all codes ends the search; any other
                                // group is added once, matched by its key.
                                if (objFilterGroup.ShowAllCode)
                                {
                                    bShowAll = true;
                                    break;
                                }
                                filterGroups.FindByKey(objFilterGroup.FilterGroupKey, ref groupMatchFound);
                                if (groupMatchFound == null)
                                {
                                    result += filterGroups.Add(objFilterGroup);
                                }
                            }
                            if (bShowAll)
                            {
                                break;
                            }
                        }
                    }
                    // Once the filter groups are emptied, LoadFilterCode falls back to querying
                    // the whole result code table with only the search criteria.
                    if (bShowAll || bBlockCodes)
                    {
                        result += filterGroups.Clear();
                    }
                }

                // The window opens either way; failures from the loads above are returned with
                // its result.
                result += OpenModalWindow(PageUrl, 800, 536, "Result Code Popup");
            }

            return result;
        }

        /// <summary>
        /// Checks each code deleted in the result grid for inspections whose RESULT column holds
        /// it, and returns the result of the last check made.
        /// </summary>
        public Result OnInspectionResultDelete()
        {
            Result result = Result.Success;
            GridState gridResults = (GridState)GetControlValueContaining("gInspResult");
            // A missing grid or an empty deleted-key list returns critical result 100 without
            // running any query.
            if (gridResults == null || gridResults.DeletedKeys.Count == 0)
            {
                return new Result(100, ResultSeverity.Critical, "Could not find grid or grids deleted keys in control list");
            }

            // Every deleted key is checked; the first code still in use, or a blank code, ends the
            // check, and DeleteGridRows then refuses the delete.
            foreach (string deletedresultcode in gridResults.DeletedKeys)
            {
                // The result is reset for each key. A key that is blank, or whose component can't
                // be created, leaves it at Success, which is not no-data-found, so the loop stops.
                result = Result.Success;
                if (deletedresultcode != null && deletedresultcode.Length > 0
                    && (deletedresultcode.CompareTo(" ") != 0))
                {
                    IInspectionCollection resultInspections = (IInspectionCollection)NewComponent("Welririx.CDR.Building.InspectionCollection");
                    if (resultInspections != null)
                    {
                        DBOperativeCollection fromClause = new DBOperativeCollection();
                        DBOperativeCollection whereClause = new DBOperativeCollection();
                        if (fromClause != null && whereClause != null)
                        {
                            fromClause.Add(new IDOperative("CDR.Building", "BLDGINSP"));
                            // Single quotes are doubled so the code stays inside the SQL string
                            // literal: a code of O'K becomes 'O''K'.
                            whereClause.Add(new IDOpFreeForm(" BLDGINSP.RESULT = '" + deletedresultcode.Replace("'", "''") + "'"));
                            result = resultInspections.Load(fromClause, whereClause);
                        }
                    }
                }
                if (!result.IsNoDataFound)
                {
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Empties every control whose key ends with ebResultCode or ebCodeDesc; matching on the
        /// suffix picks these controls up under their decorated names. It stops at the first failed
        /// set and returns that result, or Success when no key matches.
        /// </summary>
        public Result OnClearSearchCriteria()
        {
            Result result = Result.Success;
            IDictionaryEnumerator ide;
            ide = this.VContext.ControlValues.GetEnumerator();
            ArrayList values = new ArrayList();

            // All matching keys are gathered first, so the control-value dictionary is not written
            // while its enumerator is in use.
            while (ide.MoveNext())
            {
                if (ide.Key.ToString().EndsWith("ebResultCode") || ide.Key.ToString().EndsWith("ebCodeDesc"))
                {
                    values.Add(ide.Key.ToString());
                }
            }
            foreach (string control in values)
            {
                if (control.Length > 0)
                {
                    result = SetControlValue(control, "");
                }
                if (!result.IsSuccess)
                {
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Reruns LoadFilterCode with the search holder; if no holder is registered, nothing is
        /// loaded and Success is returned.
        /// </summary>
        public Result OnInspectionResultSearch()
        {
            Result result = Result.Success;

            IInspectionResult code = (IInspectionResult)CompList.GetByID("InspectionResult");
            if (code != null)
            {
                result = LoadFilterCode(code);
            }

            return result;
        }

        /// <summary>
        /// Closes the popup and hands back the grid state, but only when the result grid has at
        /// least one selected row; otherwise the popup stays open. Success is returned either way.
        /// </summary>
        public Result OnInspectionResultSelect()
        {

            Result result = Result.Success;

            string gridName = "gInspResult";

            if (gridName != null)
            {
                GridState gs;
                gs = GetControlValue(gridName) as GridState;
                if (gs != null)
                {
                    if (gs.SelectedRows.Count > 0)
                    {
                        CloseModalView(gs);
                    }
                }

            }

            return result;

        }

        /// <summary>
        /// Closes the popup without passing any grid state back.
        /// </summary>
        public void OnInspectionResultClose()
        {

            CloseModalView();

        }

        /// <summary>
        /// Clears and refills the registered result list from the search holder. With filter groups
        /// present, codes come through group links that match any group name; without them, the
        /// result code table is queried directly and ordered by code. Criteria that are empty or a
        /// single space are left out, and the grid is refreshed at the end.
        /// </summary>
        private Result LoadFilterCode(IInspectionResult objInsResult)
        {
            Result result = Result.Success;
            IInspectionResultCollection currentInspResultList = (IInspectionResultCollection)CompList.GetByID("InspectionResults");
            IFilterGroupCollection filterGroups = (IFilterGroupCollection)CompList.GetByID(filterGroup);
            DBOperativeCollection whereClause = new DBOperativeCollection();
            GridState gInspResult;
            IInspectionResult newCode;
            IInspectionResult checkIfCodeExists = null;

            // Determine if filter codes exist.
            if (result.IsSuccess && filterGroups != null && currentInspResultList != null && result.IsSuccess)
            {
                currentInspResultList.Clear();
                gInspResult = (GridState)GetControlValueContaining("gInspResult");
                if (filterGroups.Count > 0)
                {
                    string inspResultGrplink = "InspectionResultGroupLink";
                    string inspResult = "InspectionResult";
                    if (currentInspResultList != null)
                    {
                        DBOperativeCollection filtergroupname = new DBOperativeCollection();
                        IInspectionResultGroupLinkCollection inspResultGrpColllist = (IInspectionResultGroupLinkCollection)NewComponent("Welririx.CDR.Building.InspectionResultGroupLinkCollection", CurrentUser);
                        // The group-name conditions are nested with Or, so a link to any one of
                        // the groups qualifies; the code, description and date conditions are
                        // added alongside them.
                        foreach (IFilterGroup filGroup in filterGroups)
                        {
                            filtergroupname.Add(new IDOperativeByCommonID("CDR.Building", inspResultGrplink + ".FilterGroup.Name", ComparisonOperator.Equals, filGroup.Name));
                        }
                        whereClause.Add(new IDOpNestCollection(filtergroupname, Concatinator.Or, Concatinator.And));

                        if (objInsResult != null && objInsResult.Code.Length > 0
                            && !objInsResult.Code.Equals(" "))
                        {
                            // The code and description use Like comparisons on the text exactly as
                            // typed.
                            whereClause.Add(new IDOperativeByCommonID("CDR.Building", inspResultGrplink + "." + inspResult + ".Code", ComparisonOperator.Like, objInsResult.Code));
                        }
                        if (objInsResult.Description != null && objInsResult.Description.Length > 0
                            && !objInsResult.Description.Equals(" "))
                        {
                            whereClause.Add(new IDOperativeByCommonID("CDR.Building", inspResultGrplink + "." + inspResult + ".Description", ComparisonOperator.Like, objInsResult.Description));
                        }
                        // Check if the check box is enabled. It really shouldn't be null.
                        if (GetDecoratedName("ckEffectiveOnly") == null || (bool)GetControlValue(GetDecoratedName("ckEffectiveOnly")))
                        {
                            DBOperativeCollection effectVDate = new DBOperativeCollection();
                            effectVDate.Add(new IDOperativeByCommonID("CDR.Building", inspResultGrplink + "." + inspResult + ".EffectiveDate", ComparisonOperator.IsNull, "null"));
                            effectVDate.Add(new IDOperativeByCommonID("CDR.Building", inspResultGrplink + "." + inspResult + ".EffectiveDate", ComparisonOperator.LessThanOrEqual, ServerApplication.GetDateToday()));
                            whereClause.Add(new IDOpNestCollection(effectVDate, Concatinator.Or, Concatinator.And));
                            DBOperativeCollection expireDate = new DBOperativeCollection();
                            expireDate.Add(new IDOperativeByCommonID("CDR.Building", inspResultGrplink + "." + inspResult + ".ExpireDate", ComparisonOperator.IsNull, "null"));
                            expireDate.Add(new IDOperativeByCommonID("CDR.Building", inspResultGrplink + "." + inspResult + ".ExpireDate", ComparisonOperator.GreaterThan, ServerApplication.GetDateToday()));
                            whereClause.Add(new IDOpNestCollection(expireDate, Concatinator.Or, Concatinator.And));
                        }

                        result = inspResultGrpColllist.Load(whereClause);
                        // Each link's code is loaded afresh by key and added only once, so a code
                        // linked to several matching groups appears a single time. The returned
                        // result is that of the last load or add.
                        foreach (IInspectionResultGroupLink resultLink in inspResultGrpColllist)
                        {
                            newCode = (IInspectionResult)NewComponent("Welririx.CDR.Building.InspectionResult", CurrentUser);
                            newCode.Code = resultLink.InspectionResult.Code;
                            result = newCode.LoadByKey();
                            if (result.IsSuccess && !result.IsNoDataFound)
                            {
                                currentInspResultList.FindByKey(newCode.Code, ref checkIfCodeExists);
                                if (checkIfCodeExists == null)
                                {
                                    result = currentInspResultList.Add(newCode);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Uses the same criteria as above, but against the result code table itself,
                    // and compares with the current date and time rather than today's date.
                    DBOperativeCollection fromClause = new DBOperativeCollection();
                    fromClause.Add(new IDOperative("CDR.Building", "BLDGINSPRESULT"));
                    if (objInsResult != null && objInsResult.Code.Length > 0
                        && !objInsResult.Code.Equals(" "))
                    {
                        whereClause.Add(new IDOperativeByCommonID("CDR.Building", "InspectionResult.Code", ComparisonOperator.Like, objInsResult.Code));
                    }
                    if (objInsResult.Description != null && objInsResult.Description.Length > 0
                        && !objInsResult.Description.Equals(" "))
                    {
                        whereClause.Add(new IDOperativeByCommonID("CDR.Building", "InspectionResult.Description", ComparisonOperator.Like, objInsResult.Description));
                    }
                    // Check if the check box is enabled. It really shouldn't be null.
                    if (GetDecoratedName("ckEffectiveOnly") == null || (bool)GetControlValue(GetDecoratedName("ckEffectiveOnly")))
                    {
                        DBOperativeCollection effectVDate = new DBOperativeCollection();
                        effectVDate.Add(new IDOperativeByCommonID("CDR.Building", "InspectionResult.EffectiveDate", ComparisonOperator.IsNull, "null"));
                        effectVDate.Add(new IDOperativeByCommonID("CDR.Building", "InspectionResult.EffectiveDate", ComparisonOperator.LessThanOrEqual, ServerApplication.GetDateNow()));
                        whereClause.Add(new IDOpNestCollection(effectVDate, Concatinator.Or, Concatinator.And));
                        DBOperativeCollection expireDate = new DBOperativeCollection();
                        expireDate.Add(new IDOperativeByCommonID("CDR.Building", "InspectionResult.ExpireDate", ComparisonOperator.IsNull, "null"));
                        expireDate.Add(new IDOperativeByCommonID("CDR.Building", "InspectionResult.ExpireDate", ComparisonOperator.GreaterThan, ServerApplication.GetDateNow()));
                        whereClause.Add(new IDOpNestCollection(expireDate, Concatinator.Or, Concatinator.And));
                    }
                    DBOperativeCollection orderBy = new DBOperativeCollection();
                    orderBy.Add(new IDOperativeByCommonID("CDR.Building", "InspectionResult.Code"));
                    result = currentInspResultList.Load(fromClause, whereClause, orderBy);
                }

                // A grid not found under the gInspResult name is simply not refreshed.
                if (gInspResult != null)
                {
                    gInspResult.Refresh(true);
                }

            }
            return result;
        }
    }
}
