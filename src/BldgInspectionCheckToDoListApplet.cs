/*
 * Lists the building inspections assigned to one employee and lets the user record results for a
 * selected inspection. The hosting list calls InitializeToDoListGrid to build the columns and do
 * the first load, UpdateToDoListGrid to refill a grid state, and SetToDoListGridId to record which
 * grid later reloads should target. Every load goes through ReturnDataTable, which builds the
 * select list, the filter and a joined schema, then runs a single-table select capped at 200 rows.
 * When the record-result child applet closes, ReloadInspection2 reloads the rows, writing to the
 * live grid on a view page and to the stored grid state otherwise.
 */
using System;
using System.Collections.Specialized;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Data;
using Welririx.Core.Data.Paging;
using Welririx.Core.Diagnostics;
using Welririx.Property;
using Welririx.UI.Web;
using Welririx.UI.Web.Compass;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.CDR.Building
{
	public class BldgInspectionCheckToDoListApplet : VisualApplet, IToDoList
	{
		/// <summary>
		/// Name under which SetDefaultValues stores the new inspection in CompList.
		/// </summary>
		private const string m_INSP = "Inspection";

		private const string m_INSP_GRID_ID = "gBldgInspections";

		/// <summary>
		/// Kept in applet state under the "gBldgInspections" key. It stays null until
		/// SetToDoListGridId runs, and LoadDataTableToGridState then falls back to the "GridID"
		/// state value.
		/// </summary>
		private string m_DispGridId
		{
			get
			{
				return GetStateValue(BldgInspectionCheckToDoListApplet.m_INSP_GRID_ID) as string;
			}
			set
			{
				SaveStateValue(BldgInspectionCheckToDoListApplet.m_INSP_GRID_ID, value);
			}
		}

		protected override Result SetDefaultValues()
		{
			Result result = Result.Success;
			try
			{
				result = base.SetDefaultValues();
				if (result.IsSuccess)
				{
					// Clearing first means the list holds only the one inspection added below.
					result = base.CompList.Clear();
					if (result.IsSuccess)
					{
						IInspection inspection = ServerApplication.NewComponent("Welririx.CDR.Building.Inspection", null, base.CurrentUser) as IInspection;
						if (inspection != null)
						{
							// The new inspection starts out assigned to the signed-in user. If
							// NewComponent yields no IInspection, the list stays empty and the
							// result is still Success.
							inspection.AssignedTo.EmployeeID = base.CurrentUser.Employee.EmployeeID;
							base.CompList.Add(inspection, m_INSP);
						}
					}
				}
			}
			catch (Exception ex)
			{
				base.OpenErrorBox(ex);
			}
			return result;
		}

		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings();
			ClearStateValue(BldgInspectionCheckToDoListApplet.m_INSP_GRID_ID);
			ClearStateValue("CurrentPage");
			ClearStateValue("InspectorID");
			ClearStateValue("GridID");
		}

		public override Result GetMainBusObjPageCollection(out BusObjPageCollection BusObjColl)
		{
			BusObjColl = new BusObjPageCollection();
			BusObjColl.Add(new BusObjPageItem("BldgInspectionCheckToDoList.aspx", "Welririx.CDR.Building", "Inspection"));
			return Result.Success;
		}

		public Result InitView(object key)
		{
			return Result.Success;
		}

		/// <summary>
		/// Takes the selected row key from the grid state; with no selection the key stays 0. Only
		/// a key above 1 opens the record-result child applet, passing the key as its single
		/// argument. For example, selecting 57 opens the child with 57, and ReloadInspection2 runs
		/// when the child closes.
		/// </summary>
		public Result OnRecordResult(string sGridId)
		{
			Result result = Result.Success;
			GridState gridState = base.GetControlValue(sGridId) as GridState;
			int selectedKey = 0;
			object selectedValue = gridState.SelectedKey;
			if (selectedValue != null)
			{
				// The unboxing cast only succeeds when SelectedKey holds a boxed int.
				selectedKey = (int)selectedValue;
			}
			if (selectedKey > 1)
			{
				base.CallChildApplet("Welririx.CDR.Building.BldgInspectionRecordResultApplet", new EventDelegate(this.ReloadInspection2), new object[]
				{
					selectedKey
				});
			}
			return result;
		}

		public Result UpdateToDoListGrid(string gridId, GridState gstate, IAccessUser user, StringDictionary parameters)
		{
			DataTablePager dataTablePager;
			// Loads rows for the user passed in by the list host, not for the inspector saved in
			// state.
			this.ReturnDataTable(user.Employee.EmployeeID, out dataTablePager);
			gstate.AddData(dataTablePager, false);
			return Result.Success;
		}

		public Result SetToDoListGridId(string gridId)
		{
			this.m_DispGridId = gridId;
			return Result.Success;
		}

		/// <summary>
		/// Saves the grid id and the user's employee id in state, fetches the data, then defines
		/// the columns. The third argument of each column is a common ID that ReturnDataTable also
		/// selects, so the columns line up with the query.
		/// </summary>
		public Result InitializeToDoListGrid(Grid grid, IAccessUser user, StringDictionary parameters)
		{
			grid.Columns.Clear();
			grid.UseBindForId = true;
			grid.MultiSelect = false;
			// Rows start out ordered by scheduled date and time.
			grid.SortColumn = "SCHEDDTTM";
			base.SaveStateValue("GridID", grid.ID);
			string employeeID = user.Employee.EmployeeID;
			base.SaveStateValue("InspectorID", employeeID);
			DataTablePager table;
			this.ReturnDataTable(user.Employee.EmployeeID, out table);
			// Zooming on this column opens the inspection viewer with the inspection key.
			GridColumn gridColumn = new GridColumn("APBLDGINSPKEY", "Inspection #", "Inspection.InspectionKey");
			gridColumn.DataType = DataType.Numeric;
			gridColumn.ZoomColumn = "APBLDGINSPKEY";
			gridColumn.DecimalPlaces = 0;
			gridColumn.Moniker = "Welririx.CDR.Building.Inspection";
			gridColumn.Zoom = "Welririx.CDR.Building.BldgInspectionViewerApplet";
			grid.Columns.Add(gridColumn);
			gridColumn = new GridColumn("ADDRKEY", "Address", "Inspection.BuildingApplication.Address");
			// The address column is filled through the address columns applet in compact mode,
			// which matches the address search columns that ReturnDataTable adds.
			gridColumn.SourceMoniker = "Welririx.Property.AddressColumnsApplet";
			gridColumn.SourceMode = "Compact";
			gridColumn.Moniker = "Welririx.CDR.Building.Inspection";
			grid.Columns.Add(gridColumn);
			gridColumn = new GridColumn("LOC", "Location", "Inspection.Location");
			gridColumn.Moniker = "Welririx.CDR.Building.Inspection";
			grid.Columns.Add(gridColumn);
			gridColumn = new GridColumn("INSPTYPE", "Inspection Type", "Inspection.InspectionType.Code");
			gridColumn.Moniker = "Welririx.CDR.Building.Inspection";
			grid.Columns.Add(gridColumn);
			gridColumn = new GridColumn("TYPENO", "Inspection Type #", "Inspection.InspectionTypeNumber");
			gridColumn.Moniker = "Welririx.CDR.Building.Inspection";
			grid.Columns.Add(gridColumn);
			gridColumn = new GridColumn("SCHEDDTTM", "Scheduled On", "Inspection.ScheduledDateTime");
			gridColumn.Moniker = "Welririx.CDR.Building.Inspection";
			grid.Columns.Add(gridColumn);
			gridColumn = new GridColumn("APNO", "A/P #", "Inspection.BuildingApplication.ApplicationNumber");
			// This column zooms to the application viewer using the value of APBLDGKEY, which is
			// why that key is selected and kept as a hidden column below.
			gridColumn.ZoomColumn = "APBLDGKEY";
			gridColumn.Zoom = "Welririx.CDR.Building.BldgApplicationViewerApplet";
			gridColumn.Moniker = "Welririx.CDR.Building.Inspection";
			gridColumn.Width = 100;
			grid.Columns.Add(gridColumn);
			gridColumn = new GridColumn("APTYPE", "Application Type", "Inspection.BuildingApplication.ApplicationType.ApplicationType");
			gridColumn.Moniker = "Welririx.CDR.Building.Inspection";
			grid.Columns.Add(gridColumn);
			gridColumn = new GridColumn("APBLDGKEY", "", "Inspection.BuildingApplication.BuildingApplicationKey");
			gridColumn.HideAlways = true;
			gridColumn.Moniker = "Welririx.CDR.Building.Inspection";
			grid.Columns.Add(gridColumn);
			// Rows are keyed by inspection number, the same key the record-result action passes
			// on.
			grid.KeyColumn = "APBLDGINSPKEY";
			grid.AddData(table);
			return Result.Success;
		}

		public Result PopulateToDoListActionCommands(MenuCommandCollection commands)
		{
			// The handler name must match the OnRecordResult method.
			commands.Add(new MenuCommand("Record Results", "OnRecordResult"));
			return Result.Success;
		}

		public Result OnValidate()
		{
			return Result.Success;
		}

		public Result ReloadInspection()
		{
			Result result = Result.Success;
			try
			{
				// A null, empty or whitespace-only inspector value gives a null employee id, which
				// LoadNotResolvedInspection replaces with the current user. A non-blank value is
				// passed on untrimmed.
				object inspectorValue = base.GetControlValue("ebInspector");
				string sEmployeeID = null;
				if (inspectorValue != null && inspectorValue.ToString().Trim().Length > 0)
				{
					sEmployeeID = inspectorValue.ToString();
				}
				result = this.LoadNotResolvedInspection(sEmployeeID);
			}
			catch (Exception ex)
			{
				base.OpenErrorBox(ex);
			}
			return result;
		}

		/// <summary>
		/// Signature matches EventDelegate so it can be used as a child-applet callback; its
		/// arguments are ignored.
		/// </summary>
		public Result ReloadInspection2(params object[] obj)
		{
			return this.ReloadInspection();
		}

		public Result InspectorPopupSearch()
		{
			// Opens the inspector popup; SystemPopupClosed handles its close.
			return base.CallChildApplet("Welririx.Resources.InspectorPopupApplet", new EventDelegate(this.SystemPopupClosed), new object[]
			{
				true,
				true,
				"Welririx.Resources.Employee",
				"Employee.EmployeeID"
			});
		}

		private Result LoadNotResolvedInspection(string sEmployeeID)
		{
			Result result = Result.Success;
			try
			{
				// A view page has a live Grid control to fill; otherwise only the GridState can
				// receive the rows.
				bool inViewPage = base.InViewPage;
				DataTablePager table = null;
				if (sEmployeeID == null)
				{
					sEmployeeID = base.CurrentUser.Employee.EmployeeID;
				}
				result = ReturnDataTable(sEmployeeID, out table);
				if (result.IsSuccess)
				{
					if (inViewPage)
					{
						result = this.LoadDataTableToGrid(table, this.m_DispGridId);
					}
					else
					{
						result = this.LoadDataTableToGridState(table, this.m_DispGridId);
					}
				}
			}
			catch (Exception ex)
			{
				base.OpenErrorBox(ex);
			}
			return result;
		}

		/// <summary>
		/// An exception is shown through OpenErrorBox, and the method then returns whatever result
		/// it held, which may still be Success.
		/// </summary>
		private Result LoadDataTableToGrid(DataTablePager table, string sGridName)
		{
			Result result = Result.Success;
			try
			{
				// The direct cast throws when the control is not a Grid, and the catch below
				// handles it.
				Grid grid = (Grid)base.FindControl(sGridName);
				if (table != null && grid != null)
				{
					result = grid.AddData(table);
				}
				else
				{
					result = new Result(32004L, ResultSeverity.Error, "Invalid data table or grid found while loading search results.");
				}
			}
			catch (Exception ex)
			{
				base.OpenErrorBox(ex);
			}
			return result;
		}

		private Result LoadDataTableToGridState(DataTablePager table, string sGridName)
		{
			Result result = Result.Success;
			try
			{
				// Falls back to the grid id that InitializeToDoListGrid saved.
				if (sGridName == null)
				{
					sGridName = (string)GetStateValue("GridID");
				}
				GridState gridState = GetControlValue(sGridName) as GridState;
				if (table != null && gridState != null)
				{
					result = gridState.AddData(table);
				}
				else
				{
					result = new Result(32004L, ResultSeverity.Error, "Invalid data table or grid found while loading search results.");
				}
			}
			catch (Exception ex)
			{
				base.OpenErrorBox(ex);
			}
			return result;
		}

		private Result ReturnDataTable(string sEmployeeID, out DataTablePager dt)
		{
			Result result = Result.Success;
			dt = null;
			try
			{
				// These columns are the ones the grid columns bind to by common ID.
				DBOperativeCollection selectColumns = new DBOperativeCollection();
				selectColumns.Add(new IDOperativeByCommonID("CDR.Building", "Inspection.InspectionKey"));
				selectColumns.Add(new IDOperativeByCommonID("CDR.Building", "Inspection.InspectionType.Code"));
				selectColumns.Add(new IDOperativeByCommonID("CDR.Building", "Inspection.InspectionTypeNumber"));
				selectColumns.Add(new IDOperativeByCommonID("CDR.Building", "Inspection.BuildingApplication.ApplicationNumber"));
				selectColumns.Add(new IDOperativeByCommonID("CDR.Building", "Inspection.BuildingApplication.ApplicationType.ApplicationType"));
				selectColumns.Add(new IDOperativeByCommonID("CDR.Building", "Inspection.ScheduledDateTime"));
				selectColumns.Add(new IDOperativeByCommonID("CDR.Building", "Inspection.Location"));
				selectColumns.Add(new IDOperativeByCommonID("CDR.Building", "Inspection.BuildingApplication.BuildingApplicationKey"));
				IAddress address = ServerApplication.NewComponent("Welririx.Property.Address", null, base.CurrentUser) as IAddress;
				// The address component adds its own search columns to selectColumns for the
				// application's address.
				result = address.GetSearchParams("CDR.Building", "Inspection.BuildingApplication.Address", selectColumns, null, null, false, false);
				DBOperativeCollection whereClause = new DBOperativeCollection();
				// Together with the next condition, this keeps only the employee's inspections
				// whose result column holds a single space.
				whereClause.Add(new IDOperativeByCommonID("CDR.Building", "Inspection.AssignedTo", ComparisonOperator.Equal, sEmployeeID));
				whereClause.Add(new IDOperativeByCommonID("CDR.Building", "Inspection.InspectionResult", ComparisonOperator.Equal, " "));
				// These two conditions are joined with Or and then attached to the where clause
				// with And. For example, an application that expired yesterday is excluded, while
				// one with no expiry date is included.
				DBOperativeCollection expiryFilter = new DBOperativeCollection();
				expiryFilter.Add<IInspection>((IInspection x) => x.BuildingApplication.ExpireDateTime > ServerApplication.GetDateToday());
				expiryFilter.Add<IInspection>((IInspection x) => x.BuildingApplication.ExpireDateTime == null);
				whereClause.Add(new IDOpNestCollection(expiryFilter, Concatinator.Or, Concatinator.And));
				DataSource dataSource = new DataSource();
				if (dataSource != null)
				{
					SchemaLoader schemaLoader = ServerApplication.GetSchemaLoader(base.CurrentUser.GetProvider());
					CDBSchema schema = null;
					// The schema joins the application, its type, the address tables and the
					// inspection type. Any failure returns at once with dt still null.
					if (!(result = schemaLoader.GenerateSchemaByCommonID("CDR.Building", "Inspection.BuildingApplication", ref schema)).IsSuccess)
					{
						return result;
					}
					if (!(result = schemaLoader.AddToSchemaByCommonID("CDR.Building", "Inspection.BuildingApplication.ApplicationType", ref schema)).IsSuccess)
					{
						return result;
					}
					if (!(result = address.AddTablesToSchema(schemaLoader, "CDR.Building", "Inspection.BuildingApplication.Address", ref schema)).IsSuccess)
					{
						return result;
					}
					if (!(result = schemaLoader.AddToSchemaByCommonID("CDR.Building", "Inspection.InspectionType", ref schema)).IsSuccess)
					{
						return result;
					}
					if (!(result = dataSource.Init(schema, base.CurrentUser.GetProvider())).IsSuccess)
					{
						return result;
					}
					// Caps the select at 200 records.
					dataSource.MaxRecords = 200;
					Welririx.Core.Data.Paging.DataSetPager dataSetPager = null;
					if ((result = dataSource.Select_AsSingleTable(selectColumns, whereClause, null, ref dataSetPager)).IsSuccess)
					{
						// Select_AsSingleTable returns one table, so the first table holds every
						// row.
						dt = dataSetPager.Tables[0];
					}
				}
			}
			catch (Exception ex)
			{
				base.OpenErrorBox(ex);
			}
			return result;
		}
	}
}
