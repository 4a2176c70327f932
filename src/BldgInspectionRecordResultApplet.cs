/*
 * Drives the page where a building inspection's result is recorded. It creates three components
 * and keeps them in CompList under fixed keys: the inspection being recorded, a second inspection
 * used as the reinspection to schedule, and a code violation. It loads the inspection by key,
 * opens the result page and fills its tabs. Saving goes through OnRecordResultSave, which
 * validates the result code and the inspector, then either opens a reinspection or compliance
 * modal page or records the result directly. The OK handlers of those modal pages close back
 * through SaveInspection. Access rights decide which tabs show, whether the save buttons are
 * enabled, and what the grids and attachments allow; they are built from the application type,
 * inspection type and application status. Per-instance values live in applet state and in session
 * keys prefixed with the instance id, and CleanUpStateSettings clears both.
 */
using System;
using System.Collections;
using System.Web.UI;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;
using Welririx.Resources;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.CDR;

namespace Welririx.CDR.Building
{
	/// <summary>
	/// Applet behind BldgInspectionRecordResult.aspx and its modal reinspection and compliance
	/// pages. It overrides InfoViewerApplet's previous and next handling so each inspection it
	/// steps to is reloaded and its access is recomputed.
	/// </summary>
	public class BldgInspectionRecordResultApplet : InfoViewerApplet
	{
		#region Constructors

		public BldgInspectionRecordResultApplet() : base()
		{
		}

		#endregion

		#region Private Construction

		#region Constants

		/// <summary>
		/// Keys under which SetDefaultValues stores components in CompList. Both inspection keys
		/// hold separate Inspection components: the recorded inspection and the reinspection being
		/// scheduled.
		/// </summary>
		private const string m_BldgInspection      = "Inspection";
		private const string m_BldgReInspection    = "ReInspection";
		private const string m_BldgComplianceInfo  = "InspectionCodeViolation";

		/// <summary>
		/// Moniker of the child applet that OnAddInspectionDetail opens to pick an inspection
		/// detail type.
		/// </summary>
		private const string InspectionDetailsPopupAppletMoniker = "Welririx.CDR.Building.BldgInspectionDetailsPopupApplet";
		/// <summary>
		/// Moniker used to create each new inspection detail and each detail loaded for deletion.
		/// </summary>
		private const string InspectionDetailMoniker = "Welririx.CDR.Building.InspectionDetail";

		private const int m_nActionAdd = 1;
		private const int m_nActionUpd = 2;
		/// <summary>
		/// State key holding whether a save happened. SetDefaultValues sets it to false, and every
		/// successful save path sets it to true. OnCancelClick and OnClose cast it to bool and hand
		/// it to the caller, so they rely on SetDefaultValues having stored it first.
		/// </summary>
		private const string UPDATED   = "Updated";
		#endregion

		#region Properties

		#region Viewer Properties

		/// <summary>
		/// Session key for the inspection key given to InitInfoViewer. Prefixing it with the
		/// instance id keeps two open instances from sharing one session entry.
		/// </summary>
		private string InitialValue
		{
			get
			{
				return VContext.InstanceId + "_InfoViewerInitVal";
			}
		}

		/// <summary>
		/// Session key for the component name given to InitInfoViewer, prefixed with the instance
		/// id.
		/// </summary>
		public string ComponentName
		{
			get
			{
				return VContext.InstanceId + "_InfoViewerComponentName";
			}
		}

		/// <summary>
		/// Session key for the ID of the gBldgInspections grid state, written only when
		/// InitInfoViewer finds that grid.
		/// </summary>
		private string GridName
		{
			get
			{
				return VContext.InstanceId + "_InfoViewerGridName";
			}
		}

		/// <summary>
		/// Session key for the zoom column name, which InitInfoViewer always sets to
		/// Inspection.InspectionKey.
		/// </summary>
		private string ZoomColumn
		{ 
			get
			{
				return VContext.InstanceId + "_LastZoomColumn";
			}
		}
		#endregion

		///<summary>
		///URL of this view's content
		///</summary>
		protected override string PageUrl
		{
			get
			{
				return base.PagePath + "/BldgInspectionRecordResult.aspx";
			}
		}
		
		/// <summary>
		/// Session key of the control that opened a popup
		/// </summary>
		protected string SessionPopupSource
		{
			get
			{
				// Holds the SourceID of the control that opened a popup. OnResultCodePopup,
				// OnBldgInspectionPopup, OnAddInspectionDetail and OnAddDetail set it before
				// calling the child applet. PopupClosed reads and removes it so the chosen value
				// goes back to that control.
				return VContext.InstanceId + "_SOURCE";
			}
		}

		/// <summary>
		/// Store current inspection type to track access
		/// </summary>
		protected string CurrentInspType
		{
			get
			{
				// Returns an empty string when nothing is stored, so callers can test it with
				// IsNullOrEmpty. SetAccessFromInspectionType writes it in the form
				// applicationType/inspectionType.
				if(GetStateValue("CurrentInspType") == null)
					return "";
			
				return (string)GetStateValue("CurrentInspType");
			}

			set 
			{ 
				SaveStateValue("CurrentInspType", value);
			}
		}

		public string BaseAccessPath
		{
			get
			{
				if(!String.IsNullOrEmpty(CurrentInspType))
				{
					// Splits the stored pair at '/'. For example, Residential/Final gives
					// CDR/Building/Application Types/Residential/Inspection/Final/Record
					// Inspection Results/. The property returns null until a pair has been stored.
					string ApplType = CurrentInspType.Split('/')[0];
					string InspType = CurrentInspType.Split('/')[1]; 
					
					return "CDR/Building/Application Types/" + ApplType + "/Inspection/" + InspType + "/Record Inspection Results/";
				}
				return null;
			}
		}

		public string AccessType
		{
			get
			{
				return "RecordResult";
			}
		}

		private string InitialResultCode
		{
			get
			{
				// Result code of the inspection as last loaded or saved; an empty string when
				// unset. InitialLoad, previous/next navigation and SaveInspection refresh it.
				return GetStateValue("InitialResultCode") == null ? "" : GetStateValue("InitialResultCode").ToString();
			}

			set
			{
				SaveStateValue("InitialResultCode", value);
			}
		}
		#endregion

		#region Remote State
		protected override Result RetrieveStateSettings()
		{
			return base.RetrieveStateSettings();
		}
		
		protected override void SaveStateSettings(bool final)
		{
			base.SaveStateSettings(final);
		}
		
		protected override void CleanUpStateSettings()
		{
			// Runs the base cleanup first, then clears this applet's own state keys. These match
			// the keys written by InitInfoViewer, InitView, InitialLoad, OnRecordResultSave and
			// SetAccessFromInspectionType.
			base.CleanUpStateSettings();

			//Reset the applet state values
			ClearStateValue("CurrentPage");
			ClearStateValue("CurrentInspType");

			ClearStateValue("InfoViewerGridName");
			ClearStateValue("InfoViewerInitVal");
			ClearStateValue("InfoViewerComponentName");
			ClearStateValue("LastZoomColumn");
					
			ClearStateValue("IsZoomView");
			ClearStateValue("CurrentAction");
			ClearStateValue(UPDATED);
			ClearStateValue("InitialResultCode");

			//Remove the session values
			VContext.Session.Remove(SessionPopupSource);
			VContext.Session.Remove(GridName);
			VContext.Session.Remove(ZoomColumn);
			VContext.Session.Remove(ComponentName);
			VContext.Session.Remove(InitialValue);
		}
		#endregion

		#region Component Retrieval
		/// <summary>
		/// Places necessary components into component list with the appropriate key
		/// and returns a <see cref="Result"/> of success or failure.
		/// </summary>
		/// <returns>Success/failure</returns>
		protected override Result SetDefaultValues()
		{
			Result result = Result.Success;
			// Mandatory data-entry validation is set before the base defaults run. It is what
			// later makes ValidatePageControls reject empty required fields.
			PageValidationMode = PageValidationMode.DataEntryMandatory;
			
			try
			{
				result = base.SetDefaultValues();

				// Clearing the list drops components left from an earlier use of this instance
				// before the fresh set is added.
				if ( CompList != null )
				{
					CompList.Clear();
				}

				// A component that NewComponent does not return is not added. Later lookups by its
				// key then go through the null checks that most handlers make.
				IInspection oIns = (IInspection)ServerApplication.NewComponent(
					"Welririx.CDR.Building.Inspection", null, CurrentUser);
				if (oIns != null)
					CompList.Add(oIns, m_BldgInspection);

				IInspection oInsRe = (IInspection)ServerApplication.NewComponent(
					"Welririx.CDR.Building.Inspection", null, CurrentUser);
				if (oInsRe != null)
					CompList.Add(oInsRe, m_BldgReInspection);

				IInspectionCodeViolation oViol = (IInspectionCodeViolation)ServerApplication.NewComponent(
					"Welririx.CDR.Building.InspectionCodeViolation", null, CurrentUser);
				if (oViol != null)
					CompList.Add(oViol, m_BldgComplianceInfo);

				// Gives OnCancelClick and OnClose a bool to read even if nothing is ever saved.
				this.SaveStateValue(UPDATED, false);
			}
			catch (Exception caught)
			{
				// Exceptions are shown through OpenErrorBox, not through the returned Result. The
				// method then returns whatever the base call gave, or Success if the base call
				// itself threw.
				OpenErrorBox(caught);
			}
			return result;
		}
		#endregion
		
		private Result DisableSaveButton(bool Disable)
		{
			Result result = Result.Success;
			// Queues client commands on the nbBldgInspectionRecordResult navigation bar, setting
			// the disabled flag of the assign and save-and-close buttons together. Passing true
			// disables them; false enables them.
			result += Page.AddCommand(new CmdSetInternalButtonDisabled(
				"nbBldgInspectionRecordResult", "btnAssignInspection", Disable));

			result += Page.AddCommand(new CmdSetInternalButtonDisabled(
				"nbBldgInspectionRecordResult", "btnSaveClose", Disable));

			return result;
		}
		/// <summary>
		/// Find the Navigation Bar on the page
		/// </summary>
		/// <param name="cont"></param>
		/// <returns></returns>
		private NavigationBar findNavBar(Control cont)
		{

			if (cont is NavigationBar)
			{
				return (NavigationBar)(cont);
			}
			else if (cont.HasControls())
			{
				for (int i = 0; i < cont.Controls.Count; i++)
				{
					NavigationBar foundObj = findNavBar(cont.Controls[i]);

					if (foundObj != null)
					{
						return foundObj;
					}
				}
			}
			return null;
		}

		#region Viewer Methods
		/// <summary>
		///Init method is how inherited classes provide information about themselves with
		///which this applet can be configured.
		/// </summary>
		/// <param name="key">Inspection key.</param>
		/// <param name="componentName">Moniker of the component class name this applet uses.</param>
		/// <returns>Success code or failure information.</returns>
		public override Result InitInfoViewer(object key, string componentName)
		{
			// Stores the key and component name in session and in applet state.
			// CleanUpStateSettings removes both copies.
			VContext.Session[InitialValue] = key;
			VContext.Session[ComponentName] = componentName;
			// The grid ID and zoom column go into session only when a gBldgInspections grid state
			// exists. The state copies below are saved either way.
			GridState gridstate = (GridState)this.GetControlValueContaining("gBldgInspections");
			if (gridstate != null)
			{
				VContext.Session[GridName] = gridstate.ID;
				VContext.Session[ZoomColumn] = "Inspection.InspectionKey";	
			}
			
			SaveStateValue("InfoViewerGridName", GetDecoratedName("gBldgInspections"));
			SaveStateValue("InfoViewerInitVal", key);
			SaveStateValue("InfoViewerComponentName", componentName);
			SaveStateValue("LastZoomColumn", "Inspection.InspectionKey");	
			
			return Result.Success;
		}

		/// <summary>
		/// Loads the inspection with the given key and opens the record result window.
		/// </summary>
		/// <param name="objKey"></param>
		/// <returns></returns>
		public override Result InitView(object objKey)
		{
			// objKey must be a boxed int. Any other type throws an InvalidCastException here,
			// which the catch below reports in an error box.
			Result result = Result.Success;
			try
			{
				int key = (int)objKey;

				// IsZoomView defaults to false only when InitView(object[]) has not already stored
				// a flag.
				if(GetStateValue("IsZoomView") == null)
					SaveStateValue("IsZoomView", false);
				else
				{
					bool isZoomView = (bool)GetStateValue("IsZoomView");
				}
				

				InitInfoViewer(key, m_BldgInspection);

				//Set the current inspection to our "core" component
				IInspection oInspection = (IInspection) CompList.GetByID(m_BldgInspection);
				oInspection.InspectionKey = key;

				//load the inspection information
				result = oInspection.LoadByKey();
				if (result.IsSuccess)
				{
					//Show the window
					if(oInspection.BuildingApplication.BuildingApplicationKey > 1)
						oInspection.BuildingApplication.LoadByKey();
					// Records which page is opening so InitialLoad can pick the matching setup
					// branch.
					result = OpenWindow(PagePath + "/BldgInspectionRecordResult.aspx", 800, 636);
					SaveStateValue("CurrentPage", "BldgInspectionRecordResult.aspx");
				}
				else
				{
					 // A failed load is turned into an exception so it reaches the same error box.
					 // The failed Result is still what the method returns.
					 throw new Exception(result.Description);
				}
			}
			catch(Exception caught)
			{
				OpenErrorBox(caught);
			}
			return result;
		}

		/// <summary>
		///A way to let the derived class open this content with parameters.
		/// </summary>
		/// <param name="oParam"></param>
		/// <returns></returns>
		public Result InitView(object[] oParam)
		{
			// oParam[0] must hold the inspection key as an int. oParam[1] is taken as the
			// zoom-view bool only when the array has exactly two elements. A null array returns an
			// error Result without opening anything.
			Result result = Result.Success;
			if (oParam != null)
			{
				if(oParam.Length == 2)
					SaveStateValue("IsZoomView", (bool)oParam[1]);

				// The cast int cannot convert to object[], so this call goes to InitView(object),
				// not back into this overload.
				result = InitView((int)oParam[0]);				//open the view witht the key(s)
			}
			else
				result = new Result(2944001L, 
										ResultSeverity.Error, "No Inspection Key Provided");
			return result;
		}

		/// <summary>
		/// Branches on the page recorded in CurrentPage: the result page gets its tabs and access
		/// set up, the reinspection page gets its inspector filled in, and other pages only return
		/// Success.
		/// </summary>
		protected override Result InitialLoad()
		{
			Result result = Result.Success;

			string CurrentPage = (string)GetStateValue("CurrentPage");

			if(CurrentPage.Length > 0 && CurrentPage.CompareTo("BldgInspectionRecordResult.aspx") == 0)
			{
				BldgInspectionRecordResult oBldgInspRecResult = 
							((BldgInspectionRecordResult) VContext.Page);

				TabPane tabPane = (TabPane)oBldgInspRecResult.FindControl("tpResultInfo");

				// Only tab pages bound to this applet's moniker are touched. Each gets this
				// instance id and a user control chosen by its Method name, and a Method name
				// outside the four cases leaves the tab without content.
				foreach(Control cntControl in tabPane.Controls)
				{
					TabPage tabPage  = cntControl as TabPage;

					if(tabPage.Moniker == "Welririx.CDR.Building.BldgInspectionRecordResultApplet")
					{
						tabPage.AppletId = VContext.InstanceId;
						switch(tabPage.Method)
						{
							case "Rule_swpResults":
								result =
									tabPage.LoadContent(PagePath + "/BldgInspRecResultsTabResults.ascx");
								break;
							case "Rule_swpCodeViolations":
								result =
									tabPage.LoadContent(PagePath + "/BldgInspRecResultsTabCodeViols.ascx");
								break;
							case "Rule_swpLog":
								result =
									tabPage.LoadContent(PagePath + "/BldgInspRecResultsTabLog.ascx");
								break;
							case "Rule_swpConditions":
								result =
									tabPage.LoadContent(PagePath + "/BldgInspRecResultsTabConditions.ascx");
								break;
						}
					}		
				}

				// The base load runs after the tab controls exist, and its result is combined with
				// the tab results.
				result += base.InitialLoad();
				if(result.IsSuccess)
				{
					//load all the assocaited components
					IInspection oIns = (IInspection)CompList.GetByID(m_BldgInspection);
					if(oIns != null)
					{
						// Captures the result code as stored before the user edits it.
						this.InitialResultCode = oIns.InspectionResult.Code;
					}
				}

				// Passing false means tab and button access is recomputed only if the
				// application/inspection type pair differs from the one stored.
				result += SetAccessFromInspectionType(false);
			}
			else if (CurrentPage.Length > 0 && CurrentPage.CompareTo("BldgReInspection.aspx") == 0)
			{
				// For the reinspection page, the reinspection's AssignedTo is filled in from the
				// application's assigned inspector. It is set only when the lookup succeeds and
				// returns someone, and the branch returns the lookup's Result.
				IInspection oIns = (IInspection)CompList.GetByID(m_BldgInspection);
				IInspection oInsRe = (IInspection)CompList.GetByID(m_BldgReInspection);
				if(oIns != null && oInsRe != null)
				{
					IEmployee assignedTo = null;
					result = oIns.BuildingApplication.GetAssignedInspector(oIns, ref assignedTo);
					if(result.IsSuccess && assignedTo != null)
					{
						oInsRe.AssignedTo = assignedTo;
					}
				}
			}
			return result;
		}

		#region Tab Methods

		/// <summary>
		/// Method for tpgApplViewer8 (Application Details) tab.
		/// </summary>
		/// <param name="keys">An array of strings that show the path of tab's location</param>
		/// <returns></returns>
		public Result Rule_swpApplicationDetails(params object[] keys)
		{
			Result result = Result.Success;

			//FillTan is the set of instructions call the source applet to
			//load a tab's controls from one page to this page
			result = FillTab(VContext.SourceID, (string) keys[0], PagePath + "/BldgInspectionApplicationDetails.ascx");
			
			if(result.IsSuccess)
			{
				result = SetAccessOnApplicationDetailArea();
			}

			return result;
		}

		/// <summary>
		/// Method for tpgApplViewer9 (Inspection Details) tab.
		/// </summary>
		/// <param name="keys">An array of strings that show the path of tab's location</param>
		/// <returns></returns>
		public Result Rule_swpInspectionDetails(params object[] keys)
		{
			Result result = Result.Success;

			//FillTan is the set of instructions call the source applet to
			//load a tab's controls from one page to this page
			result = FillTab(VContext.SourceID, (string) keys[0], PagePath + "/BldgInspectionDetails.ascx");
			
			if(result.IsSuccess)
			{
				result = SetAccessOnInspectionDetailArea();
			}

			return result;
		}
		
		/// <summary>
		/// Method for tpgComments tab.
		/// </summary>
		/// <param name="keys">An array of strings that show the path of tab's location</param>
		/// <returns></returns>
		public Result Rule_swpComments(params object[] keys)
		{
			Result result = Result.Success;
			
			result = FillTab(VContext.SourceID, (string) keys[0], PagePath + "/BldgInspRecResultsTabComments.ascx");

			return result;
		}

		/// <summary>
		/// Method for tpgAttachments tab.
		/// </summary>
		/// <param name="keys">An array of strings that show the path of tab's location</param>
		/// <returns></returns>
		public Result Rule_swpAttachments(params object[] keys)
		{
			Result result = Result.Success;

			result = FillTab(VContext.SourceID, (string) keys[0], PagePath + "/BldgInspViewerAttachmentsTab.ascx");

			if(result.IsSuccess)
			{
				SetAccessOnAttachmentArea();
			}

			return result;
		}

		#endregion

		#region Button Methods
		/// <summary>
		/// Method that is fired up when result code is changed. Open up a popup to choose 
		/// the result code for this inspection record.
		/// </summary>
		/// <returns></returns>
		public Result OnResultCodePopup()
		{
			Result result = Result.Success;
			//Get any Input args from the widget
			IInspectionResult oResult = 
				(IInspectionResult) ServerApplication.NewComponent("Welririx.CDR.Building.InspectionResult",
																		null, CurrentUser);
			if(oResult != null)
			{
				// Whatever ebInspectionResult holds is taken as the code to preselect. If the
				// component was not created, null is passed on instead.
				oResult.Code = (string)GetControlValueContaining("ebInspectionResult");
			}
			IInspection oInspection = (IInspection) CompList.GetByID(m_BldgInspection);
			if(oInspection != null)
			{
				VContext.Session[SessionPopupSource] = VContext.SourceID;
				IInspectionCollection oInspections = (IInspectionCollection)NewComponent("Welririx.CDR.Building.InspectionCollection");
				oInspections.Add(oInspection);
				result = CallChildApplet("Welririx.CDR.Building.BldgInspectionResultCodePopupApplet",
											new EventDelegate(PopupClosed),
											new object[] {oResult, oInspections});
			}
			
			return result;
		}

		/// <summary>
		/// Clears all components, which also discards any unsaved edits, before the window closes.
		/// </summary>
		public void OnRecordResultCancel()
		{
			//Clear the component list , if not leave the component in the session
			CompList.Clear();
			//close the window
			CloseView();
		}
		
		public Result OnPreviousInspResult()
		{
			Result result = Result.Success;
			return result;
		}
		
		/// <summary>
		/// A non-string val is the int key of the inspection being navigated to. The inspection is
		/// reloaded with it, and the save-button rights are recomputed for that inspection even
		/// when its type pair is unchanged. A string val skips the reload.
		/// </summary>
		public override Result InfoPreviousButtonClicked(object val, bool windowClosed)
		{
			Result result = Result.Success;

			if(!(val is string))
			{
				IInspection oIns = (IInspection)CompList.GetByID(m_BldgInspection);
				if(oIns != null)
				{
					oIns.InspectionKey = (int)val;
					oIns.LoadByKey();
					this.InitialResultCode = oIns.InspectionResult.Code;
				}

				result += SetAccessFromInspectionType(true);
			}

			// Plain assignment, so only the base navigation's Result decides whether the three
			// area access methods below run.
			result = base.InfoPreviousButtonClicked(val, windowClosed);

			if(result.IsSuccess)
			{
				// Attachment access is reapplied for the newly shown inspection, but its Result is
				// not kept.
				SetAccessOnAttachmentArea();
			}

			if(result.IsSuccess)
			{
				result = SetAccessOnApplicationDetailArea();
			}

			if(result.IsSuccess)
			{
				result = SetAccessOnInspectionDetailArea();
			}

			return result;
		}
		
		/// <summary>
		/// Mirrors InfoPreviousButtonClicked for the next inspection: reload by key, refresh
		/// access, then reapply area access after the base navigation.
		/// </summary>
		public override Result InfoNextButtonClicked(object val, bool windowClosed)
		{
			Result result = Result.Success;

			if(!(val is string))
			{
				IInspection oIns = (IInspection)CompList.GetByID(m_BldgInspection);
				if(oIns != null)
				{
					oIns.InspectionKey = (int)val;
					oIns.LoadByKey();
					this.InitialResultCode = oIns.InspectionResult.Code;
				}

				result += SetAccessFromInspectionType(true);
			}

			result = base.InfoNextButtonClicked(val, windowClosed);

			if(result.IsSuccess)
			{
				SetAccessOnAttachmentArea();
			}

			if(result.IsSuccess)
			{
				result = SetAccessOnApplicationDetailArea();
			}

			if(result.IsSuccess)
			{
				result = SetAccessOnInspectionDetailArea();
			}

			return result;
		}
		
		/// <summary>
		/// Closes the modal view, passing whether the inspection was updated.
		/// </summary>
		/// <returns></returns>
		public Result OnCancelClick()
		{
			// Closes the modal view, passing the UPDATED flag so the opener knows whether to
			// refresh.
			bool bUpdated = (bool)GetStateValue(UPDATED);
			return  CloseModalView(bUpdated );
		}

		/// <summary>
		/// OK handler of the reinspection page. Page validation must pass before anything else.
		/// </summary>
		public Result OnReInspectionOkay()
		{
			Result result = Result.Success;
			bool isValid = true;

			if(ValidatePageControls())
			{
				IInspection oInspRe = (IInspection) CompList.GetByID(m_BldgReInspection);
				//Get any Input args from the widget
				if(oInspRe != null)
				{
					//validate for Inspector to be not an Admin
					if(oInspRe.AssignedTo != null &&
						oInspRe.AssignedTo.EmployeeID.Length > 0 &&
							oInspRe.AssignedTo.EmployeeID.CompareTo(" ")!= 0)
					{
						if(oInspRe.AssignedTo.IsInspector)
							oInspRe.IsAssigned = true;
						else
						{
							isValid = false;
							OpenMessageBox("The assigned employee is not an inspector");
						}
					}
					else
					{
						oInspRe.IsAssigned = false;
					}
					if(isValid)
					{
						this.SaveStateValue(UPDATED, true);
						// Marks the screen as updated and closes the modal, naming SaveInspection
						// with two false arguments to carry on the save.
						result = CloseModalView("SaveInspection" , false, false );
					}
				}
			}
			return result;
		}

		/// <summary>
		/// OK handler of the compliance pages. After page validation it closes the same way as the
		/// reinspection page, with no assignment check.
		/// </summary>
		public Result OnComplyOkay()
		{
			Result result = Result.Success;
			if(ValidatePageControls())
			{
				this.SaveStateValue(UPDATED, true);
				result = CloseModalView("SaveInspection"  , false, false );
			}

			return result;
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="bUseDefault"></param>
		/// <returns></returns>
		public Result SaveInspection(bool bUseDefault, bool bCloseStatus)
		{
			Result result = Result.Success;

			IInspection oInspection = (IInspection) CompList.GetByID(m_BldgInspection);
			IInspection oInspectionRe = (IInspection) CompList.GetByID(m_BldgReInspection);
			IInspectionCodeViolation oCodeViolation = (IInspectionCodeViolation) CompList.GetByID(m_BldgComplianceInfo);

			if(oInspection != null && oInspectionRe != null &&
				oCodeViolation != null)
			{
				// Get the result code for new reinspection date.
				InitialResultCode = oInspection.InspectionResult.Code;

				//check if need to invoke the schedule condition fomula
				if(oInspectionRe.ScheduledDateTime != NullDefault.DateTimeDefault &&
					oInspection.InspectionType.ScheduleConditionFormula.HandlerKey > 1)
				{
					object oOutputObject = null;
					result = ServerApplication.InvokeSpecificEvent(
						oInspection.InspectionType.ScheduleConditionFormula.HandlerKey, 
							CurrentUser.UserInfo, 
								out oOutputObject, 
									new object[] {oInspection.BuildingApplication, 
													  oInspectionRe });
					// Only a bool output is acted on. False clears the reinspection date and shows
					// the localized sNotSchedule message, and that message call's Result replaces
					// the handler's. True, or any other output type, keeps the date.
					if(result.IsSuccess && oOutputObject != null && oOutputObject.GetType() == typeof(bool))
					{
						//check the output
						bool bRetVal = (bool)oOutputObject;
						if(bRetVal == false)
						{
							oInspectionRe.ScheduledDateTime = NullDefault.DateTimeDefault;
							string sNotSchedule = "sNotSchedule";
							string sNoSchedMsg = LoadLocalString(sNotSchedule);
							result = OpenMessageBox(sNoSchedMsg);
						}
					}

				}

				// Recording is added to the running result, so the refresh below depends on the
				// combined outcome of the handler step and this call.
				result += oInspection.RecordInspectionResult(
					oInspectionRe, oCodeViolation);

				if(result.IsSuccess)
				{
					//refresh the list
					result += ToChildApplets();
					if(result.IsSuccess)
					{
						// CurrentAction was stored by OnRecordResultSave. Save&Close marks the
						// screen updated and closes it; anything else, or no value, reloads the
						// inspection so the page shows what was saved.
						if(GetStateValue("CurrentAction") != null)
						{
							string sAction = Converter.CastToString(GetStateValue("CurrentAction"));
							if(sAction.Equals("Save&Close"))
							{
								this.SaveStateValue(UPDATED, true);
								result += OnClose();
							}//if(sAction.Equals("Save&Close")
							else
								result += oInspection.Load();
						}//if(GetStateValue("CurrentAction")
						else
							result += oInspection.Load();
					}
				}
			}

			return result;
		}

		public Result OnClickRecordCodeViolationSaveAndClose()
		{
			Result result = Result.Success;
			
			// Save & Close button handler: runs the normal save with the Save&Close action.
			result += OnRecordResultSave("Save&Close");

			return result;
		}
		
		/// <summary>
		/// 
		/// </summary>
		/// <param name="objValues"></param>
		/// <returns></returns>
		public Result OnRecordResultSave(params object[] objValues)
		{
			// Validates the result code and the inspector, then picks one of three paths from the
			// result's action. A reinspection result, or a partial compliance check, opens a modal
			// page and returns; recording happens later in SaveInspection. A complying result with
			// open violations is either recorded with an automatic violation status or sent to the
			// compliance page. Any other result is recorded directly.
			Result result = Result.Success;
			string sSuccessMsg = "RecordResultSuccess";
			IInspection oInspection = (IInspection)CompList.GetByID(m_BldgInspection);
			if (oInspection != null)
			{
				bool bIsValidated = true;
				//Validate if the result code is valid for the application and inspection type filter codes
				if(oInspection.InspectionResult.Code.Trim() != ""  &&
					!CDRUtils.ValidateFilterCode(CDRProductFamily.Building, 
													CDRFilterCodeGroupType.BuildingInspectionReslt, 
													oInspection.InspectionType.InspectionTypeKey, 
													oInspection.InspectionResult.Code,
													CurrentUser))
				{
					string sErrorMsg = "Invalid Inspection Result";
					result += SetValidationMessage(GetDecoratedName("ebInspectionResult"), sErrorMsg);
					bIsValidated = false;
				}

				// Page validation runs even when the code check failed, so all validation messages
				// show at once. Saving needs both to pass.
				if (ValidatePageControls())
				{
					if(bIsValidated)
					{
						// Records the current user's employee as the one who entered the result.
						oInspection.ResultBy.EmployeeID = CurrentUser.Employee.EmployeeID;
						//check for assigned user, is null or blank is okay just not an inspector
						if(oInspection.InspectedBy.EmployeeID!= null &&
							oInspection.InspectedBy.EmployeeID.Length > 0 &&
							    oInspection.InspectedBy.EmployeeID.CompareTo(" ") != 0 &&
									!oInspection.InspectedBy.IsInspector)
						{
							SetValidationMessage(GetDecoratedName("ebInspBy"), "Invalid Inspector");
						}					

						else
						{

							//check whether this is a save and close event
							string sCurrentAction = NullDefault.StringDefault;
							//if there are arguments that have been passed in.
							if(objValues != null && objValues.Length > 0)
							{
								sCurrentAction = Converter.CastToString(objValues[0]);
								//this corresponds to the onclick event of the Save & Close buttin on the UI
								if(sCurrentAction.Equals("Save&Close"))
									this.SaveStateValue("CurrentAction", "Save&Close");
								else
									this.SaveStateValue("CurrentAction", "Save");
							}

							// Reloads the chosen result code's definition so its ResultAction,
							// CheckForPartial and automatic violation status are current before
							// the branch is chosen.
							result = oInspection.InspectionResult.LoadByKey();

							//Check for open code violation count
							bool bOpenCodeViol = false;
							if(oInspection.GetOpenCodeViolationCount() > 0)
							{
								bOpenCodeViol = true;
							}

							//Compliance check for partial
							bool bNeedCompCheck = false;
							// A partial compliance check is needed only when the result code asks
							// for it and this inspection is marked partial.
							if(oInspection.InspectionResult.CheckForPartial && oInspection.IsPartial)
							{
								bNeedCompCheck = true;
							}
							
							if(result.IsSuccess)
							{
								// If the result code is not compliant then we need to show the reinspection 
								if(oInspection.InspectionResult.ResultAction == BuildingInspectionResultAction.ReInspection ||	bNeedCompCheck == true)
								{
									// The compliance-with-reinspection page is chosen only when
									// the action is Complies, the automatic violation status trims
									// to empty, and violations are open. For example, a partial
									// Complies result with a blank status and 2 open violations
									// gets BldgComplianceInfoReInspection.aspx. Every other case
									// gets BldgReInspection.aspx.
									if(oInspection.InspectionResult.ResultAction == BuildingInspectionResultAction.Complies && 
										oInspection.InspectionResult.AutoComplianceCodeViolationStatus.Code.Trim() == "" && 
																				bOpenCodeViol != false)
									{
										result = OpenModalWindow(PagePath + "/BldgComplianceInfoReInspection.aspx" , 700, 636, "Schedule Re-Inspection"); 
										SaveStateValue("CurrentPage", "BldgComplianceInfoReInspection.aspx");
									}
									else
									{
										result = OpenModalWindow(PagePath + "/BldgReInspection.aspx" , 700, 636, "Schedule Re-Inspection"); 
										SaveStateValue("CurrentPage", "BldgReInspection.aspx");
									}
									return result;
								}
							}
							//if result code is compliant and has codeviol
							if (result.IsSuccess &&
								oInspection.InspectionResult.ResultAction == BuildingInspectionResultAction.Complies &&
								bOpenCodeViol != false)
							{
								// Here only an empty code or exactly one space counts as having no
								// automatic status, and that case sends the user to the compliance
								// information page to enter one.
								if(oInspection.InspectionResult.AutoComplianceCodeViolationStatus.Code.Length == 0 ||
									oInspection.InspectionResult.AutoComplianceCodeViolationStatus.Code.CompareTo(" ")==0)
								{
									result = OpenModalWindow(PagePath + "/BldgComplianceInfo.aspx" , 500, 336, "Compliance Information");
									SaveStateValue("CurrentPage", "BldgComplianceInfo.aspx");
									return result;
								}
								else
								{
									// With an automatic status, a violation carrying that status
									// and the current time is recorded directly, with no
									// reinspection.
									IInspectionCodeViolation oViol = base.NewComponent<IInspectionCodeViolation>();
									if(oViol != null)
									{
									
										oViol.ViolationStatus.Code = oInspection.InspectionResult.AutoComplianceCodeViolationStatus.Code;
										oViol.StatusDateTime = DateTime.Now;

										result = oInspection.RecordInspectionResult(null, oViol);
										if(result.IsSuccess)
										{
											//let the source applet know for the refresh
											IsClean = true;
											this.SaveStateValue(UPDATED, true);
											if(sCurrentAction.Equals("Save&Close"))
												result = this.OnClose();
											else
											{

												//notify the user
												OpenMessageBox(LoadLocalString(sSuccessMsg));
												result = ReloadInspectionsGrid();
											}
										}
									}
									else
										result = OpenMessageBox("Cannot create InspectionCodeViolation Component");
								}
							}
							else if(result.IsSuccess)
							{
								result = oInspection.RecordInspectionResult();
								if(result.IsSuccess)
								{
									//Check to see the UI wants to close or remain open
									result = base.ToChildApplets();
									//let the source applet know for the refresh
									IsClean = true;
									this.SaveStateValue(UPDATED, true);
									if(sCurrentAction.Equals("Save&Close"))
										result += this.OnClose();
									else
									{
										//notify the user
										OpenMessageBox(LoadLocalString(sSuccessMsg));
									}
								}
							}
						}//inspector not an admin
					}
				}
			}

			return result;
		}
		
		public Result ReloadInspectionsGrid()
		{
			Result result = Result.Success;
            // Calls the ReloadInspectionsGrid event procedure, with the argument true, on every
            // child applet whose moniker is the code violation grid applet. Each call gets a fresh
            // VisualContext under this instance and page. Results are combined, and with no such
            // child the method returns Success.
            foreach (VisualDelegate curAppletDelegate in ChildDelegates)
            {
                if (curAppletDelegate.Moniker.Equals("Welririx.CDR.Building.BldgInspCodeViolationGridApplet"))
                {
                    result += VisualApplet.CallEventProc(
                        new VisualContext(VContext.InstanceId, VContext.Page, null,
                            curAppletDelegate.AppletID, curAppletDelegate.Moniker, null, null),
                        "ReloadInspectionsGrid", null, new object[] { true });
                }
            }
            return result;
		}

		/// <summary>
		/// Opens up a popup window that displays a list of inspections
		/// </summary>
		/// <returns></returns>
		public Result OnBldgInspectionPopup()
		{
			Result result = Result.Success;

			//Create parameters
			object[] param = new object[1];
			// The single parameter true is passed to the inspection popup applet.
			param[0] = true;
			try
			{
				// Clears ebSameTripInspNo when it holds 1, or when it holds text that Int32.Parse
				// cannot read, which throws into the catch. For example, "1" and "abc" are cleared
				// while "2" is kept.
				object value = GetControlValueContaining("ebSameTripInspNo");
				if(value != null)
				{
					if(Converter.CastToString(value).Length > 0)
					{
						if(Int32.Parse(Converter.CastToString(value)) == 1)
						{
							SetControlValueContaining("ebSameTripInspNo", "");
						}
					}
				}
			}
			catch
			{
				SetControlValueContaining("ebSameTripInspNo", "");
			}
				
			// Records the requesting control so PopupClosed writes the selected inspection back to
			// it.
			VContext.Session[SessionPopupSource] = VContext.SourceID;

			//call the new applet popup
			result = CallChildApplet("Welririx.CDR.Building.BldgInspectionPopupApplet",
									 new EventDelegate(PopupClosed), param );
			return result;
		}//OnBldgInspectionPopup

		/// <summary>
		/// Handles two kinds of popup reply. A GridState reply writes its SelectedKey to the
		/// requesting control. Any other first element, such as a filter code from the result-code
		/// popup, is written as text.
		/// </summary>
		public Result PopupClosed(params object[] info)
		{
			if (info != null && info.Length > 0 && info[0] is GridState)
			{
				if (VContext.Session[SessionPopupSource] != null)
				{
					//do not go anywhere for performing only update				
					PerformToWindow = false;

					string source = (string)VContext.Session[SessionPopupSource];

					// The source entry is removed before the value is written, so a second reply
					// finds no source and writes nothing.
					VContext.Session.Remove(SessionPopupSource);

					GridState gStateInfo = info[0] as GridState;

					// When no row was selected, the entry has still been removed and the method
					// returns Success without writing a value.
					if (gStateInfo.SelectedKey != null)
					{
						return SetControlValue(source, Converter.CastToString(gStateInfo.SelectedKey));
					}
				}
			}
			else if(info != null && info.Length > 0 && VContext.Session[SessionPopupSource] != null)
			{
				string source = (string)VContext.Session[SessionPopupSource];

				VContext.Session.Remove(SessionPopupSource);

				//info0 contains the filter code information
				SetControlValue(source, info[0].ToString());
			}

			return Result.Success;
		}

		public Result OnApplicationViewer()
		{
			Result result = Result.Success;

			IInspection oInspection = (IInspection) CompList.GetByID(m_BldgInspection);
			// The application viewer opens only for application keys above 1, and no close
			// callback is attached.
			if(oInspection != null && oInspection.BuildingApplication.BuildingApplicationKey > 1 )
			{
				//call the new applet popup
				result = CallChildApplet("Welririx.CDR.Building.BldgApplicationViewerApplet"
					, null, oInspection.BuildingApplication.BuildingApplicationKey);
			}//inspkey > 0

			return result;
		}

		public Result OnClose()
		{
			
			// The single close parameter is the UPDATED flag, which tells the opener whether
			// anything was saved.
			object[] param = new object[1];
            if (param != null) { param[0] = (bool)GetStateValue(UPDATED); }
            return (CloseView(true, param));
		}


		//BldgInspectionDetails

		public Result OnAddInspectionDetail()
		{
			Result result = Result.Success;
			IInspection oInspection = (IInspection)CompList.GetByID(m_BldgInspection);
	
			// Opens the inspection details popup with the inspection and true.
			// OnInspectionDetailPopupClosed handles the chosen type.
			if(oInspection != null)
			{
				VContext.Session[SessionPopupSource] = VContext.SourceID;

				//call the new applet popup
				result = CallChildApplet(InspectionDetailsPopupAppletMoniker,
					new EventDelegate(OnInspectionDetailPopupClosed),
					new object[] {oInspection, true});
			}
			return result;
		}
		
		public Result OnInspectionDetailPopupClosed(params object[] val)
		{
			Result result = Result.Success;
			int itype;

			GridState gs = FindGridState("gridInspectionDetails");

			// val[2] carries the chosen detail type key as text. Nothing happens unless the
			// inspection details grid state is found and that element exists and is non-empty.
			if(gs != null && val.Length > 2 && val[2].ToString().Length > 0)
			{
				bool matchfound = false;
				itype = Int32.Parse(val[2].ToString());

				//check for duplicate detail records
				IInspection oInspection = (IInspection)CompList.GetByID(m_BldgInspection);
				// One detail per type: if the inspection already has a detail of this type,
				// nothing is added and Success is returned.
				foreach (IInspectionDetail oIDetl in oInspection.InspectionDetails)
				{
					if(oIDetl.InspectionDetailType.InspectionDetailTypeKey == itype)
					{
						matchfound = true;
						break;
					}
				}//foreach

				//create and add the new detail
				if(!matchfound)
				{
					IInspectionDetail oNewIDetl = (IInspectionDetail)NewComponent(
						InspectionDetailMoniker);
					oNewIDetl.InspectionDetailType.InspectionDetailTypeKey = itype;
					oNewIDetl.Inspection.InspectionKey = oInspection.InspectionKey;
                    // The detail is saved first. Only after that succeeds is it added to the
                    // in-memory list and the grid refreshed, so a failed add leaves both
                    // unchanged.
                    result = oNewIDetl.AddInspectionDetail();
					if(result.IsSuccess)
					{
						oInspection.InspectionDetails.Add(oNewIDetl);
						gs.Refresh(true);
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Finds a grid state by its plain ID, or by any control key containing "_" plus the ID.
		/// This second form matches decorated names such as X_gridInspectionDetails.
		/// </summary>
		private GridState FindGridState(string sGridID)
		{
			string suffix = "_" + sGridID;
			IDictionaryEnumerator direnum = VContext.ControlValues.GetEnumerator();

			while(direnum.MoveNext())
			{
				if(direnum.Key.ToString() == sGridID ||
					direnum.Key.ToString().IndexOf(suffix) != -1)
				{
					// Only values whose runtime type is exactly GridState match, checked by full
					// type name. When several keys match, the first GridState in the dictionary's
					// enumeration order wins.
					if(direnum.Value.GetType().FullName == "Welririx.UI.Web.Controls.GridState")
						return (GridState) direnum.Value;
				}
			}

			return null;
		}
		//BldgApplicationDetail

            public Result UpdateDetailsGrid(params object[] val)
            {
                // Close callback of the application detail editor. It ignores its arguments and
                // only refreshes the application details grid if one is found.
                Result result = Result.Success;
                GridState gs = FindGridState("gridApplicationDetails");
                if (gs != null)
                {
                    gs.Refresh(true);
                }
                return result;
            }
            public Result OnAddDetail()
            {
                // Passes the application type key, the application status code and true to the
                // application details popup. DetailPopupClosed handles the choice.
                Result result = Result.Success;
                IBuildingApplication oBA = ((IInspection)CompList.GetByID(m_BldgInspection)).BuildingApplication;
                if (oBA != null)
                {
                    VContext.Session[SessionPopupSource] = VContext.SourceID;
                    result = CallChildApplet("Welririx.CDR.Building.BldgApplicationDetailsPopupApplet",
                        new EventDelegate(DetailPopupClosed), new object[] { oBA.ApplicationType.ApplicationTypeKey, oBA.BuildingApplicationStatus.Code, true });
                }
                return result;
            }

            /// <summary>
            /// Mirrors OnInspectionDetailPopupClosed for application details. val[2] holds the
            /// detail type key, at most one detail per type is allowed, and a new detail is saved
            /// before it joins the list and the grid refreshes.
            /// </summary>
            public Result DetailPopupClosed(params object[] val)
            {
                Result result = Result.Success;
                int itype;

                GridState gs = FindGridState("gridApplicationDetails");

                if (gs != null && val.Length > 2 && val[2].ToString().Length > 0)
                {
                    bool matchfound = false;
                    itype = Int32.Parse(val[2].ToString());
                    IBuildingApplication oBA = ((IInspection)CompList.GetByID(m_BldgInspection)).BuildingApplication;

                    //check for duplicate detail records
                    foreach (IApplicationDetail oIDetl in oBA.ApplicationDetails)
                    {
                        if (oIDetl.ApplicationDetailType.ApplicationDetailTypeKey == itype)
                        {
                            matchfound = true;
                            break;
                        }
                    }//foreach

                    //create and add the new detail
                    if (!matchfound)
                    {
                        IApplicationDetail oNewIDetl = (IApplicationDetail)NewComponent("Welririx.CDR.Building.ApplicationDetail");
                        oNewIDetl.ApplicationDetailType.ApplicationDetailTypeKey = itype;
                        oNewIDetl.BuildingApplication.BuildingApplicationKey = oBA.BuildingApplicationKey;
                        result = oNewIDetl.AddApplicationDetail();
                        if (result.IsSuccess)
                        {
                            oBA.ApplicationDetails.Add(oNewIDetl);
                            gs.Refresh(true);
                        }

                    }
                }

                return result;
            }

            public Result OnEditDetail()
            {
                // Opens the application detail editor with the whole building application.
                // UpdateDetailsGrid refreshes the grid when the editor closes.
                Result result = Result.Success;
                IBuildingApplication oBA = ((IInspection)CompList.GetByID(m_BldgInspection)).BuildingApplication;
                {
                    if (oBA != null)
                    {
                        //Call the update Access Detail  applet method
                        result = CallChildApplet("Welririx.CDR.Building.BldgApplicationDetailApplet", new EventDelegate(UpdateDetailsGrid), oBA);
                    }
                }
                return result;
            }
		/// <summary>
		/// Delete the detail records.
		/// </summary>
		/// <param name="gs"></param>
		/// <returns></returns>
		protected override Result DeleteGridRows(GridState gs)
		{
			// For the two detail grids, each deleted row is loaded and its type's access item
			// decides whether this user may delete it. Every other grid is passed straight to the
			// base delete. With no inspection in CompList nothing is deleted and Success is
			// returned.
			Result result = Result.Success;
			IInspection oIns = (IInspection)CompList.GetByID(m_BldgInspection);
			if(oIns != null)
			{
				if(gs.ID.IndexOf("gridApplicationDetails") != -1)
				{
					// Loops over a copy because DeletedKeys is cleared and refilled for each
					// permitted row inside the loop.
					foreach (int deletedKey in new ArrayList(gs.DeletedKeys))
					{
						IApplicationDetail oAD = (IApplicationDetail)NewComponent("Welririx.CDR.Building.ApplicationDetail");
						oAD.ApplicationDetailKey = deletedKey;

						// The detail is loaded to reach its type's access item. A row that fails
						// to load is skipped without a message.
						result = oAD.LoadByKey();
						if(result.IsSuccess)
						{
							int iAccId = oAD.ApplicationDetailType.AccessItem.AccessId;
							// An AccessId of -1 or 0 means the type has no access item, so the row
							// is refused with a validation message.
							if(iAccId != -1 && iAccId != 0)
							{
								string sAccPath = "";
								Result resLocal = CurrentUser.GetAccPath(iAccId, ref sAccPath);
								if(resLocal.IsSuccess)
								{
									//remove the last element
									int istartpos = sAccPath.LastIndexOf("/");
									sAccPath = sAccPath.Remove(istartpos, sAccPath.Length - istartpos);
								
									//sAccPath contains the drill down access path
									if(CurrentUser.HaveAccRight(sAccPath + "/Delete",
										"CDR/Building/Status Codes/Application Detail/Delete/Status/" + oIns.BuildingApplication.BuildingApplicationStatus.Code))
									{
										// The base delete runs once per permitted key; the grid is
										// refreshed after the loop either way.
										// The base delete removes every key in DeletedKeys, so it is handed this row alone.
										gs.DeletedKeys.Clear();
										gs.DeletedKeys.Add(deletedKey);
										result += base.DeleteGridRows(gs);
									}
									else
									{
										result = SetValidationMessage(gs.ID, "User does not have access to delete " + oAD.ApplicationDetailType.Description + " application details."); 
									}
								}
								else
								{
									result = OpenMessageBox("There was an error getting the access path from the access id.");
								}
							}
							else
							{
								result = SetValidationMessage(gs.ID, "User does not have access to delete " + oAD.ApplicationDetailType.Description + " application details."); 
							}
						}
					}
					// The grid refreshes after the loop, so rows that were refused show again.
					gs.Refresh(true);
				}
				else if(gs.ID.IndexOf("gridInspectionDetails") != -1)
				{
					// Same per-row access rules as the application details branch, applied to
					// inspection details with the inspection detail status path.
					foreach (int deletedKey in new ArrayList(gs.DeletedKeys))
					{
						IInspectionDetail oID = (IInspectionDetail)
							NewComponent(InspectionDetailMoniker);
						oID.InspectionDetailKey = deletedKey;
						result = oID.LoadByKey();
						if(result.IsSuccess)
						{
							int iAccId = oID.InspectionDetailType.AccessItem.AccessId;
							if(iAccId != -1 && iAccId != 0)
							{
								string sAccPath = "";
								Result resLocal = CurrentUser.GetAccPath(iAccId, ref sAccPath);
								if(resLocal.IsSuccess)
								{
									//remove the last element
									int istartpos = sAccPath.LastIndexOf("/");
									sAccPath = sAccPath.Remove(istartpos, sAccPath.Length - istartpos);
								
									//sAccPath contains the drill down access path
									if(CurrentUser.HaveAccRight(sAccPath + "/Delete",
										"CDR/Building/Status Codes/Inspection/Inspection Detail/Delete/Status/" + oIns.BuildingApplication.BuildingApplicationStatus.Code))
									{
										// The base delete removes every key in DeletedKeys, so it is handed this row alone.
										gs.DeletedKeys.Clear();
										gs.DeletedKeys.Add(deletedKey);
										result += base.DeleteGridRows(gs);
									}
									else
									{
										result = SetValidationMessage(gs.ID, "User does not have access to delete " + oID.InspectionDetailType.Description + " inspection details."); 
									}
								}
								else
								{
									result = OpenMessageBox("There was an error getting the access path from the access id.");
								}
							}
							else
							{
								result = SetValidationMessage(gs.ID, "User does not have access to delete " + oID.InspectionDetailType.Description + " inspection details."); 
							}
						}
					}
					// Refreshed after the loop so refused rows show again.
					gs.Refresh(true);
				}
				else
				{
					// Other grids get the base delete with no per-row access check.
					result = base.DeleteGridRows(gs);
				}
			}
			return result;
		}
		#endregion

		/// <summary>
		/// Sets what the attachments control allows for this inspection. Nothing changes unless the
		/// application type, inspection type and application status are all non-blank after
		/// trimming.
		/// </summary>
		private Result SetAccessOnAttachmentArea()
		{
			Result result = Result.Success;

			string ApplType = "";
			string InspType = "";
			string ApplStatus = "";

			IInspection oInspection = (IInspection)CompList.GetByID(m_BldgInspection);
			if(oInspection != null)
			{
				ApplType = oInspection.BuildingApplication.ApplicationType.ApplicationType;
				InspType = oInspection.InspectionType.Code;
				ApplStatus = oInspection.BuildingApplication.BuildingApplicationStatus.Code;
			}

			// Check for null or whitespace here
			if(!String.IsNullOrEmpty(ApplType.Trim()) && !String.IsNullOrEmpty(InspType.Trim()) && !String.IsNullOrEmpty(ApplStatus.Trim()))
			{
				bool bHaveViewAccess;
				bool bHaveDeleteAccess;
				bool bHaveAddAccess;

				// Each right needs both the application-type path and the status path. The
				// non-short-circuit & evaluates both HasAccess calls every time.
				bHaveViewAccess =
					CurrentUser.HasAccess("CDR", "Building", "Application Types", ApplType, "Inspection", InspType, "Record Inspection Results", "View Attachments", "View Attachments")
					& CurrentUser.HasAccess("CDR", "Building", "Status Codes", "Inspection", "Record Inspection Results", "View Attachments", "View", "Status", ApplStatus);

				bHaveDeleteAccess =
					CurrentUser.HasAccess("CDR", "Building", "Application Types", ApplType, "Inspection", InspType, "Record Inspection Results", "View Attachments", "Delete")
					& CurrentUser.HasAccess("CDR", "Building", "Status Codes", "Inspection", "Record Inspection Results", "View Attachments", "Delete", "Status", ApplStatus);

				bHaveAddAccess =
					CurrentUser.HasAccess("CDR", "Building", "Application Types", ApplType, "Inspection", InspType, "Record Inspection Results", "View Attachments", "Add")
					& CurrentUser.HasAccess("CDR", "Building", "Status Codes", "Inspection", "Record Inspection Results", "View Attachments", "Add", "Status", ApplStatus);

				// Attachments control
				AttachmentsCtl oAttachmentsCtl = (AttachmentsCtl)this.FindControl(GetDecoratedName("AttachmentsCtl1"));

				if(oAttachmentsCtl != null)
				{
					// On a server-side control, 0 grants an action and -1 denies it.
					oAttachmentsCtl.ViewAccessId = bHaveViewAccess ? 0 : -1;
					oAttachmentsCtl.DeleteAccessId = bHaveDeleteAccess ? 0 : -1;
					oAttachmentsCtl.AddAccessId = bHaveAddAccess ? 0 : -1;
				}
				else
				{
					// When the control is not on the server page, client commands set CanView,
					// CanDelete and CanAdd, then call RefreshButtonAccess so the buttons reflect
					// them.
					result += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("AttachmentsCtl1"), "CanView", bHaveViewAccess));
					result += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("AttachmentsCtl1"), "CanDelete", bHaveDeleteAccess));
					result += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("AttachmentsCtl1"), "CanAdd", bHaveAddAccess));
					result += Page.AddCommand(new CmdInvokeMethod(GetDecoratedName("AttachmentsCtl1"), "RefreshButtonAccess"));
				}
			}

			return result;
		}

		/// <summary>
		/// Same rules as the attachments area, applied to the application details grid.
		/// </summary>
		private Result SetAccessOnApplicationDetailArea()
		{
			Result result = Result.Success;

			string ApplType = "";
			string InspType = "";
			string ApplStatus = "";

			IInspection oInspection = (IInspection)CompList.GetByID(m_BldgInspection);
			if(oInspection != null)
			{
				ApplType = oInspection.BuildingApplication.ApplicationType.ApplicationType;
				InspType = oInspection.InspectionType.Code;
				ApplStatus = oInspection.BuildingApplication.BuildingApplicationStatus.Code;
			}

			// Check for null or whitespace here
			if(!String.IsNullOrEmpty(ApplType.Trim()) && !String.IsNullOrEmpty(InspType.Trim()) && !String.IsNullOrEmpty(ApplStatus.Trim()))
			{
				bool bHaveViewAccess;
				bool bHaveDeleteAccess;
				bool bHaveAddAccess;

				bHaveViewAccess =
					CurrentUser.HasAccess("CDR", "Building", "Application Types", ApplType, "Inspection", InspType, "Record Inspection Results", "View Application Details", "View Application Details")
					& CurrentUser.HasAccess("CDR", "Building", "Status Codes", "Inspection", "Record Inspection Results", "View Application Details", "View", "Status", ApplStatus);

				bHaveDeleteAccess =
					CurrentUser.HasAccess("CDR", "Building", "Application Types", ApplType, "Inspection", InspType, "Record Inspection Results", "View Application Details", "Delete")
					& CurrentUser.HasAccess("CDR", "Building", "Status Codes", "Inspection", "Record Inspection Results", "View Application Details", "Delete", "Status", ApplStatus);

				bHaveAddAccess =
					CurrentUser.HasAccess("CDR", "Building", "Application Types", ApplType, "Inspection", InspType, "Record Inspection Results", "View Application Details", "Add")
					& CurrentUser.HasAccess("CDR", "Building", "Status Codes", "Inspection", "Record Inspection Results", "View Application Details", "Add", "Status", ApplStatus);

				string gridName = "gridApplicationDetails";

				// Application Details control
				Welririx.UI.Web.Controls.Grid oDetailCtl = (Grid)this.FindControl(GetDecoratedName(gridName));

				if(oDetailCtl != null)
				{
					// On a server-side grid, 0 grants an action and -1 denies it.
					oDetailCtl.ViewAccessID = bHaveViewAccess ? 0 : -1;
					oDetailCtl.DeleteAccessID = bHaveDeleteAccess ? 0 : -1;
					oDetailCtl.AddAccessID = bHaveAddAccess ? 0 : -1;
				}
				else
				{
					// Without a server-side grid, the grid state gets the add and delete flags,
					// and view access shows or hides the grid's _Outer wrapper. Nothing is set if
					// no grid state is found.
					GridState gridstate = GetControlValueContaining<GridState>(GetDecoratedName(gridName));
					if(gridstate != null)
					{
						gridstate.CanDelete = bHaveDeleteAccess;
						gridstate.CanAdd = bHaveAddAccess;						
						result += this.ShowControl(GetDecoratedName(gridName) + "_Outer", bHaveViewAccess);
					}

				}
			}

			return result;
		}

		/// <summary>
		/// Same rules as the application details area, applied to the inspection details grid and
		/// its view, add and delete rights.
		/// </summary>
		private Result SetAccessOnInspectionDetailArea()
		{
			Result result = Result.Success;

			string ApplType = "";
			string InspType = "";
			string ApplStatus = "";

			IInspection oInspection = (IInspection)CompList.GetByID(m_BldgInspection);
			if(oInspection != null)
			{
				ApplType = oInspection.BuildingApplication.ApplicationType.ApplicationType;
				InspType = oInspection.InspectionType.Code;
				ApplStatus = oInspection.BuildingApplication.BuildingApplicationStatus.Code;
			}

			// Check for null or whitespace here
			if(!String.IsNullOrEmpty(ApplType.Trim()) && !String.IsNullOrEmpty(InspType.Trim()) && !String.IsNullOrEmpty(ApplStatus.Trim()))
			{
				bool bHaveViewAccess;
				bool bHaveDeleteAccess;
				bool bHaveAddAccess;

				bHaveViewAccess =
					CurrentUser.HasAccess("CDR", "Building", "Application Types", ApplType, "Inspection", InspType, "Record Inspection Results", "View Inspection Details", "View Inspection Details")
					& CurrentUser.HasAccess("CDR", "Building", "Status Codes", "Inspection", "Record Inspection Results", "View Inspection Details", "View", "Status", ApplStatus);

				bHaveDeleteAccess =
					CurrentUser.HasAccess("CDR", "Building", "Application Types", ApplType, "Inspection", InspType, "Record Inspection Results", "View Inspection Details", "Delete")
					& CurrentUser.HasAccess("CDR", "Building", "Status Codes", "Inspection", "Record Inspection Results", "View Inspection Details", "Delete", "Status", ApplStatus);

				bHaveAddAccess =
					CurrentUser.HasAccess("CDR", "Building", "Application Types", ApplType, "Inspection", InspType, "Record Inspection Results", "View Inspection Details", "Add")
					& CurrentUser.HasAccess("CDR", "Building", "Status Codes", "Inspection", "Record Inspection Results", "View Inspection Details", "Add", "Status", ApplStatus);

				string gridName = "gridInspectionDetails";

				// Inspection Details control
				Welririx.UI.Web.Controls.Grid oDetailCtl = (Grid)this.FindControl(GetDecoratedName(gridName));

				if(oDetailCtl != null)
				{
					oDetailCtl.ViewAccessID = bHaveViewAccess ? 0 : -1;
					oDetailCtl.DeleteAccessID = bHaveDeleteAccess ? 0 : -1;
					oDetailCtl.AddAccessID = bHaveAddAccess ? 0 : -1;
				}
				else
				{
					GridState gridstate = GetControlValueContaining<GridState>(GetDecoratedName(gridName));
					if(gridstate != null)
					{
						gridstate.CanDelete = bHaveDeleteAccess;
						gridstate.CanAdd = bHaveAddAccess;						
						result += this.ShowControl(GetDecoratedName(gridName) + "_Outer", bHaveViewAccess);
					}

				}
			}

			return result;
		}
		/// <summary>
		/// Check for Access on tab panes for conditions, log, code violations, results parameters
		/// </summary>
		/// <returns></returns>
		private Result SetAccessFromInspectionType(bool cameFromNextPrevious)
		{
			// Computes tab visibility and save-button state for the current inspection. Unlike the
			// area methods, it takes the application type from the inspection type.
			Result result = Result.Success;

			IInspection oInspection = (IInspection) CompList.GetByID(m_BldgInspection);
			if(oInspection != null)
			{
				string sApplicationType = oInspection.InspectionType.ApplicationType.ApplicationType;
				string sInspectionType = oInspection.InspectionType.Code;

				// The save right needs both this type path and the View right for the
				// application's current status code.
				string sRecordResultAccPath = "CDR/Building/Application Types/" + sApplicationType + "/Inspection/" + sInspectionType + "/Record Inspection Results/Record Inspection Results";
				string sStatusAccPath = "CDR/Building/Status Codes/Inspection/Record Inspection Results/View/Status/" + oInspection.BuildingApplication.BuildingApplicationStatus.Code;

				// Tab access is recalculated only when the application/inspection type pair
				// changes.
				if(this.CurrentInspType==null || CurrentInspType != sApplicationType + "/" + sInspectionType )
				{
					CurrentInspType = sApplicationType + "/" + sInspectionType;
					
					result += SetAccessOnTabPanes(sApplicationType, sInspectionType, oInspection);

					bool bDisable = !CurrentUser.HaveAccRight(sRecordResultAccPath, sStatusAccPath);
					// Save buttons are disabled when the user lacks the record-result right, and
					// this call's Result is not combined.
					DisableSaveButton(bDisable);
				}
				else if (cameFromNextPrevious)
				{
					// Same type reached by next or previous keeps the tab settings; the save
					// buttons follow the rights for the new inspection's application status.
					DisableSaveButton(!CurrentUser.HaveAccRight(sRecordResultAccPath, sStatusAccPath));
				}
			}
			return result;
		}

		private Result SetAccessOnTabSwap()
		{
			Result result = Result.Success;
			return result;
		}

		private Result SetAccessGridItems(string apType, string inspType)
		{
			Result result = Result.Success;
			return result;
		}
		
		private Result SetAccessGridItemsInOnLoad(string apType, string inspType)
		{
			Result result = Result.Success;
			return result;
		}

		/// <summary>
		/// Shows or hides six tabs of tpResultInfo. Each tab needs its View right under the type
		/// path and the matching View right for the application's current status code.
		/// </summary>
		private Result SetAccessOnTabPanes(string apType, string inspType, IInspection oInspection)
		{
			Result result = Result.Success;
			
			//Build tabpane access path
			bool bHasAccess;
			// Example base path for type Residential and inspection Final:
			// CDR/Building/Application Types/Residential/Inspection/Final/Record Inspection
			// Results/.
			string sTabAccPathBase = "CDR/Building/Application Types/" + apType + "/Inspection/" + inspType + "/Record Inspection Results/";

			//Inspecton Details Tab
			bHasAccess = CurrentUser.HaveAccRight(sTabAccPathBase + "View Inspection Details/View Inspection Details",
				"CDR/Building/Status Codes/Inspection/Record Inspection Results/View Inspection Details/View/Status/" + oInspection.BuildingApplication.BuildingApplicationStatus.Code);
			// tpgApplViewer9 is the Inspection Details tab. It is hidden when either right is
			// missing.
			result += Page.AddCommand(new CmdShowTab("tpResultInfo", "tpgApplViewer9", bHasAccess));

			//Application Details Tab
			bHasAccess = CurrentUser.HaveAccRight(sTabAccPathBase + "View Application Details/View Application Details",
				"CDR/Building/Status Codes/Inspection/Record Inspection Results/View Application Details/View/Status/" + oInspection.BuildingApplication.BuildingApplicationStatus.Code);
			// tpgApplViewer8 is the Application Details tab, checked the same way.
			result += Page.AddCommand(new CmdShowTab("tpResultInfo", "tpgApplViewer8", bHasAccess));

			//Attachments Tab
			bHasAccess = CurrentUser.HaveAccRight(sTabAccPathBase + "View Attachments/View Attachments",
				"CDR/Building/Status Codes/Inspection/Record Inspection Results/View Attachments/View/Status/" + oInspection.BuildingApplication.BuildingApplicationStatus.Code);
			// Attachments tab visibility, checked the same way.
			result += Page.AddCommand(new CmdShowTab("tpResultInfo", "tpgAttachments", bHasAccess));

			//Conditions Tab
			bHasAccess = CurrentUser.HaveAccRight(sTabAccPathBase + "View Conditions/View Conditions",
				"CDR/Building/Status Codes/Inspection/Record Inspection Results/View Conditions/View Conditions/View/Status/" + oInspection.BuildingApplication.BuildingApplicationStatus.Code);
			// The Conditions, Log and Code Violations status paths repeat the tab name before
			// View, unlike the three tabs above.
			result += Page.AddCommand(new CmdShowTab("tpResultInfo", "tpgConditions", bHasAccess));

			//Log Tab
			bHasAccess = CurrentUser.HaveAccRight(sTabAccPathBase + "View Log/View Log",
				"CDR/Building/Status Codes/Inspection/Record Inspection Results/View Log/View Log/View/Status/" + oInspection.BuildingApplication.BuildingApplicationStatus.Code);
			result += Page.AddCommand(new CmdShowTab("tpResultInfo", "tpgLog", bHasAccess));

			//Code Violations Tab
			bHasAccess = CurrentUser.HaveAccRight(sTabAccPathBase + "View Code Violations/View Code Violations",
				"CDR/Building/Status Codes/Inspection/Record Inspection Results/View Code Violations/View Code Violations/View/Status/" + oInspection.BuildingApplication.BuildingApplicationStatus.Code);
			// Each CmdShowTab result is combined, so the method returns the combined outcome of
			// all six commands.
			result += Page.AddCommand(new CmdShowTab("tpResultInfo", "tpgCodeViolations", bHasAccess));

			return result;
		}

		#endregion

		#endregion
	}
}
