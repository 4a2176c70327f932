/*
 * Lists building inspections that have no result yet, so they can be scheduled. SetDefaultValues
 * loads the building template setup into CompList under m_TMPL. Both InitView overloads use its
 * PropertyOption to choose the parcel or non-parcel search control, and they do nothing if the
 * template is missing. PerformSearch limits rows to inspections with no result code and adds the
 * checkbox filters, and LoadGridData then drops rows the user may not schedule. The scheduling
 * handlers collect inspection keys and open the schedule child applet, whose close callback clears
 * the grid selection and searches again. The popup source control ID is kept in session from
 * BldgApplicationsPopup until PopupClosed or CleanUpStateSettings removes it.
 */
using System;
using System.Web;
using System.Collections;
using System.Data;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Core.Data.Paging;
using Welririx.Resources;
using Welririx.Search;
using Welririx.UI.Web;
using Welririx.UI.Web.Applets;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.UI.Web.Forms;

using Welririx.CDR;

namespace Welririx.CDR.Building
{
        public class BldgInspectionScheduleSearchApplet : SearchApplet
	{
		/// <summary>
		/// Key under which SetDefaultValues stores the template setup in CompList and under which
		/// both InitView overloads look it up.
		/// </summary>
		private const String m_TMPL				= "TemplateSetup";

                protected string SessionPopupSource
                {
                     // Prefixing the key with VContext.InstanceId gives each applet instance its
                     // own session entry for the popup source.
                     get{ return VContext.InstanceId + "_SOURCE";}
                }
               
                /// <summary>Sets default values for the applet</summary>
                /// <returns>Success if successful, other results on error</returns>
                protected override Result SetDefaultValues()
                {
                     // Defaults are added only after the base call succeeds; if it fails, its
                     // result is returned and CompList is left as it was.
                     Result oResult = base.SetDefaultValues();

                     if( oResult.IsSuccess )
                     {
			if( CompList != null )
			{
				// Clearing first drops components from any earlier call before the template setup
				// is added again.
				CompList.Clear();
			}
                        
			// If NewComponent returns null, no template is stored, and both InitView overloads
			// later return Success without opening a view.
			ITemplateSetup oTemplateSetup = (ITemplateSetup)NewComponent("Welririx.CDR.TemplateSetup", CurrentUser);
			if( oTemplateSetup != null )
			{
				oTemplateSetup.PrimaryKey = CDRProductFamily.BUILDING;
                                oTemplateSetup.LoadByKey();
				CompList.Add(oTemplateSetup,m_TMPL);
			}
                     
			}
			return oResult;    
                }


		/// <summary>
		/// Init the view without initializing default value
		/// </summary>
		/// <returns>The result</returns>
		public Result InitView( int iKey, bool bOpenInWindow )
		{
			Result result = Result.Success;

			ITemplateSetup templateSetup = (ITemplateSetup)CompList.GetByID(m_TMPL);
       
			if( templateSetup != null )
			{
				DBOperativeCollection oWheres = new DBOperativeCollection();
				// Limits the list to inspections of the building application whose key is passed
				// in.
				oWheres.Add(new IDOperativeByCommonID("CDR.Building", "Inspection.BuildingApplication.BuildingApplicationKey", ComparisonOperator.EQUALTO, iKey));
				// Matches only inspections with no result code (missing, empty or a single space),
				// as the search does, so inspections that already have a result are left out.
				DBOperativeCollection oNoResult = new DBOperativeCollection();
				oNoResult.Add(new IDOperativeByCommonID("CDR.Building", "Inspection.InspectionResult.Code", ComparisonOperator.IS));
				oNoResult.Add(new IDOperativeByCommonID("CDR.Building", "Inspection.InspectionResult.Code", ComparisonOperator.EQUALTO, ""));
				oNoResult.Add(new IDOperativeByCommonID("CDR.Building", "Inspection.InspectionResult.Code", ComparisonOperator.EQUALTO, " "));
				// Nesting keeps the OR inside one group, so the application and assignee
				// conditions still apply to every row.
				oWheres.Add(new IDOpNestCollection(oNoResult, Concatinator.OR, Concatinator.STANDARD));
                        
				// An EmployeeID of a single space adds no assignee condition, so inspections for
				// every assignee are listed.
				if(CurrentUser.Employee.EmployeeID != " ")
				{
					oWheres.Add(new IDOperativeByCommonID("CDR.Building", "Inspection.AssignedTo.EmployeeID", ComparisonOperator.EQUALTO, CurrentUser.Employee.EmployeeID.ToString()));
				}

				// ShowParcel selects the control that has the parcel fields; any other option uses
				// the plain search control.
				if( templateSetup.PropertyOption == ApplicationSiteOption.ShowParcel )
				{
					result = InitView( bOpenInWindow, true, PagePath + "/BldgInspectionScheduleSearchParcel.ascx", oWheres );
				}
				else
				{
					result = InitView( bOpenInWindow, true, PagePath + "/BldgInspectionScheduleSearch.ascx", oWheres );
				}
			}
			
			return result;
		}


		/// <summary>
		/// Init the view, and initialize the data bindings setting the default value for the container.
		/// For example when the applet control is a part of an ABO in the modern explorer, 
		/// it sets the default value for the container based on the current context
		/// </summary>
		/// <returns>The result</returns>
		public override Result InitView()
		{
			Result result = Result.Success;

			ITemplateSetup templateSetup = (ITemplateSetup)CompList.GetByID(m_TMPL);
       
			if( templateSetup != null )
			{
				if( templateSetup.PropertyOption == ApplicationSiteOption.ShowParcel )
				{
					result = InitView(false, PagePath + "/BldgInspectionScheduleSearchParcel.ascx");
				}
				else
				{
					result = InitView(false, PagePath + "/BldgInspectionScheduleSearch.ascx");
				}
			}

			return result;
		}

		/// <summary>
		/// The the search against the database.
		/// </summary>
		/// <returns>Success if the search was successful.</returns>
		public override Result PerformSearch()
		{
                     Result result = Result.Success;

                     string controlId = null;
                     bool   controlValue = false;

                     DBOperativeCollection dboOuter = new DBOperativeCollection();
                     DBOperativeCollection dboInner = new DBOperativeCollection();
                     // These conditions treat a missing code, the literal "null", an empty string
                     // or a single space as no result, and they are joined by OR as one nested
                     // group.
                     dboInner.Add(new IDOperativeByCommonID("CDR.Building", "Inspection.InspectionResult.Code", ComparisonOperator.IS));
                     dboInner.Add(new IDOperativeByCommonID("CDR.Building", "Inspection.InspectionResult.Code", ComparisonOperator.IS,"null"));
                     dboInner.Add(new IDOperativeByCommonID("CDR.Building", "Inspection.InspectionResult.Code", ComparisonOperator.EQUALTO,""));
                     dboInner.Add(new IDOperativeByCommonID("CDR.Building", "Inspection.InspectionResult.Code", ComparisonOperator.EQUALTO," "));
                     dboOuter.Add(new IDOpNestCollection(dboInner,Concatinator.OR,Concatinator.STANDARD));

                     //get scheduled checkboxes

                     IDictionaryEnumerator enumerator = this.VContext.ControlValues.GetEnumerator();
                     if(enumerator!=null)
                     {
                          while(enumerator.MoveNext())
                          {
                               controlId = enumerator.Key.ToString();
                               if(controlId.EndsWith("cbUnscheduledOnly"))
                               {
                                    // The stored value is cast to bool, so a value of any other
                                    // type throws InvalidCastException.
                                    controlValue = (bool)enumerator.Value;
                                    if(controlValue)
                    		    {
					    // A ticked box adds IsScheduled = "N"; an unticked box adds no condition.
					    dboOuter.Add( new IDOperativeByCommonID("CDR.Building", "Inspection.IsScheduled", ComparisonOperator.EQUALTO, "N") );
				    }
                               }
                               else if(controlId.EndsWith("cbUnassignedOnly"))
                               {
                                    controlValue = (bool)enumerator.Value;
                                    if(controlValue)
                    		    {
					    dboOuter.Add( new IDOperativeByCommonID("CDR.Building", "Inspection.IsAssigned", ComparisonOperator.EQUALTO, "N") );
				    }
                               }
                          }
                     }
                     if(dboOuter.Count>0)   
                     {
                    	// The extra where operations are passed to the base search through
                    	// PerformSearchAddingWhereOps.
                    	result = PerformSearchAddingWhereOps(dboOuter);
                     }
                     else
                     {
                    	result = base.PerformSearch();
 		     }
                     return result;
		}

		protected override Result LoadGridData(DataTablePager table, GridState gridState)
		{
			Result result = Result.Success;
			// Rows are removed before the base class binds them, so restricted inspections never
			// reach the grid; results are combined with +=.
			result += RemoveTypesWithoutAccess(ref table);
			result += base.LoadGridData(table, gridState);
			return result;
		}
            
                protected override void CleanUpStateSettings()
                {
			base.CleanUpStateSettings();
                   	// Removing the popup source stops a stale control ID from being filled by a
                   	// later PopupClosed.
                   	VContext.Session.Remove(SessionPopupSource);
                }

		/// <summary>
		/// Receives notification that the Building Inspection Schedule Maintenence was closed.
		/// </summary>
		/// <param name="info">Contains notification information</param>
		/// <returns>Success if successful, other results on error</returns>
		public Result BldgInspectionScheduleClosed( params object[] info )
		{
			// Clearing the selection stops rows scheduled in the child applet from staying
			// selected, and the new search refreshes the list.
			GridState grid  = GetControlValueContaining( "gBldgInspections") as GridState ;

			if( grid != null )
			{
				grid.ClearSelections();
			}

			return PerformSearch();
		}

		/// <summary>
		/// Called when the schedule inspection button is pressed.
		/// </summary>
                /// <returns>Returns <see cref="Result"/>.</returns>
		public Result OnScheduleInspection()
		{
			Result result = Result.Success;
			
			ArrayList selectedInspectionKeys = null;
                        // A null or empty list shows a message box instead of opening the child
                        // applet, and Success is still returned.
                        selectedInspectionKeys = GetSelectedInspections();
              

			if(selectedInspectionKeys != null && selectedInspectionKeys.Count > 0)
			{
				// The selected keys are passed as the argument, and BldgInspectionScheduleClosed
				// runs when the schedule applet closes.
				CallChildApplet("Welririx.CDR.Building.BldgInspectionScheduleApplet", new EventDelegate(this.BldgInspectionScheduleClosed), selectedInspectionKeys);
			}
			else
			{
			    	String Message = LoadLocalString("GridEntryMustBeSelected");
				OpenMessageBox(Message);	//No Rows Selected
			}
			return result;

		}

	       /// <summary>
		/// Called when the schedule  inspection button is pressed from the ADMAP
		/// </summary>
		/// <param name="complist">List containing the inspection records</param>
		/// <returns>Success if successful, other results on error</returns>
		public Result OnScheduleInspectionFromMapDrawer(ComponentList complist)
		{
			Result result = Result.Success;
                        ArrayList selectedInspectionKeys = null;
                        // Every value in complist must be an IInspection; otherwise the cast in
                        // GetInspectionKeys throws.
                        selectedInspectionKeys = GetInspectionKeys(complist);
	       
			CallChildApplet("Welririx.CDR.Building.BldgInspectionScheduleApplet", new EventDelegate(this.BldgInspectionScheduleClosed), selectedInspectionKeys);
		        return result;
		}
                
 	
 	        /// <summary>
 	        /// Called when the schedule  inspection button is pressed from the GIS
 	        /// </summary>
 	        /// <param name="complist">List containing the inspection records</param>
 	        /// <returns>The result of opening the schedule applet</returns>
 	        public Result OnScheduleInspectionFromGIS(ComponentList complist)
 	        {
			ArrayList selectedInspectionKeys = GetInspectionKeys(complist);
			// No close callback is registered here, so the search list is not refreshed when the
			// schedule applet closes.
			return CallChildApplet("Welririx.CDR.Building.BldgInspectionScheduleApplet", (EventDelegate)null, selectedInspectionKeys);
		}

		private ArrayList GetSelectedInspections()
		{
			ArrayList selectedInspectionKeys = null;
			String gridId = "";

			// The first control value whose key ends in gBldgInspections is taken as the grid.
			foreach( DictionaryEntry o in VContext.ControlValues)
			{
				if( o.Key.ToString().EndsWith("gBldgInspections") )
				{
					gridId = o.Key.ToString();
					break;
				}
			}

			if( gridId != null )
			{
				GridState grid = GetControlValue(gridId) as GridState;
			
			if( grid != null && grid.SelectedRows.Count > 0 )
			{
				selectedInspectionKeys = new ArrayList( grid.SelectedRows.Count );
				foreach( GridState.GridRow selectedRow in grid.SelectedRows )
				{
					foreach( GridState.GridCell cell in selectedRow.Cells )
					{
						// Only the cell bound to Inspection.InspectionKey is read in each row; for
						// example, a cell value "1042" adds 1042. A row without that column adds
						// nothing, and a non-numeric value throws FormatException.
						if( cell.Column.ID != null && cell.Column.Bind.CompareTo("Inspection.InspectionKey") == 0 )
						{
							selectedInspectionKeys.Add(int.Parse(cell.Value.ToString()));
							break;
						} 
					}
				}
			}
			}
			
			  return selectedInspectionKeys;
	        }

		private ArrayList GetInspectionKeys(ComponentList complist)
		{
			ArrayList inspectionKeys = new ArrayList(complist.Count);

			foreach(DictionaryEntry de in complist)
			{
				// A value that is not an IInspection throws InvalidCastException.
				IInspection insp = (IInspection) de.Value;
				inspectionKeys.Add(insp.InspectionKey); 
			}

			return inspectionKeys;
		}
		
		/// <summary>
		/// Performs callback to applicatiosn popup applet.
		/// </summary>
		/// <returns></returns>
		public Result BldgApplicationsPopup()
		{
	       	Result result = Result.Success;
			object[] values = new object[1];
			values[0] = true;

			// Records which control opened the popup, so PopupClosed can write the chosen key back
			// into that control.
			VContext.Session[SessionPopupSource] = VContext.SourceID;
			result = CallChildApplet( "Welririx.CDR.Building.BldgApplicationsPopupApplet", new EventDelegate(this.PopupClosed), values );
			return result;
		}
		
		/// <summary>
		/// It assigns the clicked item to the control 
		/// </summary>
		/// <param name="info">The informtation</param>
		/// <returns></returns>
		public Result PopupClosed( params object[] info )
		{
			
			// Nothing changes unless the first info item is a GridState and a source was recorded;
			// in every case Success is returned.
			if( info != null && info.Length > 0 && info[0] is GridState &&
				 VContext.Session[SessionPopupSource] != null )
			{
				string id = (string)VContext.Session[SessionPopupSource];
				// The entry is removed before it is used, so a second close cannot reuse it.
				VContext.Session.Remove(SessionPopupSource);
				
				GridState grid = info[0] as GridState;

				if( grid.SelectedKey != null )
				{
					// With no selected key, the session entry is still removed but no control is
					// set.
					return SetControlValue( id, Converter.CastToString(grid.SelectedKey) );
				}
			}

			return Result.Success;
		}

		private Result RemoveTypesWithoutAccess(ref DataTablePager table )
		{
			Result result = Result.Success;
			ArrayList rowsToBeDeleted = new ArrayList();

			foreach( DataRow row in table.Rows )
			{
				// Each row must have INSPTYPE, APTYPE and BLDGAPPLSTATUS columns. For example,
				// APTYPE "RES" and INSPTYPE "FRM" build the type path "CDR/Building/Application
				// Types/RES/Inspection/FRM/Schedule Inspections/Schedule Inspections".
				string inspCode = row["INSPTYPE"].ToString();
				string appType = row["APTYPE"].ToString();
				string inspStatus = row["BLDGAPPLSTATUS"].ToString();
				if( !CurrentUser.HaveAccRight(
					"CDR/Building/Application Types/" + appType + 
					"/Inspection/" + inspCode +  
					"/Schedule Inspections/Schedule Inspections"
					, 
					"CDR/Building/Status Codes/Inspection/Schedule Inspections/Status/" + inspStatus
					) )
				{
					// Rows are only collected here, because removing them from table.Rows while
					// looping over it would break the enumeration.
					rowsToBeDeleted.Add(row);
				}
			}

			foreach( DataRow row in rowsToBeDeleted )
			{
				table.Rows.Remove(row);
			}

			// Success is returned whether or not any rows were removed.
			return result;
		}
        
	}

   




  
  
  
}
