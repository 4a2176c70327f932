/*
 * Drives a modal popup that lists inspection detail types so the user can pick one for an
 * inspection. InitView(object) registers the inspection and copies its inspection type key onto
 * the detail-type component added in SetDefaultValues. It also stores the building application's
 * status code in state and opens the window. InitialLoad then queries the detail types into the
 * grid and disables the select button, row selection toggles that button, and OnGridSelected
 * closes the popup returning the chosen class name in two parts plus the selected key.
 * RestrictResults, StatusCode and SelectBtnDisabled live in applet state and are cleared together
 * in CleanUpStateSettings.
 */
using System;
using System.Collections;
using System.Data;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Core.Data.Paging;
using Welririx.UI.Web.Controls;
using Welririx.Utilities;
using Welririx.UI.Web;


namespace Welririx.CDR.Building
{
	public class BldgInspectionDetailsPopupApplet : ChildVisualApplet
	{

        /// <summary>
        /// Window title passed to OpenModalWindow by both InitView overloads that open the popup.
        /// </summary>
        private const string POPUPTITLE = "Inspection Detail Types";
		/// <summary>
		/// CompList ID of the detail-type component; it is also the base table name added to the
		/// query.
		/// </summary>
		private const string m_DETAIL = "InspectionDetailType";
		/// <summary>
		/// CompList ID under which InitView(object) stores the inspection.
		/// </summary>
		private const string m_INSPECTION = "Inspection";
        private const string InspectionDetailTypeMoniker = "Welririx.CDR.Building.InspectionDetailType";
        private const string InspectionMoniker = "Welririx.CDR.Building.Inspection";
        /// <summary>
        /// Select button on the navigation bar; InitialLoad disables it and OnRowSelected enables
        /// it only while a row is selected.
        /// </summary>
        private const string NavigationBarSelectButtonID = "NavBarSelectButton";
        private const string InspectionDetailTypeGridID = "InspectionDetailTypeGrid";
		
		public BldgInspectionDetailsPopupApplet()
		{}

        /// <summary>
        /// Popup page opened by the InitView overloads, built from the applet's base page path.
        /// </summary>
        protected override string PageUrl
        {
            get
            {
                return base.PagePath + "/BldgInspectionDetailsPopup.aspx";
            }
        }

        /// <summary>
        /// State-backed flag; when true, LoadInspectionDetailType drops detail types the current
        /// user has no add right for. It reads false when nothing has been saved.
        /// </summary>
        protected bool RestrictResults
        {
            get
            {
                // The null test comes first so an absent state value returns false instead of
                // failing the unboxing cast.
                return (this.GetStateValue("RestrictResults") != null && (bool)GetStateValue("RestrictResults"));
            }
            set 
            { 
                SaveStateValue("RestrictResults", value); 
            }
        }

        /// <summary>
        /// Mirrors the disabled state last sent to the select button, and reads false when no value
        /// is stored.
        /// </summary>
        protected bool SelectBtnDisabled
        {
            get
            {
                if (this.GetStateValue("SelectBtnDisabled") == null)
                {
                    return false;
                }
                return (bool)(GetStateValue("SelectBtnDisabled"));
            }
            set { SaveStateValue("SelectBtnDisabled", value); }
        }

        /// <summary>
        /// Removes every state key this applet writes, after the base cleanup, so a later popup
        /// starts without an old status code or restriction.
        /// </summary>
        protected override void CleanUpStateSettings()
        {
            base.CleanUpStateSettings();

            ClearStateValue("RestrictResults");
            ClearStateValue("StatusCode");
            ClearStateValue("SelectBtnDisabled");
        }

        /// <summary>
        /// The detail-type component is registered only when base defaults succeed;
        /// InitView(object) and InitialLoad look it up by m_DETAIL and skip their work if it is
        /// absent.
        /// </summary>
        protected override Result SetDefaultValues()
        {
            Result result = base.SetDefaultValues();

            if (result.IsSuccess)
            {
                CompList.Add(InspectionDetailTypeMoniker, m_DETAIL);
            }

            return result;
        }

        /// <summary>
        /// Opens the popup without an inspection, so no StatusCode is saved; if RestrictResults is
        /// true and no status code remains in state, every row ends up in the removal list.
        /// </summary>
        public override Result InitView()
        {
            Result result = Result.Success;

            try
            {
                // An exception is shown in an error box and the method still returns Success,
                // since result keeps its initial value.
                result = OpenModalWindow(PageUrl, 625, 296, POPUPTITLE);
            }
            catch (Exception ex)
            {
                OpenErrorBox(ex);
            }

            return result;
        }

        public override Result InitView(object oInsp)
        {
            Result result = Result.Success;
            // The cast sits outside the try block, so an argument that is not an IInspection
            // throws to the caller rather than reaching the error box.
            IInspection inspection = (IInspection)oInsp;

            try
            {
                this.CompList.Add(inspection, m_INSPECTION);
                
                // Copying the inspection's type key onto the detail-type component gives the query
                // in LoadInspectionDetailType an inspection type to follow when it reads the
                // application type key.
                IInspectionDetailType idt = (IInspectionDetailType)CompList.GetByID(m_DETAIL);
                if (idt != null)
                {
                    idt.InspectionType.InspectionTypeKey = inspection.InspectionType.InspectionTypeKey;
                }
                // Saved for LoadInspectionDetailType, which appends this code to the
                // status-specific access right it checks for each row.
                SaveStateValue("StatusCode", inspection.BuildingApplication.BuildingApplicationStatus.Code);
                result = OpenModalWindow(PageUrl, 625, 296, POPUPTITLE);
            }
            catch (Exception ex)
            {
                OpenErrorBox(ex);
            }

            return result;
        }

        /// <summary>
        /// Stores the restriction before delegating so it is in state when the grid loads; the
        /// other overloads leave any earlier value in place until CleanUpStateSettings runs.
        /// </summary>
        public Result InitView(object oInsp, bool restrictResults)
        {
            this.RestrictResults = restrictResults;
            return this.InitView(oInsp);
        }

        /// <summary>
        /// Results from the base load and the grid load are combined with +=, and the select button
        /// is disabled only if all of that succeeded, since no row is selected yet.
        /// </summary>
        protected override Result InitialLoad()
        {
            Result result = Result.Success;
            result += base.InitialLoad();

            IInspectionDetailType selectedDetailType = (IInspectionDetailType)CompList.GetByID(m_DETAIL);
            if (selectedDetailType != null)
            {
                result += LoadInspectionDetailType(selectedDetailType);
            }


            if (result.IsSuccess)
            {
                this.SelectBtnDisabled = true;
                result += Page.AddCommand(new CmdSetInternalButtonDisabled(NavigationBarSelectButtonID,true));
            }


            return result;
        }
        
        /// <summary>
        /// Enables the select button only when the grid state exists and has at least one selected
        /// row; a missing grid state leaves the button disabled.
        /// </summary>
        public Result OnRowSelected()
        {
            Result res = Result.Success;
            bool disableButton = false;

            GridState detailTypeGrid = (GridState)GetControlValueContaining(InspectionDetailTypeGridID);
            if (detailTypeGrid != null)
            {
                disableButton = (detailTypeGrid.SelectedRows.Count > 0 ? false : true);
            }

            SelectBtnDisabled = disableButton;
            res += Page.AddCommand(new CmdSetInternalButtonDisabled(NavigationBarSelectButtonID, disableButton));

            return res;
        }

        /// <summary>
        /// Builds the value handed back to the popup's opener: two empty strings and 1 by default,
        /// replaced from the first selected row.
        /// </summary>
        public Result OnGridSelected()
        {
            object[] key = { "", "", 1 };

            GridState InsDetailTypesGrdState = (GridState)GetControlValue(InspectionDetailTypeGridID);

            if (InsDetailTypesGrdState.SelectedRows.Count > 0)
            {
                string className = InsDetailTypesGrdState.SelectedRows[0].Cells["InspectionDetailType.ClassName"].Value.ToString();
                if (className.Length > 0)
                {
                    // Splits the class name at its last dot, so "A.B.C" gives "A.B" and "C".
                    key[0] = className.Substring(0, className.LastIndexOf("."));
                    key[1] = className.Substring(className.LastIndexOf(".") + 1);
                }
                // The selected key is taken even when the class name is empty, in which case only
                // the first two slots keep their defaults.
                key[2] = InsDetailTypesGrdState.SelectedKey;
            }
            return base.CloseModalView(key);
        }

        /// <summary>
        /// Builds the detail-type query, optionally filters it by the user's add rights, and binds
        /// the rows to the grid or to its state.
        /// </summary>
        private Result LoadInspectionDetailType(IInspectionDetailType inspectionDetailType)
        {
            Result result = Result.Success;

            //Construct SQL
            SqlBuilder sql = new SqlBuilder(inspectionDetailType.UserInfo.UsersDefaultProvider);
            sql.InitializeQuery();

            // Add the where clause for application type
            DBOperativeCollection collWhereOps = new DBOperativeCollection();
            // An application type key above 1 limits rows to that application type, so key 5 gives
            // ApplicationType = 5; a key of 1 or less instead selects rows whose ClassName is
            // null.
            if (inspectionDetailType.InspectionType.ApplicationType.ApplicationTypeKey > 1)
            {
                collWhereOps.Add(new IDOperativeByCommonID("CDR.Building", "InspectionDetailType.InspectionType.ApplicationType",
                    ComparisonOperator.EqualTo, inspectionDetailType.InspectionType.ApplicationType.ApplicationTypeKey));
            }
            else
            {  // Otherwise get records with null Class Name
                collWhereOps.Add(new IDOperativeByCommonID("CDR.Building", "InspectionDetailType.ClassName", ComparisonOperator.IsNULL, "null"));
            }

            // Convert where clause to SQL 
            if (collWhereOps.Count > 0)
            {
                // One branch above always adds an operative, so this always runs; the same
                // collection is reused later for the NotIn filter and keeps this first condition.
                sql.SetAllWhereOperatives(collWhereOps);
            }

            // Add tables to query
            sql.AddTableToQuery("CDR.Building", m_DETAIL);
            // Joined tables reached through the detail type's paths; the condition formula table
            // supplies the handler display name column.
            sql.AddTableToQuery("CDR.Building", "InspectionDetailType.InspectionType.ApplicationType");
            sql.AddTableToQuery("CDR.Building", "InspectionDetailType.AddOnConditionFormula");
            sql.AddTableToQuery("CDR.Building", "InspectionDetailType.InspectionType.AddOnProcessState");

            // Add column(s) to query
            sql.AddSelectColumn("CDR.Building", "InspectionDetailType.InspectionDetailTypeKey");
            sql.AddSelectColumn("CDR.Building", "InspectionDetailType.Description");
            sql.AddSelectColumn("CDR.Building", "InspectionDetailType.AddOnConditionFormula.HandlerDisplayName");
            sql.AddSelectColumn("CDR.Building", "InspectionDetailType.DisplayOrder");
            sql.AddSelectColumn("CDR.Building", "InspectionDetailType.PagePath");
            sql.AddSelectColumn("CDR.Building", "InspectionDetailType.ClassName");
            sql.AddSelectColumn("CDR.Building", "InspectionDetailType.AccessItem");

            // Add order by
            sql.AddOrderBy("CDR.Building", "InspectionDetailType.Description");

            //Execute query
            DataSetPager pager;
            // Assigns result rather than adding to it, so only the query's outcome decides whether
            // filtering and binding happen.
            result = sql.ExecuteSql(out pager);

            //*****************************************************
            //Only apply status when RestrictResults is True
            //*****************************************************
            if (result.IsSuccess && RestrictResults)
            {
                // Collects keys of detail types to hide; a row stays only if its access ID is
                // neither 0 nor 1, its access path resolves, a status code is in state and the
                // user holds the status right.
                ArrayList removeKeys = new ArrayList();
                DataTablePager dtAcc = pager.Tables[0];
                string path = null;
                
                foreach (DataRow r in dtAcc.Rows)
                {
                    int itemkey = Converter.CastToInt(r["APBLDGINSPDTLTYPEKEY"]);
                    // The access ID is read through the current user's provider, and a value of 0
                    // or 1 sends the row straight to removal.
                    int acckey = ((IReadOnlyComponent)base.CurrentUser).GetProvider().GetInt(r["ACCESSID"]);
                    if (acckey != 0 && acckey != 1)
                    {
                        // path is shared across iterations and overwritten by each call that fills
                        // it.
                        Result accResult = base.CurrentUser.GetAccPath(acckey, ref path);
                        if (accResult.IsSuccess)
                        {
                            // Drops the last segment, so "A/B/C" becomes "A/B" and the right
                            // checked below is "A/B/Add".
                            int index = path.LastIndexOf("/");
                            path = path.Remove(index, path.Length - index);

                            object statusValue = GetStateValue("StatusCode");
                            string statusCode = statusValue != null ? statusValue.ToString() : null;
                            if (statusCode != null)
                            {//Status code
                                // The resource name ends with the saved status code, so add rights
                                // are checked separately for each application status.
                                if (!base.CurrentUser.HaveAccRight(String.Concat(path, "/Add"), String.Concat("CDR/Building/Status Codes/Inspection/Inspection Detail/Add/Status/", statusCode)))
                                {
                                    removeKeys.Add(itemkey);
                                }
                            }
                            else
                            {
                                removeKeys.Add(itemkey);
                            }
                        }
                        else
                        {
                            removeKeys.Add(itemkey);
                        }
                    }
                    else
                    {
                        removeKeys.Add(itemkey);
                    }
                }

                // When nothing was removed, the first query's pager is bound unchanged; otherwise
                // NotIn joins the collection that still holds the application-type condition, so
                // both apply on the re-run and the ordering by description is kept.
                if (result.IsSuccess && removeKeys.Count > 0)
                {
                    // The keys to be removed is in ArrayList, then we add this criteria:
                    // Where ApBldgInspDtlTypeKey NOT IN (...)

                    collWhereOps.Add( new IDOperativeByCommonID(
                        "CDR.Building", "InspectionDetailType.InspectionDetailTypeKey", 
                        ComparisonOperator.NotIn, removeKeys) );

                    //reassign new operatives
                    sql.SetAllWhereOperatives(collWhereOps);

                    //re-execute the query
                    result = sql.ExecuteSql(out pager);
                }

            }

            // Attach queried data to the grid
            if (result.IsSuccess)
            {
                // Binding prefers the grid's stored state; only when there is none is the Grid
                // control looked up and filled directly.
                GridState gdInsTypesGrdState = (GridState)GetControlValue(InspectionDetailTypeGridID);
                // An empty Tables collection leaves the grid unbound while result stays
                // successful.
                if (pager.Tables.Count > 0)
                {
                    DataTablePager dataTable = pager.Tables[0];
                    if (gdInsTypesGrdState != null)
                    {	// Bind the data to the GridState
                        gdInsTypesGrdState.AddData(dataTable);
                    }
                    else if (gdInsTypesGrdState == null)
                    {   // Bind the data to the grid directly
                        Grid gdInsTypes = (Grid)FindControl(InspectionDetailTypeGridID);
                        if (gdInsTypes != null)
                        {
                            gdInsTypes.AddData(dataTable);
                        }
                    }
                }
            }

            return result;
        }

	}
}
