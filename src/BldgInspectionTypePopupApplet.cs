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

namespace Welririx.CDR.Building
{
	/// <summary>
	/// Summary description for BldgInspectionTypePopupApplet.
	/// </summary>
	public class BldgInspectionTypePopupApplet : Welririx.Search.SearchApplet
	{
		/// <summary>Component List - Document</summary>
		private const String	m_Inspection		= "Inspection";

		/// <summary>
		/// Constructor
		/// </summary>
		public BldgInspectionTypePopupApplet()
		{
			// Fallback title for the popup window.
			this.DefaultTitle = "Inspection Type Popup";
		}

		/// <summary>
		/// Returns the session variable for Applicatoin Type Key
		/// </summary>
		protected String     SessionApplTypeKey
		{
			// Instance-scoped session key. InitialLoad, PerformSearch and LoadGridData cast it
			// straight to int, so one of the InitView overloads that sets it must run before the
			// search does.
			get{ return VContext.InstanceId + "_APPLTYPEKEY"; }
		}

		/// <summary>
		/// Returns true if the search is restricted to results with permission.
		/// </summary>
		protected Boolean    RestrictResults
		{
                    get
                    {
                        // Missing state counts as false, so the access filter only applies when it
                        // was asked for.
                        return ( GetStateValue("RestrictResults") != null && 
                            (bool)GetStateValue("RestrictResults"));                        
                    }
			set{ SaveStateValue("RestrictResults", value); }
		}

		protected Boolean    MustHaveApplicationType
		{
                    get
                    {                        
                        if (GetStateValue("MustHaveApplicationType") == null)
                        {
                            return false;
                        }
                        else
                        {
                            return (bool)GetStateValue("MustHaveApplicationType");
                        }
                    }
                    set
                    {
                        SaveStateValue("MustHaveApplicationType",value);
                    }
		}

		/// <summary>Performs the initial load of data to the page - runs once on first load</summary>
		/// <returns>Success on completion, other results on error</returns>
		protected override Result InitialLoad()
		{
			// An application type key of 1 stands for no particular type here, so the application
			// type column is shown only then.
			int applTypeKey = (int)VContext.Session[SessionApplTypeKey];

			if(applTypeKey == 1)
			{
				GridColumn gcApType	= (GridColumn)FindControl("gcApplicationType");
				if( gcApType != null )
				{
					gcApType.HideAlways	= false;
				}
			}
			return base.InitialLoad ();
		}
		
		/// <summary>
		/// Init the view!!
		/// </summary>
		/// <returns></returns>
		public override Result InitView()
		{
			return InitView( true, PagePath + "/BldgInspectionTypePopup.ascx");
		}

		/// <summary>
		/// Init the view, live is messy and inconsistant!!
		/// </summary>
		/// <param name="modal">To show modal new window</param>
		/// <returns></returns>
		public Result InitView(bool modal)
		{
			return InitView( modal, true, PagePath + "/BldgInspectionTypePopup.ascx");
		}

		/// <summary>
		/// Init the view, live is messy and inconsistant!!
		/// </summary>
		/// <param name="modal">To show modal new window</param>
		/// <param name="wheres">Where clauses</param>
		/// <returns></returns>
		public Result InitView(bool modal, DBOperativeCollection wheres)
		{
			return InitView( modal, true, PagePath + "/BldgInspectionTypePopup.ascx", wheres);
		}

		/// <summary>
		/// Init the view in a popup.
		/// </summary>
		/// <param name="modal">To show modal new window</param>
		/// <param name="nBldgApplTypeKey">The building application type.</param>
		public Result InitView(bool modal, int nBldgApplTypeKey)
		{
			// The base InitView runs before the session key is set, so the key cannot be read
			// during that call.
			Result result	=	InitView(modal);
			VContext.Session[SessionApplTypeKey]	= nBldgApplTypeKey;
			return	result;
		}

		/// <summary>
		/// Init the view in popup
		/// </summary>
		/// <param name="modal">To show modal new window</param>
		/// <param name="nBldgApplTypeKey">The building application type.</param>
		/// <param name="nProcessStateKey">The process state</param>
		public Result InitView(bool modal, int nBldgApplTypeKey, int nProcessStateKey)
		{
			Result result	=	InitView(modal);
			VContext.Session[SessionApplTypeKey]	= nBldgApplTypeKey;
			SaveStateValue("ProcessStateKey",nProcessStateKey);
			return	result;
		}

		/// <summary>
		/// Init the view to show restricted results - live is messy and inconsistant!!
		/// </summary>
		/// <param name="modal">To show modal new window</param>
		/// <param name="nBldgApplTypeKey"></param>
		/// <param name="restrictResults"></param>
		public Result InitView(bool modal, int nBldgApplTypeKey, bool restrictResults)
		{
			Result result	=	InitView(modal);
			
			RestrictResults = restrictResults;
			VContext.Session[SessionApplTypeKey]	= nBldgApplTypeKey;
			
			return	result;
		}

		public Result InitView(bool modal, int nBldgApplTypeKey, bool restrictResults, bool mustHaveApplType)
		{
			MustHaveApplicationType = mustHaveApplType;
			return InitView(modal, nBldgApplTypeKey, restrictResults);
		}

		/// <summary>
		/// Init the view to show restricted results - live is messy and inconsistant!!
		/// </summary>
		/// <param name="modal">To show modal new window</param>
		/// <param name="oInspection"></param>
		/// <param name="restrictResults"></param>
		public Result InitView(bool modal, IInspection oInspection, bool restrictResults)
		{
			Result result	=	InitView(modal);

			RestrictResults = restrictResults;
			VContext.Session[SessionApplTypeKey]	= oInspection.BuildingApplication.ApplicationType.ApplicationTypeKey;
			CompList.Add(oInspection, m_Inspection);
			return result;
		}

		public Result InitView(bool modal, IInspection oInspection, bool restrictResults, String InspCode, String InspDescription)
		{
			Result result = Result.Success;
			DBOperativeCollection oWheres = new DBOperativeCollection();
			if (InspCode.Length > 0)
			{
				oWheres.Add(new IDOperativeByCommonID("CDR.Building", "InspectionType.Code", ComparisonOperator.STARTSWITH, InspCode));
			}
			if (InspDescription.Length > 0)
			{
				oWheres.Add(new IDOperativeByCommonID("CDR.Building", "InspectionType.Description", ComparisonOperator.STARTSWITH, InspDescription));
			}						

			if (oWheres.Count > 0)
			{
				result = InitView(modal, oWheres);
			}
			else
			{
				result = InitView(modal);
			}
			RestrictResults		= restrictResults;
			VContext.Session[SessionApplTypeKey]	= oInspection.BuildingApplication.ApplicationType.ApplicationTypeKey;
			CompList.Add(oInspection, m_Inspection);
			return result;		
		}


		/// <summary>
		/// Performs searching through the data table and may add a where clause to restrict results
		/// with permissions granted.
		/// </summary>
		/// <param name="wheres">The DBOperativeCollection to add conditions</param>
		/// <param name="substitute">If the current context should be substituted into values</param>
		/// <returns>The result of the search</returns>
		protected override Result PerformSearch(DBOperativeCollection wheres, bool substitute)
		{
			Result result = Result.Success;
			// A process state key of 1 stands for all states, so the state filter is added only
			// for keys above 1.
			int nProcessStateKey = 1;	// its 1 for all
			int applTypeKey = (int)VContext.Session[SessionApplTypeKey];

			if(GetStateValue("ProcessStateKey") != null )
			{
				nProcessStateKey = (int)GetStateValue("ProcessStateKey");				
			}

			if (wheres == null)
			{
				wheres = new DBOperativeCollection();
			}
			else if (wheres.Count > 0 && wheres[0].Value != null && wheres[0].Value.ToString().Length == 0)
			{
				wheres.RemoveAt(0);
			}
			else if(wheres.Count > 0)
			{
				// Otherwise the first condition is pointed at InspectionType.Code; the cast gives
				// null, and the next line throws, if that first entry is not an
				// IDOperativeByCommonID.
				IDOperativeByCommonID codeCondition = wheres[0] as IDOperativeByCommonID;
				codeCondition.QualifiedCommonID = "InspectionType.Code";
			}

			if( wheres != null )
			{
				if( applTypeKey > 1 )
				{
					wheres.Add( new IDOperativeByCommonID("CDR.Building", "InspectionType.ApplicationType.ApplicationTypeKey", ComparisonOperator.EQUALTO,  applTypeKey) );
				}

				if( nProcessStateKey > 1 )
				{
					wheres.Add( new IDOperativeByCommonID("CDR.Building", "InspectionType.AddOnProcessState.ProcessStateKey", ComparisonOperator.EQUALTO, nProcessStateKey) );
				}
				

				// The effective-only box should be hidden and controlled in the applet, switch will 
				// increase the inspection types.
				String effectiveOnlyId = GetDecoratedName("ckEffectiveOnly");

				//ckEffectiveOnly == null means no search box to control.
				if( effectiveOnlyId == null || (bool)GetControlValue(effectiveOnlyId) )
				{
					String componentName = "CDR.Building";
					String inspectionTypeName = "InspectionType";
						
					DBOperativeCollection effectiveDates = new DBOperativeCollection();
					effectiveDates.Add( new IDOperativeByCommonID(componentName, inspectionTypeName + ".EffectiveDate", ComparisonOperator.IS, "null") );
					effectiveDates.Add( new IDOperativeByCommonID(componentName, inspectionTypeName + ".EffectiveDate", ComparisonOperator.LESSTHANEQUAL, ServerApplication.GetDateToday() ));
					wheres.Add( new IDOpNestCollection(effectiveDates, Concatinator.OR, Concatinator.STANDARD ) );

					DBOperativeCollection expireDates = new DBOperativeCollection();
					expireDates.Add( new IDOperativeByCommonID(componentName, inspectionTypeName + ".ExpireDate", ComparisonOperator.IS, "null") );
					expireDates.Add( new IDOperativeByCommonID(componentName, inspectionTypeName + ".ExpireDate", ComparisonOperator.GREATERTHAN, ServerApplication.GetDateToday() ));
					wheres.Add( new IDOpNestCollection(expireDates, Concatinator.OR, Concatinator.STANDARD ) );
				}	

				
					result = base.PerformSearch(wheres, substitute);
			}
			return result;
		}
		
		/// <summary>
		/// Cleans up state information, like session variables and bound information.
		/// </summary>
		protected override void CleanUpStateSettings()
		{
			// The session entry is removed before base cleanup, and the three state flags are
			// cleared afterwards.
			if (VContext.Session != null && VContext.Session[SessionApplTypeKey] != null)
			{
			    VContext.Session.Remove(SessionApplTypeKey);
			}
            
			base.CleanUpStateSettings();
					
			ClearStateValue("RestrictResults");
			ClearStateValue("MustHaveApplicationType");
			ClearStateValue("ProcessStateKey");
		}

		/// <summary>
		/// Loads the database values into the grid.
		/// </summary>
		/// <param name="table">The DataTablePager loaded from the database</param>
		/// <param name="gridState">The GridState being displayed</param>
		/// <returns>Success if successful, other values on error</returns>
		protected override Result LoadGridData(DataTablePager table, GridState gridState)
		{
			Result result = Result.Success;
			if (RestrictResults)
				result += RemoveTypesWithoutAccess(ref table);
			if (MustHaveApplicationType)
			{
				// When an application type is required but none was given (key 1 or less), no rows
				// are shown.
				int applTypeKey = (int)VContext.Session[SessionApplTypeKey];
				if (applTypeKey <= 1)
					table.Rows.Clear();
			}
			result += base.LoadGridData(table, gridState);
			return result;
		}
		
		/// <summary>
		/// Returns a database table with only results for which the user has permission.
		/// </summary>
		/// <param name="table">The result for search</param>
		/// <returns>Results with only the appl types allowed</returns>
		private Result RemoveTypesWithoutAccess(ref DataTablePager table)
		{
			Result result = Result.Success;
			ArrayList rowsToBeDeleted = new ArrayList();

			IApplicationType applType = (IApplicationType) NewComponent("Welririx.CDR.Building.ApplicationType");

			if( applType != null && VContext.Session[SessionApplTypeKey] != null && RestrictResults )
			{
				// The access filter applies only when an inspection was supplied, because the
				// status check uses that inspection's application status.
				IInspection inspection = (IInspection)CompList.GetByID(m_Inspection);
				if( inspection != null )
				{
					int applTypeKey = (int)VContext.Session[SessionApplTypeKey];
					applType.ApplicationTypeKey = applTypeKey;
					applType.LoadByKey();
					String applTypeDesc = applType.ApplicationType;

					foreach( DataRow checkRow in table.Rows )
					{
						String inspCode = (string)checkRow["INSPTYPE"];

						string[] inspPremissionNodes = {"CDR", "Building", "Application Types", applTypeDesc, m_Inspection, inspCode, "Create Inspection", "Create Inspection"};
						string[] inspStatusPermissionNodes = {"CDR", "Building", "Status Codes", m_Inspection, "Create Inspection" , "Status", inspection.BuildingApplication.BuildingApplicationStatus.Code};
						
						// A row is removed only when the user lacks both the type right and the
						// status right, so either one of them is enough to keep it.
						if( !CurrentUser.HasAccess(inspPremissionNodes) && 
							!CurrentUser.HasAccess(inspStatusPermissionNodes)
							)
						{
							rowsToBeDeleted.Add(checkRow);
						}
					}

					// Removed after the loop, because changing the row collection while
					// enumerating it throws.
					foreach(DataRow deleteRow in rowsToBeDeleted)
					{
						table.Rows.Remove(deleteRow);
					}
				}
			}
			return result;
		}
	}
	
  
}
