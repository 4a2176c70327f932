/*
 * Shows one building application inspection in a tabbed InfoViewer page. Its tabs, detail grids,
 * attachments and action menu are gated by two checks: an access path built from application type
 * and inspection type, and a status code path for the application's current status.
 * SetDefaultValues registers the inspection and template setup components, and the InitView
 * overloads load an inspection by key and open the page. InitialLoad and the next/previous
 * handlers reapply access and milestone constraints to each record. Popups and child applets call
 * back into handlers that refresh grids or write a chosen value to the control recorded under
 * SessionPopupSource.
 */
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Core.Search;
using Welririx.Property;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using System;
using System.Collections;
using System.Web.UI;
using System.Collections.Generic;
using Welririx.AssetManagement;

namespace Welririx.CDR.Building
{
   /// <summary>
   /// This applet is a building application inspection viewer.
   /// </summary>
   public class BldgInspectionViewerApplet : InfoViewerApplet
   {

      /// <summary>
      /// Moniker of the popup that OnAddInspectionDetail opens. Its selection comes back through
      /// OnInspectionDetailPopupClosed as the third callback value.
      /// </summary>
      private const string InspectionDetailsPopupAppletMoniker = "Welririx.CDR.Building.BldgInspectionDetailsPopupApplet";
      /// <summary>
      /// Component moniker for inspection details. DeleteGridRows creates one per deleted key to
      /// check access, and OnInspectionDetailPopupClosed creates one to add a new detail.
      /// </summary>
      private const string InspectionDetailMoniker = "Welririx.CDR.Building.InspectionDetail";
      /// <summary>
      /// Serves two roles: it is the CompList ID of the inspection component that every handler
      /// fetches, and it is the literal segment placed in the access paths given to HasAccess.
      /// </summary>
      private const string m_INSP = "Inspection";
      /// <summary>
      /// CompList ID of the template setup component added in SetDefaultValues. The parameterless
      /// InitView and the InitView(params) fallback open the page only when this component is
      /// registered.
      /// </summary>
      private const string m_TMPL = "TemplateSetup";
      /// <summary>
      /// Server license name that HasAsset checks together with the template's ShowAsset flag.
      /// </summary>
      private const string m_Asset = "Asset Management";
      /// <summary>
      /// Localized string key for the message OnRecordResult shows when no history rows are
      /// selected.
      /// </summary>
      private const string NoSelectedInspectionsLocalizedKey = "NoSelectedInspections";
      /// <summary>
      /// Substring used to locate the history grid's GridState among the control values, so a
      /// decorated control name still matches.
      /// </summary>
      private const string HistoryGridKey = "historyGrid";

      #region Protected Properties

      /// <summary>
      /// Session key under which popup launchers store VContext.SourceID before opening a popup, so
      /// PopupClosed knows which control receives the selected value. For an instance ID of 42 the
      /// key is "42_SOURCE". CleanUpStateSettings removes the entry.
      /// </summary>
      protected string SessionPopupSource
      {
         get
         {
            //include the context instance ID to ensure uniqueness
            return VContext.InstanceId + "_SOURCE";
         }
      }

      /// <summary>
      /// Cached flag that decides whether the asset field is shown. On first read it loads the
      /// Building template setup and stores true only when ShowAsset is set and the user holds the
      /// asset management license. Later reads return the stored value until CleanUpStateSettings
      /// clears it. The setter overwrites the cache directly and skips both checks.
      /// </summary>
      protected bool HasAsset
      {
         get
         {
            // A missing state value means not yet computed. A stored false is returned from state
            // and does not trigger another template load.
            if (GetStateValue("HasAsset") == null)
            {
               Result hasAssetResult = Result.Success;
               // A fresh template setup component is used here, separate from the one registered
               // in CompList under m_TMPL.
               ITemplateSetup templateSetup = this.NewComponent<ITemplateSetup>();
               templateSetup.CDRProductFamily = CDRProductFamily.Building;

               hasAssetResult = templateSetup.LoadByKey();
               // Both conditions must hold. The && skips the license check when the template does
               // not show assets.
               bool hasAsset = templateSetup.ShowAsset && CurrentUser.HasPurchasedServerLicense(m_Asset);
               SaveStateValue("HasAsset", hasAsset);

               return hasAsset;
            }
            else
            {
               // The unboxing is valid because within this class only bool values are stored under
               // this key, by this getter and by the setter.
               return (bool)GetStateValue("HasAsset");
            }
         }
         set
         {
            SaveStateValue("HasAsset", value);
         }
      }

      /// <summary>
      /// PageURL for this applet.
      /// </summary> 
      protected override string PageUrl
      {
         get
         {
            // This is the same page that InitView opens in a 900 by 636 window.
            return PagePath + "/BldgInspectionViewer.aspx";
         }
      }

      /// <summary>
      /// Application type and Inspection type
      /// </summary>
      protected string CurrentInspType
      {
         // Holds "ApplicationType/InspectionCode", for example "Residential/FRM". It is written by
         // SetAccessFromInspectionType and by the next/previous handlers, read by BaseAccessPath,
         // and cleared in CleanUpStateSettings.
         get { return (string)GetStateValue("CurrentInspType"); }
         set { SaveStateValue("CurrentInspType", value); }
      }

      /// <summary>
      /// Used to for access check in CDRApplet.
      /// Check Attachmentsctl and AppInfoCtl
      /// </summary>
      public string BaseAccessPath
      {
         get
         {
            // Returns null until an inspection type has been recorded, for example before the
            // first InitialLoad.
            if (CurrentInspType != null)
            {
               // Every assignment in this class joins two parts with '/', so index 1 exists.
               // "Residential/FRM" yields "CDR/Building/Application
               // Types/Residential/Inspection/FRM/View Inspection/", the same prefix
               // SetAccessOnTabPanes builds.
               string csAppType = CurrentInspType.Split('/')[0];
               string csInspType = CurrentInspType.Split('/')[1];

               return "CDR/Building/Application Types/" + csAppType + "/Inspection/" + csInspType + "/View Inspection/";
            }
            return null;
         }
      }

      public string AccessType
      {
         get
         {
            return "InspectionViewer";
         }
      }
      #endregion Properties

      #region Public Methods

      /// <summary>
      /// This method is invoked by the platform when the Info Viewer applet is the current applet 
      /// and the Edit button on the Info Viewer toolbar is clicked.
      /// (The toolbar button is enabled by setting EditEnabled to true in OnPreRender.)
      /// You can open an Edit applet and exit the Info Viewer.
      /// </summary>
      /// <param name="editID">Edit applet moniker machine (not localized).</param>
      /// <returns>Result</returns>
      public override Result InfoEditButtonClicked(string editID)
      {
         // Edit is allowed only when the user passes both the application type path check and the
         // status code path check. Otherwise a localized message box is returned instead of
         // opening the edit applet.
         Result result = Result.Success;

         // The inspection must already be registered and loaded. Its application type, inspection
         // type code and status code build the two paths below.
         IInspection oInspection = (IInspection)CompList.GetByID(m_INSP);

         bool hasAccess = true;
         // Segments for the type check: CDR/Building/Application Types/<application
         // type>/Inspection/<inspection code>/View Inspection/Update.
         string[] accessAppType = new string[] {"CDR", "Building", "Application Types", 
                                             oInspection.BuildingApplication.ApplicationType.ApplicationType,
                                             m_INSP,
                                             oInspection.InspectionType.Code,
                                             "View Inspection",
                                             "Update"
                                            };

         // Segments for the status check: CDR/Building/Status Codes/Inspection/View
         // Inspection/Update/Status/<status code of the building application>.
         string[] accessAppStatusCode = new string[] {"CDR", "Building", "Status Codes", 
                                                   m_INSP,
                                                   "View Inspection",
                                                   "Update",
                                                   "Status",
                                                   oInspection.BuildingApplication.BuildingApplicationStatus.Code
                                                  };

         hasAccess = CurrentUser.HasAccess(accessAppType);
         // The && skips the status check when the type check has already failed.
         hasAccess = hasAccess && CurrentUser.HasAccess(accessAppStatusCode);

         if (hasAccess)
         {
            // The base class opens the edit applet identified by editID.
            result = base.InfoEditButtonClicked(editID);
         }
         else
         {
            string noEditAccessKey = "NoEditAccess";
            // The message text comes from the localized resource key NoEditAccess, and the message
            // box result becomes the return value.
            string noEditAccess = LoadLocalString(noEditAccessKey);
            result = OpenMessageBox(noEditAccess);
         }

         return result;
      }

      #endregion Public Methods

      #region Protected Methods

      /// <summary>
      /// Clean up the state information.
      /// </summary>
      protected override void CleanUpStateSettings()
      {
         // Base state is cleared first, then every state key this applet adds. A reused instance
         // therefore carries no old inspection type, zoom mode, status grid flag or cached asset
         // flag into the next view.
         base.CleanUpStateSettings();

         ClearStateValue("CurrentInspType");
         ClearStateValue("InOriginalInitialLoad");

         ClearStateValue("IsZoomView");
         ClearStateValue("IsCheckStatusGrid");

         // Removing the stored popup source means a later PopupClosed finds no source and writes
         // nothing.
         VContext.Session.Remove(SessionPopupSource);

         // Clearing this key forces HasAsset to recheck the template and the license on its next
         // read.
         ClearStateValue("HasAsset");
      }

      #region InitalLoad and Next/Prev methods

      /// <summary>
      /// This function will be called when the building application inspection viewer is 
      /// selected.
      /// This method is NOT called on next/previous.
      /// 
      /// Load all the TabPages assigned to this applet in the .ascx
      /// Setup the access problem for the applet.
      /// </summary>
      protected override Result InitialLoad()
      {
         // Runs when the viewer opens, not on next/previous. It wires this applet's tabs in
         // tpInspApplInfo and loads the site, code violation and log controls up front. It then
         // applies tab and action access and lets the base class load. Finally it hides Next and
         // Previous when the view was opened from the inspection status grid.
         Result result = Result.Success;

         // The page is expected to be a BldgInspectionViewer, because the tab pane lookup below
         // depends on it.
         BldgInspectionViewer oPage = VContext.Page as BldgInspectionViewer;

         // While this flag is set, InitialLoad(string) skips SetAccessOnTabSwap. The flag is
         // cleared before base.InitialLoad runs, so calls made from the base load proceed
         // normally.
         SaveStateValue("InOriginalInitialLoad", true);

         // The pane's child controls are read as TabPage instances, and the Moniker check relies
         // on each child being one.
         TabPane oInspInfo = (TabPane)oPage.FindControl("tpInspApplInfo");
         // Only tabs whose Moniker names this applet are handled. Each gets this instance's ID so
         // its content events route here, and its Method value picks the user control to load.
         foreach (Control oControl in oInspInfo.Controls)
         {
            TabPage oTab = oControl as TabPage;
            if (oTab.Moniker == "Welririx.CDR.Building.BldgInspectionViewerApplet")
            {
               oTab.AppletId = VContext.InstanceId;
               // Only these three Method values are loaded here. Tabs with other Method values are
               // filled by the matching Rule_swp method instead.
               switch (oTab.Method)
               {
                  case "Rule_swpSite":
                     result = oTab.LoadContent(PagePath + "/BldgInspViewerSiteTab.ascx");

                     // The asset box lives inside the site tab control, so it can only be found
                     // after LoadContent. It is hidden when assets are not enabled for this user
                     // and template.
                     if (!HasAsset)
                     {
                        EditBox ebAsset = FindControl<EditBox>(GetDecoratedName("ebAsset"));
                        if (ebAsset != null)
                        {
                           ebAsset.Visible = false;
                        }
                     }

                     // Applies the milestone's site information constraint to the site fields that
                     // were just loaded.
                     result += InitialLoadCheckConstraints("BldgInspViewerSiteTab");
                     break;
                  case "Rule_swpCodeViol":
                     result = oTab.LoadContent(PagePath + "/BldgInspRecResultsTabCodeViols.ascx");
                     break;
                  case "Rule_swpLog":
                     result = oTab.LoadContent(PagePath + "/BldgInspRecResultsTabLog.ascx");
                     break;
               }
            }
         }

         // Records CurrentInspType and queues the tab visibility and action menu commands for the
         // loaded inspection.
         result += SetAccessFromInspectionType();
         ClearStateValue("InOriginalInitialLoad");

         // The base load is merged into result with +=. The Next/Previous step below runs only if
         // the overall result is still a success.
         result += base.InitialLoad();

         // IsCheckStatusGrid is set by InitView(int) when the source control ID contains
         // "gInspStatus". When it is true, Next and Previous are hidden for this view. The flag is
         // cleared after use, but only on a successful load; after a failed load it stays for the
         // next one.
         if (result.IsSuccess && GetStateValue("IsCheckStatusGrid") != null)
         {
            if ((bool)GetStateValue("IsCheckStatusGrid"))
            {
               // FindControl may return null when the buttons are not on the page, so each button
               // is checked separately.
               Button btNext = (Button)FindControl("btNext");
               Button btPrevious = (Button)FindControl("btPrevious");

               if (btNext != null)
               {
                  btNext.Visible = false;
               }

               if (btPrevious != null)
               {
                  btPrevious.Visible = false;
               }
            }
            ClearStateValue("IsCheckStatusGrid");
         }

         return result;
      }

      /// <summary>
      /// This function will be called when next/previous is selected. May not be invoked by the client.
      /// </summary>
      protected override Result InitialLoad(string id)
      {
         // Next/previous path: the base class loads the record identified by id, then
         // SetAccessOnTabSwap runs unless the original InitialLoad is still in progress.
         Result result = Result.Success;

         result += base.InitialLoad(id);
         if (GetStateValue("InOriginalInitialLoad") == null)
         {
            result += SetAccessOnTabSwap();
         }

         return result;
      }
      #endregion InitalLoad and Next/Prev methods

      #region CDR Touches methods
      /// <summary>
      /// This method is invoked during the CDR Touch process. It opens a page for the
      /// applet and allows setup of the functionality without stepping through the various
      /// tabs.
      /// </summary>
      /// <returns></returns>
      public override Result InitView()
      {
         // Opens the viewer page without loading a record. IsZoomView defaults to false only when
         // it is unset, so a zoom choice saved by InitView(params) before this call survives.
         Result result = Result.Success;

         if (GetStateValue("IsZoomView") == null)
         {
            SaveStateValue("IsZoomView", false);
         }

         // The window opens only when SetDefaultValues managed to register the template setup.
         // Otherwise Success is returned and nothing opens.
         ITemplateSetup oSetup = (ITemplateSetup)CompList.GetByID(m_TMPL);
         if (oSetup != null)
         {
            // Opens the same page as PageUrl in a window sized 900 by 636.
            result = OpenWindow(PagePath + "/BldgInspectionViewer.aspx", 900, 636);
         }

         return result;
      }


      /// <summary>
      /// This method is invoked during the CDR Touch process. Must open the applet with information
      /// already populated inside.
      /// </summary>
      /// <param name="key">Building Application Inspection Key</param>
      /// <returns>Result.Success</returns>
      public override Result InitView(object key)
      {
         // After UnwrapArray, Convert.ToInt32 turns a boxed int or a numeric string such as "1502"
         // into 1502. A non-numeric string throws FormatException.
         key = UnwrapArray(key);
         return InitView(Convert.ToInt32(key));
      }

      /// <summary>
      /// This method is invoked during the CDR Touch process. Must open the applet with information
      /// already populated inside.
      /// </summary>
      /// <param name="nAPBldgInspKey">Building Application Inspection Key</param>
      /// <returns>Result.Success</returns>
      public Result InitView(int nAPBldgInspKey)
      {
         // Registers the key with the info viewer and loads the inspection component by that key.
         // It then opens the page through InitView(), and finally flags a status-grid origin for
         // InitialLoad.
         Result result = Result.Success;

         // InitInfoViewer receives the key together with the CompList ID of the component it
         // belongs to.
         InitInfoViewer(nAPBldgInspKey, m_INSP);
         IComponent oInspection = CompList.GetByID(m_INSP);
         // The key is set on the component already registered by SetDefaultValues; no new
         // inspection component is created here.
         oInspection.PrimaryKey = nAPBldgInspKey;
         oInspection.LoadByKey();

         result = InitView();

         // A source control ID containing "gInspStatus" marks the view as opened from the
         // inspection status grid. InitialLoad reads this flag, hides Next and Previous, and
         // clears it.
         if (VContext.SourceID != null && VContext.SourceID.Contains("gInspStatus"))
         {
            SaveStateValue("IsCheckStatusGrid", true);
         }

         return result;
      }

      /// <summary>
      /// This method is used in ToShow.ascx file. 
      /// - Used to Initialize the Inspection Viewer
      /// - Sets the zoom view if passed in to parameter array
      /// 
      /// val:
      ///    - null or 0: Will open the InspectionViewer window
      ///    - 1:    Will initialize InspectionViewer
      ///    - 2:    Will initialize InspectionViewer and set ZoomView state
      /// </summary>
      public Result InitView(params object[] val)
      {
         // Dispatches by argument count. One value is a key; two values are a key plus a bool zoom
         // flag; zero or more than two fall back to opening the page without a record. A null
         // array goes to the parameterless InitView. Example: InitView("2710", true) parses 2710,
         // saves IsZoomView as true and calls InitView(int).
         Result rsCT = Result.Success;

         if (val != null)
         {
            //0 or > 2 should not happen.
            if (val.Length == 0 || val.Length > 2)
            {
               // This branch repeats InitView(): it defaults IsZoomView and opens the page only
               // when the template setup is registered.
               ITemplateSetup oSetup = (ITemplateSetup)CompList.GetByID(m_TMPL);
               if (oSetup != null)
               {
                  if (GetStateValue("IsZoomView") == null)
                  {
                     SaveStateValue("IsZoomView", false);
                  }
                  rsCT = OpenWindow(PagePath + "/BldgInspectionViewer.aspx", 900, 636);
               }
            }
            else
            {
               int inspKey = 0;
               // ParseKey accepts either a string, which is parsed, or a boxed int.
               inspKey = ParseKey(val[0]);

               if (val.Length == 2)
               {
                  // The second value must be a boxed bool, or the cast throws. The stored flag
                  // later decides whether OnInspRecordResults opens the result applet in zoom
                  // mode.
                  if ((bool)val[1])
                  {
                     SaveStateValue("IsZoomView", true);
                  }
                  else
                  {
                     SaveStateValue("IsZoomView", false);
                  }
               }

               // With a single value IsZoomView is left as it was, and InitView() sets it to false
               // only if it was never saved.
               rsCT = InitView(inspKey);
            }

            return rsCT;
         }

         return InitView();
      }

      #endregion CDR Touches methods

      /// <summary>
      /// Creates all the subcomponents, including: ITemplateSetup.
      /// </summary>
      protected override Result SetDefaultValues()
      {
         // Components are registered only after the base defaults succeed. The inspection is added
         // by moniker under m_INSP without a key; InitView(int) or the next/previous handlers load
         // it later.
         Result oResult = base.SetDefaultValues();
         if (oResult.IsSuccess)
         {
            this.CompList.Add("Welririx.CDR.Building.Inspection", m_INSP);
            // The template setup is created for the current user and keyed by the Building product
            // family.
            ITemplateSetup oComp = (ITemplateSetup)this.NewComponent("Welririx.CDR.TemplateSetup", Context.CurrentUser);
            // If creation fails, m_TMPL stays unregistered and InitView() will not open the page.
            if (oComp != null)
            {
               oComp.PrimaryKey = CDRProductFamily.Building;
               // The template is loaded before it is added, so readers of m_TMPL get a populated
               // component.
               oComp.LoadByKey();
               this.CompList.Add(oComp, m_TMPL);
            }
         }

         return oResult;
      }

      #endregion Protected Methods

      #region Public Methods

      /// <summary>
      /// Called when the 'Skip to Next Record' button is pressed 
      /// on the InfoViewer Applet to load the next record,
      /// </summary>
      public override Result InfoNextButtonClicked(object val, bool windowClosed)
      {
         // Steps run in order, and each runs only if everything before it succeeded. First the
         // next inspection is loaded and the base class moves to it. Then tab and action access is
         // reapplied and constraint commands are queued for the new milestone. Last, access is
         // reset for attachments, application details and inspection details.
         Result result = Result.Success;

         // A string val skips the reload and goes straight to the base class. Any other val must
         // be a boxed int key, or the cast throws.
         if (result.IsSuccess && !(val is string))
         {
            IInspection oInspection = (IInspection)CompList.GetByID(m_INSP);
            if (oInspection != null)
            {
               oInspection.InspectionKey = (int)val;
               result = oInspection.LoadByKey();

               // Recorded before the base call. SetAccessFromInspectionType writes the same value
               // again after it.
               CurrentInspType = oInspection.InspectionType.ApplicationType.ApplicationType + "/" + oInspection.InspectionType.Code;
            }
         }

         if (result.IsSuccess)
         {
            result = base.InfoNextButtonClicked(val, windowClosed);
         }

         if (result.IsSuccess)
         {
            result += SetAccessFromInspectionType();
         }

         //If constraints were set, must make sure that hidden fields are set correctly
         //based on constraints for current milestone.
         if (result.IsSuccess)
         {
            // Assignment replaces the accumulated result, and the later steps run only if this
            // constraint pass succeeded.
            result = InfoNextPrevCheckConstraints();
         }

         if (result.IsSuccess)
         {
            // Attachment access falls back to queued client commands when the control is not on
            // the server page. The Result of this call is not consulted.
            SetAccessOnAttachmentArea();
         }

         if (result.IsSuccess)
         {
            // The two detail grid areas get view, add and delete rights for the new record's type
            // and status.
            result = SetAccessOnApplicationDetailArea();
         }

         if (result.IsSuccess)
         {
            result = SetAccessOnInspectionDetailArea();
         }

         return result;
      }

      /// <summary>
      ///  * Called when the 'Skip to Previous Record' button is pressed
      /// on the InfoViewer Applet to load the previous record,
      /// </summary>
      public override Result InfoPreviousButtonClicked(object val, bool windowClosed)
      {
         // Mirrors InfoNextButtonClicked step for step, with the base previous-record call in
         // place of the next-record call. The two methods have to change together to keep next and
         // previous consistent.
         Result result = Result.Success;

         if (result.IsSuccess && !(val is string))
         {
            IInspection oInspection = (IInspection)CompList.GetByID(m_INSP);
            if (oInspection != null)
            {
               // val must be a boxed int key here; string values bypass the reload.
               oInspection.InspectionKey = (int)val;
               result = oInspection.LoadByKey();

               CurrentInspType = oInspection.InspectionType.ApplicationType.ApplicationType + "/" + oInspection.InspectionType.Code;
            }
         }

         if (result.IsSuccess)
         {
            result = base.InfoPreviousButtonClicked(val, windowClosed);
         }

         if (result.IsSuccess)
         {
            result += SetAccessFromInspectionType();
         }

         //If constraints were set, must make sure that hidden fields are set correctly
         //based on constraints for current milestone.
         if (result.IsSuccess)
         {
            // Rechecks which fields the new record's milestone hides, using queued client
            // commands.
            result = InfoNextPrevCheckConstraints();
         }

         if (result.IsSuccess)
         {
            SetAccessOnAttachmentArea();
         }

         if (result.IsSuccess)
         {
            result = SetAccessOnApplicationDetailArea();
         }

         if (result.IsSuccess)
         {
            result = SetAccessOnInspectionDetailArea();
         }

         return result;
      }


      #region Rule Methods

      /// <summary>
      /// Updates the inspection record
      /// </summary>
      /// <returns></returns>
      public Result UpdateRule()
      {
         // Saves the inspection. The schedule condition is checked only when ScheduledDateTime
         // differs from the value originally loaded. The update runs only if that check passed or
         // was skipped, and on success a CmdUpdateRecordSuccess command is queued for the page.
         Result result = Result.Success;

         IInspection oInspection = (IInspection)CompList.GetByID(m_INSP);

         if (oInspection != null)
         {
            //ONLY check schedule conditions if the scheduled date has changed
            if( oInspection.ScheduledDateTime != (DateTime)oInspection.GetOriginalDataValue( "ScheduledDateTime" ) )
               result = oInspection.CheckScheduleCondition();

            // A failed schedule check leaves the record unsaved and is returned as the result.
            if (result.IsSuccess)
               result += oInspection.Update();
         }

         if (result.IsSuccess)
            Page.AddCommand(new CmdUpdateRecordSuccess());

         return result;
      }

      /// <summary>
      /// Opens the parcel viewer.
      /// </summary>
      public Result OnParcelInfoViewer()
      {
         // Opens the parcel viewer for the application's parcel, loading the inspection first if
         // it is not loaded. Parcel keys of 1 or below open nothing, and Success is returned.
         Result result = Result.Success;

         IInspection oInspection = (IInspection)CompList.GetByID(m_INSP);
         if (oInspection != null)
         {
            if (!oInspection.IsLoaded)
            {
               oInspection.LoadByKey();
            }
            // The key is kept as an object and passed to ParseKey, so it may be a string or a
            // boxed int.
            object parcelKey = oInspection.BuildingApplication.Parcel.ParcelKey;

            if (ParseKey(parcelKey) > 1)
            {
               // Records the launching control under SessionPopupSource before the child applet
               // opens.
               VContext.Session[SessionPopupSource] = VContext.SourceID;
               // No callback delegate is passed; the parcel key is the only argument.
               result = CallChildApplet("Welririx.Property.ParcelViewerApplet", null, parcelKey);
            }
         }

         return result;
      }

      /// <summary>
      /// On inspection detail tab and inspection detail info button clicked, open up the property viewer
      /// </summary>
      public Result OnPropertyInfoViewer()
      {
         // Same pattern as OnParcelInfoViewer, but any property key above 0 opens the property
         // viewer. Key 1 opens it here, while parcel key 1 does not.
         Result result = Result.Success;

         IInspection oInspection = (IInspection)CompList.GetByID(m_INSP);
         if (oInspection != null)
         {
            if (!oInspection.IsLoaded)
            {
               oInspection.LoadByKey();
            }
            object propertyKey = oInspection.BuildingApplication.Property.PropertyKey;

            if (ParseKey(propertyKey) > 0)
            {
               VContext.Session[SessionPopupSource] = VContext.SourceID;
               result = CallChildApplet("Welririx.Property.PropertyViewerApplet", null, propertyKey);
            }
         }

         return result;
      }

      /// <summary>
      /// On site tab and address info button clicked, open up the address viewer
      /// </summary>
      public Result OnAddressInfoViewer()
      {
         // Same pattern for the address. The address key is already an int and must exceed 1, and
         // a trailing true is passed to the address viewer.
         Result result = Result.Success;

         IInspection oInspection = (IInspection)CompList.GetByID(m_INSP);
         if (oInspection != null)
         {
            if (!oInspection.IsLoaded)
            {
               oInspection.LoadByKey();
            }
            int addressKey = oInspection.BuildingApplication.Address.AddressKey;

            if (addressKey > 1)
            {
               VContext.Session[SessionPopupSource] = VContext.SourceID;
               result = CallChildApplet("Welririx.Property.AddressViewerApplet", null, addressKey, true);
            }
         }

         return result;
      }

      /// <summary>
      /// Converts a key from a string or a boxed int: "88" parses to 88 and a boxed 88 unboxes to
      /// 88. A non-numeric string throws FormatException, and a null key throws
      /// NullReferenceException at GetType. A boxed long or decimal throws InvalidCastException.
      /// </summary>
      private static int ParseKey( object key )
      {
         int keyAsInt;

         if( key.GetType() == typeof( string ) )
            keyAsInt = int.Parse( (string)key );
         else if( key.GetType() == typeof( int ) )
            keyAsInt = (int)key;
         else
            keyAsInt = (int)key;

         return keyAsInt;
      }

      /// <summary>
      /// Calls the 'BldgInspectionRecordResultApplet' child applet
      /// </summary>
      public Result OnInspRecordResults()
      {
         // Opens the record results applet for the loaded inspection, with ReloadInfoViewer as the
         // callback that refreshes this view afterwards. Inspection keys of 1 or below do nothing.
         Result result = Result.Success;

         IInspection oInspection = (IInspection)CompList.GetByID(m_INSP);

         if (oInspection != null && oInspection.InspectionKey > 1)
         {
            // Unboxing needs IsZoomView in state. Every InitView path saves it through InitView(),
            // and CleanUpStateSettings removes it.
            bool isZoomView = (bool)GetStateValue("IsZoomView");
            if (isZoomView)
            {
               // In zoom view an extra true argument is passed to the child applet; otherwise only
               // the key is passed.
               CallChildApplet("Welririx.CDR.Building.BldgInspectionRecordResultApplet", new EventDelegate(this.ReloadInfoViewer), oInspection.InspectionKey, true);
            }
            else
            {
               CallChildApplet("Welririx.CDR.Building.BldgInspectionRecordResultApplet", new EventDelegate(this.ReloadInfoViewer), oInspection.InspectionKey);
            }
         }

         return result;
      }

      /// <summary>
      /// On the record result applet, if result saved OK, refreshes the UI
      /// </summary>
      public Result ReloadInfoViewer(params object[] val)
      {
         // Callback after results are recorded. It reloads the registered inspection's child
         // collections, then loads a second copy of the inspection and copies its header fields
         // onto the registered instance. That instance stays in CompList with the collections just
         // reloaded. On success it refreshes grid states and the code violation grid, and it
         // always ends with OnRecordResultCallback(val).
         Result resCT = Result.Success;
         IInspection oInspectionOrg = (IInspection)CompList.GetByID(m_INSP);
         IInspection oInspection = (IInspection)NewComponent("Welririx.CDR.Building.Inspection");

         if (oInspectionOrg != null && oInspection != null)
         {
            // Keys of 1 or below skip all reloading and leave resCT a success, so the grid refresh
            // below still runs.
            if (oInspectionOrg.InspectionKey > 1)
            {
               // Each collection loads only if the previous ones succeeded, in this order:
               // application details, inspection details, attachments, code violations, then the
               // log.
               resCT = oInspectionOrg.BuildingApplication.ApplicationDetails.Load();
               if (resCT.IsSuccess)
               {
                  resCT += oInspectionOrg.InspectionDetails.Load();
               }
               if (resCT.IsSuccess)
               {
                  resCT += oInspectionOrg.InspectionAttachments.Load();
               }
               if (resCT.IsSuccess)
               {
                  resCT += oInspectionOrg.InspectionCodeViolations.Load();
               }
               if (resCT.IsSuccess)
               {
                  resCT += oInspectionOrg.Log.Load();
               }

               //Get Inspection and update
               oInspection.InspectionKey = oInspectionOrg.InspectionKey;

               // The fresh copy's load result is kept apart from resCT. A failed load leaves the
               // fields unchanged without failing the callback.
               Result tempResult = oInspection.LoadByKey();

               if (tempResult.IsSuccess)
               {
                  // Only these fields are copied; anything else on the registered inspection keeps
                  // its in-memory value.
                  oInspectionOrg.InspectedBy = oInspection.InspectedBy;
                  oInspectionOrg.StartDateTime = oInspection.StartDateTime;
                  oInspectionOrg.CompletedDateTime = oInspection.CompletedDateTime;
                  oInspectionOrg.InspectionResult = oInspection.InspectionResult;
                  oInspectionOrg.ResultDateTime = oInspection.ResultDateTime;
                  oInspectionOrg.ResultBy = oInspection.ResultBy;
                  oInspectionOrg.InspectionHours = oInspection.InspectionHours;
                  oInspectionOrg.OdometerStart = oInspection.OdometerStart;
                  oInspectionOrg.OdometerStop = oInspection.OdometerStop;
                  oInspectionOrg.SameTripInspection = oInspection.SameTripInspection;
                  oInspectionOrg.Comments = oInspection.Comments;
                  oInspectionOrg.InspectionStatus = oInspection.InspectionStatus;
                  oInspectionOrg.AssignedTo = oInspection.AssignedTo;
                  oInspectionOrg.IsAssigned = oInspection.IsAssigned;
                  oInspectionOrg.ScheduledBy = oInspection.ScheduledBy;
                  oInspectionOrg.ScheduledDateTime = oInspection.ScheduledDateTime;
                  oInspectionOrg.TimePreference = oInspection.TimePreference;
                  oInspectionOrg.LastModifiedDateTime = oInspection.LastModifiedDateTime;
               }
            }
         }

         if (resCT.IsSuccess)
         {
            UpdateGridStates();
            ReloadInspCodeViolationsGrid();
         }

         // Always called, even after a failure, and its result is merged in. It reloads the
         // application's inspections only when val[0] converts to true.
         resCT += OnRecordResultCallback(val);

         return resCT;
      }

      /// <summary>
      /// When inspection results are saved, refresh the Inspection Code Violations Grids
      /// </summary>
      public Result ReloadInspCodeViolationsGrid()
      {
         // Asks each child applet with the code violation grid moniker to run its
         // ReloadInspectionsGrid handler. Each child is addressed by its own applet ID through a
         // new VisualContext that shares this instance's page. With no such child the result is
         // Success.
         Result rsCT = Result.Success;

         foreach (VisualDelegate dtLevel in ChildDelegates)
         {
            if (dtLevel.Moniker.Equals("Welririx.CDR.Building.BldgInspCodeViolationGridApplet"))
            {
               rsCT += VisualApplet.CallEventProc(new VisualContext(VContext.InstanceId, VContext.Page, null, dtLevel.AppletID, dtLevel.Moniker, null, null), "ReloadInspectionsGrid", null, true);
            }
         }

         return rsCT;
      }

      /// <summary>
      /// On info viewer and Application Viewer button clicked
      /// open up the Application Viewer
      /// </summary>
      public Result OnApplicationViewer()
      {
         // Opens the application viewer for the inspection's building application when its key
         // exceeds 1. No callback is attached, and the child applet's result is not returned.
         Result result = Result.Success;

         IInspection oInspection = (IInspection)CompList.GetByID(m_INSP);

         if (oInspection != null && oInspection.BuildingApplication.BuildingApplicationKey > 1)
         {
            CallChildApplet("Welririx.CDR.Building.BldgApplicationViewerApplet", null, oInspection.BuildingApplication.BuildingApplicationKey);
         }

         return result;
      }

      /// <summary>
      /// The Rule_swp methods fill a tab on demand. keys[0] must be the tab ID as a string, and it
      /// is passed to FillTab along with the source ID and the user control path. This method then
      /// applies application detail grid access, but only if the fill succeeded.
      /// </summary>
      public Result Rule_swpApplicationDetails(params object[] keys)
      {
         Result resCT = Result.Success;

         resCT = FillTab(VContext.SourceID, (string)keys[0], PagePath + "/BldgInspectionApplicationDetails.ascx");

         if (resCT.IsSuccess)
         {
            resCT = SetAccessOnApplicationDetailArea();
         }

         return resCT;
      }

      public Result Rule_swpPermission(params object[] keys)
      {
         Result resCT = Result.Success;

         // Fills the tab with the no-access control; no further access work follows.
         resCT = FillTab(VContext.SourceID, (string)keys[0], PagePath + "/BldgInspectionNoAccessTab.ascx");

         return resCT;
      }

      public Result Rule_swpInspectionDetails(params object[] keys)
      {
         Result resCT = Result.Success;

         // Inspection detail grid access is applied only after a successful fill.
         resCT = FillTab(VContext.SourceID, (string)keys[0], PagePath + "/BldgInspectionDetails.ascx");

         if (resCT.IsSuccess)
         {
            resCT = SetAccessOnInspectionDetailArea();
         }

         return resCT;
      }

      public Result Rule_swpInsp(params object[] keys)
      {
         Result resCT = Result.Success;

         // Fills the inspection tab with no further setup.
         resCT = FillTab(VContext.SourceID, (string)keys[0], PagePath + "/BldgInspViewerInspectionTab.ascx");

         return resCT;
      }

      public Result Rule_swpInfo(params object[] keys)
      {
         Result resCT = Result.Success;

         resCT = FillTab(VContext.SourceID, (string)keys[0], PagePath + "/BldgInspViewerInfoTab.ascx");
         // Info tab constraints are merged with += and run even when the fill failed. The
         // constraint check skips any field box it cannot find.
         resCT += InitialLoadCheckConstraints("BldgInspViewerInfoTab");

         return resCT;
      }

      public Result Rule_swpResults(params object[] keys)
      {
         Result resCT = Result.Success;

         // Fills the results tab with no further setup.
         resCT = FillTab(VContext.SourceID, (string)keys[0], PagePath + "/BldgInspViewerResultsTab.ascx");

         return resCT;
      }

      public Result Rule_swpAttachments(params object[] keys)
      {
         Result resCT = Result.Success;

         resCT = FillTab(VContext.SourceID, (string)keys[0], PagePath + "/BldgInspViewerAttachmentsTab.ascx");

         if (resCT.IsSuccess)
         {
            // Attachment access runs only after a successful fill, and its Result is not merged.
            SetAccessOnAttachmentArea();
         }

         return resCT;
      }

      public Result Rule_swpHistory(params object[] keys)
      {
         Result resCT = Result.Success;

         // After filling, the record results link is shown only when the user has Record Results
         // rights under View History on both the application type path and the status code path.
         // This check runs even when the fill failed.
         resCT = FillTab(VContext.SourceID, (string)keys[0], PagePath + "/BldgInspectionHistory.ascx");

         // The inspection must be registered. Its inspection type code, application type and
         // status code feed the two access checks.
         IInspection oInspection = CompList.GetById<IInspection>(m_INSP);
         string inspType = oInspection.InspectionType.Code;
         string apType = oInspection.BuildingApplication.ApplicationType.ApplicationType;
         bool hasAccess = CurrentUser.HasAccess("CDR", "Building", "Application Types", apType, m_INSP, inspType, "View Inspection", "View History", "Record Results");
         hasAccess = hasAccess && CurrentUser.HasAccess("CDR", "Building", "Status Codes", m_INSP, "View Inspection", "View History", "Record Results", "Status", oInspection.BuildingApplication.BuildingApplicationStatus.Code);
         
         SetControlAttribute("recordResultsLink", "Visible", hasAccess);
        
         return resCT;
      }

      public Result Rule_swpAssetInformation( params object[] keys )
      {
         // Fills the asset information tab; no access is applied here.
         return FillTab( VContext.SourceID, (string)keys[ 0 ], PagePath + "/BldgInspectionAssetTab.ascx" );
      }
      #endregion Rule Methods

      #region Other Methods

      // Find grid state object given the ID
      private GridState FindGridState(string sGridID)
      {
         // Scans control values for a key equal to the grid ID or containing "_" plus the grid ID.
         // Both "gridApplicationDetails" and a decorated "ctl00_gridApplicationDetails" match. The
         // first matching entry whose value is exactly a GridState is returned, or null when none
         // matches.
         string sIdSuffix = "_" + sGridID;

         IDictionaryEnumerator oEnumer = VContext.ControlValues.GetEnumerator();

         while (oEnumer.MoveNext())
         {
            if (oEnumer.Key.ToString() == sGridID || (oEnumer.Key.ToString().IndexOf(sIdSuffix) != -1))
            {
               // Comparing full type names matches GridState itself but not a subclass of it.
               if (oEnumer.Value.GetType().FullName == "Welririx.UI.Web.Controls.GridState")
               {
                  return (GridState)oEnumer.Value;
               }
            }
         }

         return null;
      }

      // Calls refresh on the application details grid
      public Result UpdateDetailsGrid(params object[] val)
      {
         // Callback from the application detail applet. It refreshes the application details grid
         // when its state is found and reports Success either way.
         Result resCT = Result.Success;

         GridState oApplicationDetailsState = FindGridState("gridApplicationDetails");
         if (oApplicationDetailsState != null)
         {
            oApplicationDetailsState.Refresh(true);
         }

         return resCT;
      }

      // Add a new Application Detail.  Pass in application type and status,
      // which will filter detail popup so that available detail types can only be presented.  Callback detail popup closed
      public Result OnAddDetail()
      {
         // Opens the application details popup, filtered by the application's type key and status
         // code. DetailPopupClosed receives the chosen detail type.
         Result resCT = Result.Success;

         IBuildingApplication oApp = ((IInspection)CompList.GetByID(m_INSP)).BuildingApplication;

         if (oApp != null)
         {
            // Records the launching control before the popup opens, as the other popup launchers
            // do.
            VContext.Session[SessionPopupSource] = VContext.SourceID;
            resCT = CallChildApplet("Welririx.CDR.Building.BldgApplicationDetailsPopupApplet", new EventDelegate(this.DetailPopupClosed), oApp.ApplicationType.ApplicationTypeKey,
                                                                                                                                        oApp.BuildingApplicationStatus.Code, true);
         }
         return resCT;
      }

      /// <summary>
      /// For the two detail grids, rows are deleted only after a per-row access check; any other
      /// grid goes straight to the base delete. For each deleted key the detail is loaded and its
      /// access item's ID is resolved to a path. Delete is allowed only when both the detail type
      /// right and the status code right hold. Rejected rows get a validation message and are not
      /// passed to the base delete.
      /// </summary>
      protected override Result DeleteGridRows(GridState gs)
      {
         Result resCT = Result.Success;

         // Delete UI access check on app and inspection details
         if (gs.ID.IndexOf("gridApplicationDetails") != -1)
         {
            // Iterating a copy lets DeletedKeys be cleared and refilled inside the loop.
            foreach (int nKey in new ArrayList(gs.DeletedKeys))
            {
               IApplicationDetail detail = (IApplicationDetail)NewComponent("Welririx.CDR.Building.ApplicationDetail");
               detail.ApplicationDetailKey = nKey;
               // resCT takes each detail's load result, and a row that fails to load is skipped
               // without a message.
               resCT = detail.LoadByKey();

               if (resCT.IsSuccess)
               {
                  int nAccessID = detail.ApplicationDetailType.AccessItem.AccessId;
                  // Access IDs 0 and 1 are treated as no delete right and produce the validation
                  // message.
                  if (nAccessID != 0 && nAccessID != 1)
                  {
                     string strAccessPath = "";
                     // GetAccPath fills strAccessPath by reference. If it fails, a message box is
                     // shown and the row is not deleted.
                     Result accPathResult = CurrentUser.GetAccPath(nAccessID, ref strAccessPath);

                     if (accPathResult.IsSuccess)
                     {
                        // The last path segment is cut off and "/Delete" is appended: "A/B/View"
                        // becomes "A/B", then "A/B/Delete".
                        int position = strAccessPath.LastIndexOf("/");
                        strAccessPath = strAccessPath.Remove(position, strAccessPath.Length - position);

                        // The second path adds the application's status code, so both the detail
                        // type and the current status must allow deletion.
                        if (CurrentUser.HaveAccRight(strAccessPath + "/Delete", "CDR/Building/Status Codes/Application Detail/Delete/Status/" + detail.BuildingApplication.BuildingApplicationStatus.Code))
                        {
                           // The base delete removes every key in DeletedKeys, so it is handed this row alone.
                           gs.DeletedKeys.Clear();
                           gs.DeletedKeys.Add(nKey);
                           // Each permitted row is deleted in its own base call, and the results
                           // are merged with +=.
                           resCT += base.DeleteGridRows(gs);
                        }
                        else
                        {
                           SetValidationMessage(gs.ID, "User does not have access to delete " + detail.ApplicationDetailType.Description + " application details.");
                        }
                     }
                     else
                     {
                        OpenMessageBox("There was an error getting the access path from the access id.");
                     }
                  }
                  else
                  {
                     SetValidationMessage(gs.ID, "User does not have access to delete " + detail.ApplicationDetailType.Description + " application details.");
                  }
               }
            }
            // Refreshed once after every key has been processed, whether or not any row was
            // deleted.
            gs.Refresh(true);
         }
         else if (gs.ID.IndexOf("gridInspectionDetails") != -1)
         {
            // Same flow as the application detail branch, using the inspection detail type's
            // access item and the inspection detail status path.
            foreach (int nKey in new ArrayList(gs.DeletedKeys))
            {
               IInspectionDetail detail = (IInspectionDetail)NewComponent(InspectionDetailMoniker);
               detail.InspectionDetailKey = nKey;
               resCT = detail.LoadByKey();

               if (resCT.IsSuccess)
               {
                  int nAccessID = detail.InspectionDetailType.AccessItem.AccessId;
                  if (nAccessID != 0 && nAccessID != 1)
                  {
                     string strAccessPath = "";
                     // A failed path lookup shows a message box and leaves the row undeleted, as
                     // in the application detail branch.
                     Result accPathResult = CurrentUser.GetAccPath(nAccessID, ref strAccessPath);

                     if (accPathResult.IsSuccess)
                     {
                        int position = strAccessPath.LastIndexOf("/");
                        strAccessPath = strAccessPath.Remove(position, strAccessPath.Length - position);

                        if (CurrentUser.HaveAccRight(strAccessPath + "/Delete", "CDR/Building/Status Codes/Inspection/Inspection Detail/Delete/Status/" + detail.Inspection.BuildingApplication.BuildingApplicationStatus.Code))
                        {
                           // The base delete removes every key in DeletedKeys, so it is handed this row alone.
                           gs.DeletedKeys.Clear();
                           gs.DeletedKeys.Add(nKey);
                           resCT += base.DeleteGridRows(gs);
                        }
                        else
                        {
                           SetValidationMessage(gs.ID, "User does not have access to delete " + detail.InspectionDetailType.Description + " inspection details.");
                        }
                     }
                     else
                     {
                        OpenMessageBox("There was an error getting the access path from the access id.");
                     }
                  }
                  else
                  {
                     SetValidationMessage(gs.ID, "User does not have access to delete " + detail.InspectionDetailType.Description + " inspection details.");
                  }
               }
            }
            gs.Refresh(true);
         }
         else
         {
            // Grids other than the two detail grids are deleted by the base class without a
            // per-row check.
            resCT = base.DeleteGridRows(gs);
         }

         return resCT;
      }

      /// <summary>
      /// On clicking the add button, opens the inspection details popup to select
      /// an inspection detail type for the inspection.
      /// </summary>
      public Result OnAddInspectionDetail()
      {
         // Opens the inspection detail popup and passes the inspection component itself. The
         // source control is recorded first, and the choice returns through
         // OnInspectionDetailPopupClosed.
         Result result = Result.Success;

         IInspection oSubject = (IInspection)CompList.GetByID(m_INSP);

         if (oSubject != null)
         {
            VContext.Session[SessionPopupSource] = VContext.SourceID;
            result = CallChildApplet(InspectionDetailsPopupAppletMoniker, new EventDelegate(this.OnInspectionDetailPopupClosed), oSubject, true);
         }

         return result;
      }

      /// <summary>
      /// When the inspection details popup closes, adds the selected inspection detail
      /// if it is not already on the inspection, and refreshes the grid.
      /// </summary> 
      public Result OnInspectionDetailPopupClosed(params object[] val)
      {
         // Adds the detail type chosen in the popup. It acts only when the inspection details grid
         // state is found, at least three values came back and the third is non-empty. Example:
         // {a, b, "17"} adds type 17 unless a detail of type 17 is already on the inspection; in
         // that case nothing changes and Success is returned.
         Result result = Result.Success;

         GridState oAddInspDtlGridState = FindGridState("gridInspectionDetails");
         if (oAddInspDtlGridState != null && val.Length > 2 && val[2].ToString().Length > 0)
         {
            bool alreadyAdded = false;
            // int.Parse throws FormatException for a non-numeric value.
            int nDetailTypeKey = int.Parse(val[2].ToString());
            IInspection oInspection = (IInspection)CompList.GetByID(m_INSP);

            //Creates the inspection details object if not added in ui. User could remove added inspection detail and enter back in again.
            foreach (IInspectionDetail oInspDtl in oInspection.InspectionDetails)
            {
               if (oInspDtl.InspectionDetailType.InspectionDetailTypeKey == nDetailTypeKey)
               {
                  alreadyAdded = true;
                  break;
               }
            }

            if (!alreadyAdded)
            {
               // The new detail is linked by the inspection key and saved through
               // AddInspectionDetail before it joins the in-memory collection.
               IInspectionDetail oInspectionDetail = (IInspectionDetail)NewComponent(InspectionDetailMoniker);
               oInspectionDetail.InspectionDetailType.InspectionDetailTypeKey = nDetailTypeKey;
               oInspectionDetail.Inspection.InspectionKey = oInspection.InspectionKey;

               result = oInspectionDetail.AddInspectionDetail();
               if (result.IsSuccess)
               {
                  // The collection and the grid change only after a successful add, so a failed
                  // add leaves the grid as it was.
                  oInspection.InspectionDetails.Add(oInspectionDetail);
                  oAddInspDtlGridState.Refresh(true);
               }
            }
         }

         return result;
      }

      /// <summary>
      /// Callback of OnAddDetail. It follows the same rules as OnInspectionDetailPopupClosed, but
      /// for application details on the building application. The third value is parsed as the
      /// detail type key and duplicates by type are skipped. A new detail is saved, then added to
      /// the collection and the grid.
      /// </summary>
      public Result DetailPopupClosed(params object[] val)
      {
         Result result = Result.Success;

         GridState oAddAppDetailGridState = FindGridState("gridApplicationDetails");
         if (oAddAppDetailGridState != null && val.Length > 2 && val[2].ToString().Length > 0)
         {
            bool alreadyAdded = false;

            int nDetailTypeKey = int.Parse(val[2].ToString());
            // The application is taken from the registered inspection, which must be present in
            // CompList.
            IBuildingApplication oApp = ((IInspection)CompList.GetByID(m_INSP)).BuildingApplication;

            //Creates the application details object if not added in ui. User could remove added application detail and enter back in again.
            foreach (IApplicationDetail oAppDtl in oApp.ApplicationDetails)
            {
               if (oAppDtl.ApplicationDetailType.ApplicationDetailTypeKey == nDetailTypeKey)
               {
                  alreadyAdded = true;
                  break;
               }
            }

            if (!alreadyAdded)
            {
               IApplicationDetail oApplicationDetail = (IApplicationDetail)NewComponent("Welririx.CDR.Building.ApplicationDetail");
               oApplicationDetail.ApplicationDetailType.ApplicationDetailTypeKey = nDetailTypeKey;
               // The new detail is linked to the building application by its key, not to the
               // inspection.
               oApplicationDetail.BuildingApplication.BuildingApplicationKey = oApp.BuildingApplicationKey;

               result = oApplicationDetail.AddApplicationDetail();
               if (result.IsSuccess)
               {
                  oApp.ApplicationDetails.Add(oApplicationDetail);
                  oAddAppDetailGridState.Refresh(true);
               }
            }
         }

         return result;
      }

      public Result OnEditDetail()
      {
         // Opens the application detail applet for the building application, with
         // UpdateDetailsGrid as the callback that refreshes its grid. The returned result is
         // always Success.
         Result resCT = Result.Success;

         IBuildingApplication oApp = ((IInspection)CompList.GetByID(m_INSP)).BuildingApplication;

         if (oApp != null)
         {
            CallChildApplet("Welririx.CDR.Building.BldgApplicationDetailApplet", new EventDelegate(this.UpdateDetailsGrid), oApp);
         }

         return resCT;
      }

      public Result OnBldgInspectionPopup()
      {
         // Opens the inspection popup with a single true argument. PopupClosed writes the popup's
         // selection into the control recorded under SessionPopupSource. Before opening, the same
         // trip control is cleared when it holds 1.
         Result resCT = Result.Success;

         object[] lst = new object[1];
         lst[0] = true;

         //If the "same trip inspection" control contains a value of 1, clear the control
         try
         {
            // A value that parses to 1, such as "1", is cleared, and a null or empty value stays.
            // Text that int.Parse rejects, such as "x", lands in the catch and is also cleared.
            // Other numbers such as "2" are kept.
            object val = GetControlValueContaining("ebInspSameTripInsp");
            if (val != null && Converter.CastToString(val).Length > 0 && int.Parse(Converter.CastToString(val)) == 1)
            {
               SetControlValueContaining("ebInspSameTripInsp", "");
            }
         }
         catch
         {
            SetControlValueContaining("ebInspSameTripInsp", "");
         }

         VContext.Session[SessionPopupSource] = VContext.SourceID;

         resCT = CallChildApplet("Welririx.CDR.Building.BldgInspectionPopupApplet", new EventDelegate(this.PopupClosed), lst);

         return resCT;
      }

      public Result PopupClosed(params object[] info)
      {
         // Handles two result shapes. A GridState has its SelectedKey written as text, and
         // PerformToWindow is turned off. Any other first value is written with ToString. In both
         // cases the saved control ID is read and removed before writing, so a second callback
         // finds no source and does nothing.
         if (info != null && info.Length > 0 && info[0] is GridState)
         {
            if (VContext.Session[SessionPopupSource] != null)
            {
               this.PerformToWindow = false;
               string strSourceID = (string)VContext.Session[SessionPopupSource];
               VContext.Session.Remove(SessionPopupSource);
               GridState oGS = info[0] as GridState;
               // With no selected key, the session entry has already been removed and nothing is
               // written.
               if (oGS.SelectedKey != null)
               {
                  return SetControlValue(strSourceID, Converter.CastToString(oGS.SelectedKey));
               }
            }
         }
         else if (info != null && info.Length > 0 && VContext.Session[SessionPopupSource] != null)
         {
            string strSourceID = (string)VContext.Session[SessionPopupSource];
            VContext.Session.Remove(SessionPopupSource);										
            // The SetControlValue result is not returned; this branch ends with Success.
            SetControlValue(strSourceID, info[0].ToString());
         }

         return Result.Success;
      }

      /// <summary>
      /// Applies first-load milestone constraints directly to server controls for the named tab,
      /// only when the application's process state key is above 1. Each field's constraint is
      /// loaded by control type and process state key. When a row is found whose setting is not
      /// None, NotRequired hides the field, Require disables it, and any other setting changes
      /// nothing. Fields whose box is not found are skipped.
      /// </summary>
      private Result InitialLoadCheckConstraints(string loadingPage)
      {
         Result resCT = Result.Success;

         IInspection oInspection = (IInspection)CompList.GetByID(m_INSP);

         if (oInspection != null && oInspection.BuildingApplication.ProcessState.ProcessStateKey > 1)
         {
            // One constraint component is reused for every field. Each later load gets a fresh
            // filter and a Clear call first.
            IConstraint oBPInspConstraint = (IConstraint)ServerApplication.NewComponent("Welririx.CDR.Building.Constraint", null, CurrentUser);

            if (oBPInspConstraint != null)
            {
               DBOperativeCollection inspConstraintLstOp = new DBOperativeCollection();

               // The two tab names select separate branches; any other name does nothing.
               if (loadingPage == "BldgInspViewerInfoTab")
               {
                  inspConstraintLstOp.Add(new IDOperativeByCommonID("CDR.Building", "Constraint.ConstraintControlType", ComparisonOperator.Equals, CDRConstraintControlEnum.Valuation));
                  inspConstraintLstOp.Add(new IDOperativeByCommonID("CDR.Building", "Constraint.Milestone.ProcessStateKey", ComparisonOperator.Equals, oInspection.BuildingApplication.ProcessState.ProcessStateKey));

                  // resCT is reassigned by every Load, so the returned result is that of the last
                  // constraint loaded.
                  resCT = oBPInspConstraint.Load(inspConstraintLstOp);
                  if (resCT.IsSuccess && !resCT.IsNoDataFound && oBPInspConstraint.Setting != CDRConstraintsEnum.None)
                  {
                     EditBox ebCalValuation = (EditBox)FindControl(GetDecoratedName("ebCalculatedValuation"));
                     if (ebCalValuation != null)
                     {
                        switch (oBPInspConstraint.Setting)
                        {
                           case CDRConstraintsEnum.NotRequired:
                              ebCalValuation.Visible = false;
                              break;
                           case CDRConstraintsEnum.Require:
                              ebCalValuation.Enabled = false;
                              break;
                        }
                     }
                  }

                  // A new filter collection replaces the old one, so only this field's control
                  // type is in the next query.
                  inspConstraintLstOp = new DBOperativeCollection();
                  oBPInspConstraint.Clear();

                  // The UserInput1 control type governs the declared valuation box.
                  inspConstraintLstOp.Add(new IDOperativeByCommonID("CDR.Building", "Constraint.ConstraintControlType", ComparisonOperator.Equals, CDRConstraintControlEnum.UserInput1));
                  inspConstraintLstOp.Add(new IDOperativeByCommonID("CDR.Building", "Constraint.Milestone.ProcessStateKey", ComparisonOperator.Equals, oInspection.BuildingApplication.ProcessState.ProcessStateKey));

                  resCT = oBPInspConstraint.Load(inspConstraintLstOp);
                  if (resCT.IsSuccess && !resCT.IsNoDataFound && oBPInspConstraint.Setting != CDRConstraintsEnum.None)
                  {
                     EditBox ebDecValuation = (EditBox)FindControl(GetDecoratedName("ebDeclaredValuation"));
                     if (ebDecValuation != null)
                     {
                        switch (oBPInspConstraint.Setting)
                        {
                           case CDRConstraintsEnum.NotRequired:
                              ebDecValuation.Visible = false;
                              break;
                           case CDRConstraintsEnum.Require:
                              ebDecValuation.Enabled = false;
                              break;
                        }
                     }
                  }

                  inspConstraintLstOp = new DBOperativeCollection();
                  oBPInspConstraint.Clear();

                  // The UserInput5 control type governs the building area box.
                  inspConstraintLstOp.Add(new IDOperativeByCommonID("CDR.Building", "Constraint.ConstraintControlType", ComparisonOperator.Equals, CDRConstraintControlEnum.UserInput5));
                  inspConstraintLstOp.Add(new IDOperativeByCommonID("CDR.Building", "Constraint.Milestone.ProcessStateKey", ComparisonOperator.Equals, oInspection.BuildingApplication.ProcessState.ProcessStateKey));

                  resCT = oBPInspConstraint.Load(inspConstraintLstOp);
                  if (resCT.IsSuccess && !resCT.IsNoDataFound && oBPInspConstraint.Setting != CDRConstraintsEnum.None)
                  {
                     EditBox ebBldgArea = (EditBox)FindControl(GetDecoratedName("ebBuildingArea"));
                     if (ebBldgArea != null)
                     {
                        switch (oBPInspConstraint.Setting)
                        {
                           case CDRConstraintsEnum.NotRequired:
                              ebBldgArea.Visible = false;
                              break;
                           case CDRConstraintsEnum.Require:
                              ebBldgArea.Enabled = false;
                              break;
                        }
                     }
                  }

                  inspConstraintLstOp = new DBOperativeCollection();
                  oBPInspConstraint.Clear();

                  inspConstraintLstOp.Add(new IDOperativeByCommonID("CDR.Building", "Constraint.ConstraintControlType", ComparisonOperator.Equals, CDRConstraintControlEnum.WorkType));
                  inspConstraintLstOp.Add(new IDOperativeByCommonID("CDR.Building", "Constraint.Milestone.ProcessStateKey", ComparisonOperator.Equals, oInspection.BuildingApplication.ProcessState.ProcessStateKey));

                  resCT = oBPInspConstraint.Load(inspConstraintLstOp);
                  if (resCT.IsSuccess && !resCT.IsNoDataFound && oBPInspConstraint.Setting != CDRConstraintsEnum.None)
                  {
                     EditBox ebWkType = (EditBox)FindControl(GetDecoratedName("ebWorkType"));
                     if (ebWkType != null)
                     {
                        switch (oBPInspConstraint.Setting)
                        {
                           case CDRConstraintsEnum.NotRequired:
                              ebWkType.Visible = false;
                              break;
                           case CDRConstraintsEnum.Require:
                              ebWkType.Enabled = false;
                              break;
                        }
                     }

                     // The description box is only hidden, never disabled: it follows NotRequired
                     // but ignores Require.
                     EditBox ebWkTypeDesc = (EditBox)FindControl(GetDecoratedName("ebWorkTypeDesc"));
                     if (ebWkTypeDesc != null && oBPInspConstraint.Setting == CDRConstraintsEnum.NotRequired)
                     {
                        ebWkTypeDesc.Visible = false;
                     }
                  }

                  inspConstraintLstOp = new DBOperativeCollection();
                  oBPInspConstraint.Clear();

                  // The BuildingName control type governs the application name box.
                  inspConstraintLstOp.Add(new IDOperativeByCommonID("CDR.Building", "Constraint.ConstraintControlType", ComparisonOperator.Equals, CDRConstraintControlEnum.BuildingName));
                  inspConstraintLstOp.Add(new IDOperativeByCommonID("CDR.Building", "Constraint.Milestone.ProcessStateKey", ComparisonOperator.Equals, oInspection.BuildingApplication.ProcessState.ProcessStateKey));

                  resCT = oBPInspConstraint.Load(inspConstraintLstOp);
                  if (resCT.IsSuccess && !resCT.IsNoDataFound && oBPInspConstraint.Setting != CDRConstraintsEnum.None)
                  {
                     EditBox ebAppName = (EditBox)FindControl(GetDecoratedName("ebApplicationName"));
                     if (ebAppName != null)
                     {
                        switch (oBPInspConstraint.Setting)
                        {
                           case CDRConstraintsEnum.NotRequired:
                              ebAppName.Visible = false;
                              break;
                           case CDRConstraintsEnum.Require:
                              ebAppName.Enabled = false;
                              break;
                        }
                     }
                  }

                  inspConstraintLstOp = new DBOperativeCollection();
                  oBPInspConstraint.Clear();

                  inspConstraintLstOp.Add(new IDOperativeByCommonID("CDR.Building", "Constraint.ConstraintControlType", ComparisonOperator.Equals, CDRConstraintControlEnum.NumberOfPlans));
                  inspConstraintLstOp.Add(new IDOperativeByCommonID("CDR.Building", "Constraint.Milestone.ProcessStateKey", ComparisonOperator.Equals, oInspection.BuildingApplication.ProcessState.ProcessStateKey));

                  resCT = oBPInspConstraint.Load(inspConstraintLstOp);
                  if (resCT.IsSuccess && !resCT.IsNoDataFound && oBPInspConstraint.Setting != CDRConstraintsEnum.None)
                  {
                     EditBox ebNumOfPlans = (EditBox)FindControl(GetDecoratedName("ebNoOfPlans"));
                     if (ebNumOfPlans != null)
                     {
                        switch (oBPInspConstraint.Setting)
                        {
                           case CDRConstraintsEnum.NotRequired:
                              ebNumOfPlans.Visible = false;
                              break;
                           case CDRConstraintsEnum.Require:
                              ebNumOfPlans.Enabled = false;
                              break;
                        }
                     }
                  }

                  inspConstraintLstOp = new DBOperativeCollection();
                  oBPInspConstraint.Clear();

                  inspConstraintLstOp.Add(new IDOperativeByCommonID("CDR.Building", "Constraint.ConstraintControlType", ComparisonOperator.Equals, CDRConstraintControlEnum.NumberOfPages));
                  inspConstraintLstOp.Add(new IDOperativeByCommonID("CDR.Building", "Constraint.Milestone.ProcessStateKey", ComparisonOperator.Equals, oInspection.BuildingApplication.ProcessState.ProcessStateKey));

                  resCT = oBPInspConstraint.Load(inspConstraintLstOp);
                  if (resCT.IsSuccess && !resCT.IsNoDataFound && oBPInspConstraint.Setting != CDRConstraintsEnum.None)
                  {
                     EditBox ebNumOfPages = (EditBox)FindControl(GetDecoratedName("ebNoOfPages"));
                     if (ebNumOfPages != null)
                     {
                        switch (oBPInspConstraint.Setting)
                        {
                           case CDRConstraintsEnum.NotRequired:
                              ebNumOfPages.Visible = false;
                              break;
                           case CDRConstraintsEnum.Require:
                              ebNumOfPages.Enabled = false;
                              break;
                        }
                     }
                  }

                  inspConstraintLstOp = new DBOperativeCollection();
                  oBPInspConstraint.Clear();

                  inspConstraintLstOp.Add(new IDOperativeByCommonID("CDR.Building", "Constraint.ConstraintControlType", ComparisonOperator.Equals, CDRConstraintControlEnum.Priority));
                  inspConstraintLstOp.Add(new IDOperativeByCommonID("CDR.Building", "Constraint.Milestone.ProcessStateKey", ComparisonOperator.Equals, oInspection.BuildingApplication.ProcessState.ProcessStateKey));

                  resCT = oBPInspConstraint.Load(inspConstraintLstOp);
                  if (resCT.IsSuccess && !resCT.IsNoDataFound && oBPInspConstraint.Setting != CDRConstraintsEnum.None)
                  {
                     EditBox ebPriority = (EditBox)FindControl(GetDecoratedName("ebPriority"));
                     if (ebPriority != null)
                     {
                        switch (oBPInspConstraint.Setting)
                        {
                           case CDRConstraintsEnum.NotRequired:
                              ebPriority.Visible = false;
                              break;
                           case CDRConstraintsEnum.Require:
                              ebPriority.Enabled = false;
                              break;
                        }
                     }

                     // As with work type, the priority description is hidden under NotRequired and
                     // left enabled under Require.
                     EditBox ebPriorityDesc = (EditBox)FindControl(GetDecoratedName("ebPriorityDesc"));
                     if (ebPriorityDesc != null && oBPInspConstraint.Setting == CDRConstraintsEnum.NotRequired)
                     {
                        ebPriorityDesc.Visible = false;
                     }
                  }

                  inspConstraintLstOp = new DBOperativeCollection();
                  oBPInspConstraint.Clear();

                  inspConstraintLstOp.Add(new IDOperativeByCommonID("CDR.Building", "Constraint.ConstraintControlType", ComparisonOperator.Equals, CDRConstraintControlEnum.OccupancyType));
                  inspConstraintLstOp.Add(new IDOperativeByCommonID("CDR.Building", "Constraint.Milestone.ProcessStateKey", ComparisonOperator.Equals, oInspection.BuildingApplication.ProcessState.ProcessStateKey));

                  resCT = oBPInspConstraint.Load(inspConstraintLstOp);
                  if (resCT.IsSuccess && !resCT.IsNoDataFound && oBPInspConstraint.Setting != CDRConstraintsEnum.None)
                  {
                     EditBox ebOccupancyType = (EditBox)FindControl(GetDecoratedName("ebOccupancyType"));
                     if (ebOccupancyType != null)
                     {
                        switch (oBPInspConstraint.Setting)
                        {
                           case CDRConstraintsEnum.NotRequired:
                              ebOccupancyType.Visible = false;
                              break;
                           case CDRConstraintsEnum.Require:
                              ebOccupancyType.Enabled = false;
                              break;
                        }
                     }

                     // The occupancy type description follows the same hide-only rule.
                     EditBox ebOccupancyTypeDesc = (EditBox)FindControl(GetDecoratedName("ebOccupancyTypeDesc"));
                     if (ebOccupancyTypeDesc != null && oBPInspConstraint.Setting == CDRConstraintsEnum.NotRequired)
                     {
                        ebOccupancyTypeDesc.Visible = false;
                     }
                  }

                  inspConstraintLstOp = new DBOperativeCollection();
                  oBPInspConstraint.Clear();

                  // The UserInput8 control type governs the comments control, which is an
                  // HTMLComments rather than an EditBox.
                  inspConstraintLstOp.Add(new IDOperativeByCommonID("CDR.Building", "Constraint.ConstraintControlType", ComparisonOperator.Equals, CDRConstraintControlEnum.UserInput8));
                  inspConstraintLstOp.Add(new IDOperativeByCommonID("CDR.Building", "Constraint.Milestone.ProcessStateKey", ComparisonOperator.Equals, oInspection.BuildingApplication.ProcessState.ProcessStateKey));

                  resCT = oBPInspConstraint.Load(inspConstraintLstOp);
                  if (resCT.IsSuccess && !resCT.IsNoDataFound && oBPInspConstraint.Setting != CDRConstraintsEnum.None)
                  {
                     HTMLComments ebComments = (HTMLComments)FindControl(GetDecoratedName("ebComments"));
                     if (ebComments != null)
                     {
                        switch (oBPInspConstraint.Setting)
                        {
                           case CDRConstraintsEnum.NotRequired:
                              ebComments.Visible = false;
                              break;
                           case CDRConstraintsEnum.Require:
                              ebComments.Enabled = false;
                              break;
                        }
                     }
                  }
               }

               // For the site tab, the filter built at the start of the method is still empty
               // because the info tab branch did not run.
               if (loadingPage == "BldgInspViewerSiteTab")
               {
                  inspConstraintLstOp.Add(new IDOperativeByCommonID("CDR.Building", "Constraint.ConstraintControlType", ComparisonOperator.Equals, CDRConstraintControlEnum.SiteInformation));
                  inspConstraintLstOp.Add(new IDOperativeByCommonID("CDR.Building", "Constraint.Milestone.ProcessStateKey", ComparisonOperator.Equals, oInspection.BuildingApplication.ProcessState.ProcessStateKey));

                  resCT = oBPInspConstraint.Load(inspConstraintLstOp);
                  if (resCT.IsSuccess && !resCT.IsNoDataFound && oBPInspConstraint.Setting != CDRConstraintsEnum.None)
                  {
                     EditBox ebAddress = (EditBox)FindControl(GetDecoratedName("ebAddress"));
                     EditBox ebParcel = (EditBox)FindControl(GetDecoratedName("ebParcel"));
                     EditBox ebPropertyID = (EditBox)FindControl(GetDecoratedName("ebPropertyID"));
                     EditBox ebApplLocation = (EditBox)FindControl(GetDecoratedName("ebApplLocation"));

                     // The four site boxes are changed only when all of them are found. The asset
                     // box is optional and follows them when present.
                     if (ebAddress != null && ebParcel != null && ebPropertyID != null && ebApplLocation != null)
                     {
                        EditBox ebAsset = (EditBox)FindControl(GetDecoratedName("ebAsset"));
                        switch (oBPInspConstraint.Setting)
                        {
                           case CDRConstraintsEnum.NotRequired:
                              ebAddress.Visible = false;
                              ebParcel.Visible = false;
                              ebPropertyID.Visible = false;
                              ebApplLocation.Visible = false;

                              if (ebAsset != null)
                              {
                                 ebAsset.Visible = false;
                              }
                              break;
                           case CDRConstraintsEnum.Require:
                              ebAddress.Enabled = false;
                              ebParcel.Enabled = false;
                              ebPropertyID.Enabled = false;
                              ebApplLocation.Enabled = false;

                              if (ebAsset != null)
                              {
                                 ebAsset.Enabled = false;
                              }
                              break;
                        }
                     }
                  }
               }
            }
         }

         return resCT;
      }

      /// <summary>
      /// Next/previous counterpart of InitialLoadCheckConstraints. The controls are already on the
      /// client, so each field gets queued CmdSetControlAttribute commands instead of direct
      /// property changes. Every branch sets Required to false. Visible becomes false under
      /// NotRequired and true for any other setting, so a field hidden for the previous record
      /// reappears. Unlike the first-load version, this pass covers both the info fields and the
      /// site fields.
      /// </summary>
      private Result InfoNextPrevCheckConstraints()
      {
         Result resCT = Result.Success;

         IInspection oInspection = (IInspection)CompList.GetByID(m_INSP);

         if (oInspection != null)
         {
            // With a process state key of 1 or below, the outer else branch shows every field.
            if (oInspection.BuildingApplication.ProcessState.ProcessStateKey > 1)
            {
               IConstraint oBPInspConstraint = (IConstraint)ServerApplication.NewComponent("Welririx.CDR.Building.Constraint", null, CurrentUser);

               if (oBPInspConstraint != null)
               {
                  DBOperativeCollection inspConstraintLstOp = new DBOperativeCollection();

                  inspConstraintLstOp.Add(new IDOperativeByCommonID("CDR.Building", "Constraint.ConstraintControlType", ComparisonOperator.Equals, CDRConstraintControlEnum.Valuation));
                  inspConstraintLstOp.Add(new IDOperativeByCommonID("CDR.Building", "Constraint.Milestone.ProcessStateKey", ComparisonOperator.Equals, oInspection.BuildingApplication.ProcessState.ProcessStateKey));

                  resCT = oBPInspConstraint.Load(inspConstraintLstOp);
                  // Commands are queued only when the load succeeds. After a failed load, that
                  // field keeps whatever state the client last had.
                  if (resCT.IsSuccess)
                  {
                     if (oBPInspConstraint.Setting == CDRConstraintsEnum.NotRequired)
                     {
                        resCT += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebCalculatedValuation"), "Required", false));
                        resCT += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebCalculatedValuation"), "Visible", false));
                     }
                     else
                     {
                        resCT += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebCalculatedValuation"), "Required", false));
                        resCT += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebCalculatedValuation"), "Visible", true));
                     }
                  }

                  inspConstraintLstOp = new DBOperativeCollection();
                  oBPInspConstraint.Clear();

                  // The UserInput1 control type governs the declared valuation box, as in the
                  // first-load version.
                  inspConstraintLstOp.Add(new IDOperativeByCommonID("CDR.Building", "Constraint.ConstraintControlType", ComparisonOperator.Equals, CDRConstraintControlEnum.UserInput1));
                  inspConstraintLstOp.Add(new IDOperativeByCommonID("CDR.Building", "Constraint.Milestone.ProcessStateKey", ComparisonOperator.Equals, oInspection.BuildingApplication.ProcessState.ProcessStateKey));

                  resCT = oBPInspConstraint.Load(inspConstraintLstOp);
                  if (resCT.IsSuccess)
                  {
                     if (oBPInspConstraint.Setting == CDRConstraintsEnum.NotRequired)
                     {
                        resCT += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebDeclaredValuation"), "Required", false));
                        resCT += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebDeclaredValuation"), "Visible", false));
                     }
                     else
                     {
                        resCT += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebDeclaredValuation"), "Required", false));
                        resCT += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebDeclaredValuation"), "Visible", true));
                     }
                  }

                  inspConstraintLstOp = new DBOperativeCollection();
                  oBPInspConstraint.Clear();

                  inspConstraintLstOp.Add(new IDOperativeByCommonID("CDR.Building", "Constraint.ConstraintControlType", ComparisonOperator.Equals, CDRConstraintControlEnum.UserInput5));
                  inspConstraintLstOp.Add(new IDOperativeByCommonID("CDR.Building", "Constraint.Milestone.ProcessStateKey", ComparisonOperator.Equals, oInspection.BuildingApplication.ProcessState.ProcessStateKey));

                  resCT = oBPInspConstraint.Load(inspConstraintLstOp);
                  if (resCT.IsSuccess)
                  {
                     if (oBPInspConstraint.Setting == CDRConstraintsEnum.NotRequired)
                     {
                        resCT += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebBuildingArea"), "Required", false));
                        resCT += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebBuildingArea"), "Visible", false));
                     }
                     else
                     {
                        resCT += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebBuildingArea"), "Required", false));
                        resCT += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebBuildingArea"), "Visible", true));
                     }
                  }

                  inspConstraintLstOp = new DBOperativeCollection();
                  oBPInspConstraint.Clear();

                  // Work type and its description are hidden or shown together.
                  inspConstraintLstOp.Add(new IDOperativeByCommonID("CDR.Building", "Constraint.ConstraintControlType", ComparisonOperator.Equals, CDRConstraintControlEnum.WorkType));
                  inspConstraintLstOp.Add(new IDOperativeByCommonID("CDR.Building", "Constraint.Milestone.ProcessStateKey", ComparisonOperator.Equals, oInspection.BuildingApplication.ProcessState.ProcessStateKey));

                  resCT = oBPInspConstraint.Load(inspConstraintLstOp);
                  if (resCT.IsSuccess)
                  {
                     if (oBPInspConstraint.Setting == CDRConstraintsEnum.NotRequired)
                     {
                        resCT += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebWorkType"), "Required", false));
                        resCT += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebWorkType"), "Visible", false));

                        resCT += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebWorkTypeDesc"), "Required", false));
                        resCT += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebWorkTypeDesc"), "Visible", false));
                     }
                     else
                     {
                        resCT += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebWorkType"), "Required", false));
                        resCT += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebWorkType"), "Visible", true));

                        resCT += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebWorkTypeDesc"), "Required", false));
                        resCT += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebWorkTypeDesc"), "Visible", true));
                     }
                  }

                  inspConstraintLstOp = new DBOperativeCollection();
                  oBPInspConstraint.Clear();

                  inspConstraintLstOp.Add(new IDOperativeByCommonID("CDR.Building", "Constraint.ConstraintControlType", ComparisonOperator.Equals, CDRConstraintControlEnum.BuildingName));
                  inspConstraintLstOp.Add(new IDOperativeByCommonID("CDR.Building", "Constraint.Milestone.ProcessStateKey", ComparisonOperator.Equals, oInspection.BuildingApplication.ProcessState.ProcessStateKey));

                  resCT = oBPInspConstraint.Load(inspConstraintLstOp);
                  if (resCT.IsSuccess)
                  {
                     if (oBPInspConstraint.Setting == CDRConstraintsEnum.NotRequired)
                     {
                        resCT += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebApplicationName"), "Required", false));
                        resCT += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebApplicationName"), "Visible", false));
                     }
                     else
                     {
                        resCT += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebApplicationName"), "Required", false));
                        resCT += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebApplicationName"), "Visible", true));
                     }
                  }

                  inspConstraintLstOp = new DBOperativeCollection();
                  oBPInspConstraint.Clear();

                  inspConstraintLstOp.Add(new IDOperativeByCommonID("CDR.Building", "Constraint.ConstraintControlType", ComparisonOperator.Equals, CDRConstraintControlEnum.NumberOfPlans));
                  inspConstraintLstOp.Add(new IDOperativeByCommonID("CDR.Building", "Constraint.Milestone.ProcessStateKey", ComparisonOperator.Equals, oInspection.BuildingApplication.ProcessState.ProcessStateKey));

                  resCT = oBPInspConstraint.Load(inspConstraintLstOp);
                  if (resCT.IsSuccess)
                  {
                     if (oBPInspConstraint.Setting == CDRConstraintsEnum.NotRequired)
                     {
                        resCT += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebNoOfPlans"), "Required", false));
                        resCT += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebNoOfPlans"), "Visible", false));
                     }
                     else
                     {
                        resCT += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebNoOfPlans"), "Required", false));
                        resCT += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebNoOfPlans"), "Visible", true));
                     }
                  }

                  inspConstraintLstOp = new DBOperativeCollection();
                  oBPInspConstraint.Clear();

                  inspConstraintLstOp.Add(new IDOperativeByCommonID("CDR.Building", "Constraint.ConstraintControlType", ComparisonOperator.Equals, CDRConstraintControlEnum.NumberOfPages));
                  inspConstraintLstOp.Add(new IDOperativeByCommonID("CDR.Building", "Constraint.Milestone.ProcessStateKey", ComparisonOperator.Equals, oInspection.BuildingApplication.ProcessState.ProcessStateKey));

                  resCT = oBPInspConstraint.Load(inspConstraintLstOp);
                  if (resCT.IsSuccess)
                  {
                     if (oBPInspConstraint.Setting == CDRConstraintsEnum.NotRequired)
                     {
                        resCT += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebNoOfPages"), "Required", false));
                        resCT += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebNoOfPages"), "Visible", false));
                     }
                     else
                     {
                        resCT += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebNoOfPages"), "Required", false));
                        resCT += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebNoOfPages"), "Visible", true));
                     }
                  }

                  inspConstraintLstOp = new DBOperativeCollection();
                  oBPInspConstraint.Clear();

                  inspConstraintLstOp.Add(new IDOperativeByCommonID("CDR.Building", "Constraint.ConstraintControlType", ComparisonOperator.Equals, CDRConstraintControlEnum.Priority));
                  inspConstraintLstOp.Add(new IDOperativeByCommonID("CDR.Building", "Constraint.Milestone.ProcessStateKey", ComparisonOperator.Equals, oInspection.BuildingApplication.ProcessState.ProcessStateKey));

                  resCT = oBPInspConstraint.Load(inspConstraintLstOp);
                  if (resCT.IsSuccess)
                  {
                     if (oBPInspConstraint.Setting == CDRConstraintsEnum.NotRequired)
                     {
                        resCT += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebPriority"), "Required", false));
                        resCT += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebPriority"), "Visible", false));

                        resCT += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebPriorityDesc"), "Required", false));
                        resCT += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebPriorityDesc"), "Visible", false));
                     }
                     else
                     {
                        resCT += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebPriority"), "Required", false));
                        resCT += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebPriority"), "Visible", true));

                        resCT += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebPriorityDesc"), "Required", false));
                        resCT += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebPriorityDesc"), "Visible", true));
                     }
                  }

                  inspConstraintLstOp = new DBOperativeCollection();
                  oBPInspConstraint.Clear();

                  inspConstraintLstOp.Add(new IDOperativeByCommonID("CDR.Building", "Constraint.ConstraintControlType", ComparisonOperator.Equals, CDRConstraintControlEnum.OccupancyType));
                  inspConstraintLstOp.Add(new IDOperativeByCommonID("CDR.Building", "Constraint.Milestone.ProcessStateKey", ComparisonOperator.Equals, oInspection.BuildingApplication.ProcessState.ProcessStateKey));

                  resCT = oBPInspConstraint.Load(inspConstraintLstOp);
                  if (resCT.IsSuccess)
                  {
                     if (oBPInspConstraint.Setting == CDRConstraintsEnum.NotRequired)
                     {
                        resCT += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebOccupancyType"), "Required", false));
                        resCT += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebOccupancyType"), "Visible", false));

                        resCT += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebOccupancyTypeDesc"), "Required", false));
                        resCT += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebOccupancyTypeDesc"), "Visible", false));
                     }
                     else
                     {
                        resCT += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebOccupancyType"), "Required", false));
                        resCT += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebOccupancyType"), "Visible", true));

                        resCT += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebOccupancyTypeDesc"), "Required", false));
                        resCT += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebOccupancyTypeDesc"), "Visible", true));
                     }
                  }

                  inspConstraintLstOp = new DBOperativeCollection();
                  oBPInspConstraint.Clear();

                  // The UserInput8 control type governs the comments control.
                  inspConstraintLstOp.Add(new IDOperativeByCommonID("CDR.Building", "Constraint.ConstraintControlType", ComparisonOperator.Equals, CDRConstraintControlEnum.UserInput8));
                  inspConstraintLstOp.Add(new IDOperativeByCommonID("CDR.Building", "Constraint.Milestone.ProcessStateKey", ComparisonOperator.Equals, oInspection.BuildingApplication.ProcessState.ProcessStateKey));

                  resCT = oBPInspConstraint.Load(inspConstraintLstOp);
                  if (resCT.IsSuccess)
                  {
                     if (oBPInspConstraint.Setting == CDRConstraintsEnum.NotRequired)
                     {
                        resCT += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebComments"), "Required", false));
                        resCT += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebComments"), "Visible", false));
                     }
                     else
                     {
                        resCT += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebComments"), "Required", false));
                        resCT += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebComments"), "Visible", true));
                     }
                  }

                  inspConstraintLstOp = new DBOperativeCollection();
                  oBPInspConstraint.Clear();

                  // Site information covers address, parcel, property ID and location, plus the
                  // asset box when HasAsset is true.
                  inspConstraintLstOp.Add(new IDOperativeByCommonID("CDR.Building", "Constraint.ConstraintControlType", ComparisonOperator.Equals, CDRConstraintControlEnum.SiteInformation));
                  inspConstraintLstOp.Add(new IDOperativeByCommonID("CDR.Building", "Constraint.Milestone.ProcessStateKey", ComparisonOperator.Equals, oInspection.BuildingApplication.ProcessState.ProcessStateKey));

                  resCT = oBPInspConstraint.Load(inspConstraintLstOp);
                  if (resCT.IsSuccess)
                  {
                     if (oBPInspConstraint.Setting == CDRConstraintsEnum.NotRequired)
                     {
                        resCT += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebAddress"), "Required", false));
                        resCT += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebAddress"), "Visible", false));

                        resCT += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebParcel"), "Required", false));
                        resCT += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebParcel"), "Visible", false));

                        resCT += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebPropertyID"), "Required", false));
                        resCT += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebPropertyID"), "Visible", false));

                        // Asset commands are queued only when HasAsset is true; otherwise the
                        // asset box keeps its current state.
                        if (HasAsset)
                        {
                           resCT += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebAsset"), "Required", false));
                           resCT += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebAsset"), "Visible", false));
                        }
                        // The location box gets only a visibility command, never a Required one.
                        resCT += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebApplLocation"), "Visible", false));
                     }
                     else
                     {
                        resCT += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebAddress"), "Required", false));
                        resCT += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebAddress"), "Visible", true));

                        resCT += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebParcel"), "Required", false));
                        resCT += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebParcel"), "Visible", true));

                        resCT += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebPropertyID"), "Required", false));
                        resCT += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebPropertyID"), "Visible", true));

                        if (HasAsset)
                        {
                           resCT += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebAsset"), "Required", false));
                           resCT += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebAsset"), "Visible", true));
                        }
                        resCT += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebApplLocation"), "Visible", true));
                     }
                  }
               }
            }
            else
            {
               // Without a milestone, every constrained field is made visible and not required,
               // the same as the unconstrained branches above.
               resCT += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebCalculatedValuation"), "Required", false));
               resCT += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebCalculatedValuation"), "Visible", true));

               resCT += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebDeclaredValuation"), "Required", false));
               resCT += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebDeclaredValuation"), "Visible", true));

               resCT += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebBuildingArea"), "Required", false));
               resCT += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebBuildingArea"), "Visible", true));

               resCT += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebWorkType"), "Required", false));
               resCT += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebWorkType"), "Visible", true));

               resCT += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebWorkTypeDesc"), "Required", false));
               resCT += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebWorkTypeDesc"), "Visible", true));

               resCT += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebApplicationName"), "Required", false));
               resCT += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebApplicationName"), "Visible", true));

               resCT += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebNoOfPlans"), "Required", false));
               resCT += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebNoOfPlans"), "Visible", true));

               resCT += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebNoOfPages"), "Required", false));
               resCT += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebNoOfPages"), "Visible", true));

               resCT += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebPriority"), "Required", false));
               resCT += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebPriority"), "Visible", true));

               resCT += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebPriorityDesc"), "Required", false));
               resCT += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebPriorityDesc"), "Visible", true));

               resCT += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebOccupancyType"), "Required", false));
               resCT += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebOccupancyType"), "Visible", true));

               resCT += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebOccupancyTypeDesc"), "Required", false));
               resCT += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebOccupancyTypeDesc"), "Visible", true));

               resCT += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebComments"), "Required", false));
               resCT += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebComments"), "Visible", true));

               resCT += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebAddress"), "Required", false));
               resCT += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebAddress"), "Visible", true));

               resCT += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebParcel"), "Required", false));
               resCT += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebParcel"), "Visible", true));

               resCT += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebPropertyID"), "Required", false));
               resCT += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebPropertyID"), "Visible", true));

               if (HasAsset)
               {
                  resCT += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebAsset"), "Required", false));
                  resCT += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebAsset"), "Visible", true));
               }
               resCT += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebApplLocation"), "Visible", true));
            }
         }

         return resCT;
      }

      #endregion Other Methods

      #endregion Public Methods

      #region Action Sets

      #region On Summary Result Actions
      /// <summary>
      /// Opens the asset viewer for the building application's asset, loading the application first
      /// if needed. Asset keys of 1 or below open nothing. When both linear measures are 0 or
      /// below, the general asset viewer opens; otherwise the roadway viewer gets the from and to
      /// feet plus true. Example: from 0 and to 250 opens the roadway viewer with 0 and 250.
      /// </summary>
      public Result OnAssetInfoViewer()
      {
         Result result = Result.Success;

         IInspection oInspection = (IInspection)CompList.GetByID( m_INSP );

         if( oInspection != null )
         {
            if( !oInspection.BuildingApplication.IsLoaded )
               oInspection.BuildingApplication.LoadByKey();

            int assetKey = oInspection.BuildingApplication.Asset.AssetKey;

            if( assetKey > 1 )
            {
               if( oInspection.BuildingApplication.LinearFromFeet <= 0 && oInspection.BuildingApplication.LinearToFeet <= 0 )
                  result = CallChildApplet( "Welririx.AssetManagement.AssetInfoViewerApplet", null, oInspection.BuildingApplication.Asset.AssetKey );
               else
                  result = CallChildApplet( "Welririx.AssetManagement.Roadway.RoadwayInfoViewerApplet", null, oInspection.BuildingApplication.Asset.AssetKey, oInspection.BuildingApplication.LinearFromFeet, oInspection.BuildingApplication.LinearToFeet, true );
            }
         }

         return result;
      }
      #endregion On Summary Result Actions

      #region History and SummaryResult Actions

      public Result OnRecordResult()
      {
         // Opens the record results applet for the rows selected in the history grid. One selected
         // key goes to the single-record applet and more go to the group applet; both get the
         // whole SelectedKeys array with ReloadInfoViewer as the callback. With nothing selected,
         // a localized message is shown.
         Result result = Result.Success;

         // Get the history grid state so we can find the inspections selected to record.
         GridState historyGridState = GetControlValContaining<GridState>( HistoryGridKey );
         historyGridState.Refresh( true );

         if( historyGridState.SelectedKeys != null && historyGridState.SelectedKeys.Length > 0 )
         {
            if( historyGridState.SelectedKeys.Length == 1 )
            {
               CallChildApplet( "Welririx.CDR.Building.BldgInspectionRecordResultApplet", new EventDelegate( this.ReloadInfoViewer ), historyGridState.SelectedKeys );
            }
            else
            {
               CallChildApplet( "Welririx.CDR.Building.BldgInspectionRecordResultGroupApplet", new EventDelegate( this.ReloadInfoViewer ), historyGridState.SelectedKeys );
            }
         }
         else
         {
            OpenMessageBox( LoadLocalString( NoSelectedInspectionsLocalizedKey ) );
         }

         return result;
      }

      /// <summary>
      /// Acts only when values[0] converts to true with Convert.ToBoolean, for example true or a
      /// nonzero number. It then reloads the application's inspections and refreshes the history
      /// grid. False, an empty array or null does nothing and returns Success.
      /// </summary>
      public Result OnRecordResultCallback( params object[] values )
      {
         Result result = Result.Success;
         if( values != null && values.Length > 0 && Convert.ToBoolean( values[ 0 ] ) )
         {
            // Reload the inspections and refresh the history grid state so the recorded result is shown.
            IInspection inspection = CompList.GetById<IInspection>( m_INSP );
            result = inspection.BuildingApplication.Inspections.Load();
            // If the history grid state is not present, the load result stands. An exception while
            // looking it up becomes an error Result with code -1 and the exception attached.
            if( result.IsSuccess )
            {
               //Refresh grid after load
               try
               {
                  GridState historyGridState = GetControlValContaining<GridState>( HistoryGridKey );
                  if( historyGridState != null )
                  {
                     result = historyGridState.Refresh( true );
                  }
               }
               catch( Exception exception )
               {
                  result = new Result( -1, ResultSeverity.Error, "Could not find history gridstate.", exception );
               }
            }
         }

         return result;
      }
      #endregion History and SummaryResult Actions

      #region SetAccess

      /// <summary>
      /// Sets view, delete and add rights on the attachment control. Each right needs both the
      /// application type path and the status code path.
      /// </summary>
      private Result SetAccessOnAttachmentArea()
      {
         Result result = Result.Success;

         string strAppType = "";
         string strInspType = "";
         string strStatus = "";

         IInspection oInspection = (IInspection)CompList.GetByID(m_INSP);
         if (oInspection != null)
         {
            strAppType = oInspection.BuildingApplication.ApplicationType.ApplicationType;
            strInspType = oInspection.InspectionType.Code;
            strStatus = oInspection.BuildingApplication.BuildingApplicationStatus.Code;
         }

         // Nothing changes unless application type, inspection type and status are all non-blank
         // after trimming. When no inspection is registered, the three strings stay empty and this
         // check skips all access changes.
         if (!string.IsNullOrEmpty(strAppType.Trim()) && !string.IsNullOrEmpty(strInspType.Trim()) && !string.IsNullOrEmpty(strStatus.Trim()))
         {
            bool blViewByType;
            bool blViewWithStatus;

            // The type path ends .../View Inspection/View Attachments/View Attachments, and the
            // status path ends .../View Attachments/View/Status/<status>.
            blViewByType = CurrentUser.HasAccess("CDR", "Building", "Application Types", strAppType, m_INSP, strInspType, "View Inspection", "View Attachments", "View Attachments");
            blViewWithStatus = blViewByType && CurrentUser.HasAccess("CDR", "Building", "Status Codes", m_INSP, "View Inspection", "View Attachments", "View", "Status", strStatus);


            bool blDeleteByType;
            bool blDeleteWithStatus;

            blDeleteByType = CurrentUser.HasAccess("CDR", "Building", "Application Types", strAppType, m_INSP, strInspType, "View Inspection", "View Attachments", "Delete");
            blDeleteWithStatus = blDeleteByType && CurrentUser.HasAccess("CDR", "Building", "Status Codes", m_INSP, "View Inspection", "View Attachments", "Delete", "Status", strStatus);


            bool blAddByType;
            bool blAddWithStatus;

            blAddByType = CurrentUser.HasAccess("CDR", "Building", "Application Types", strAppType, m_INSP, strInspType, "View Inspection", "View Attachments", "Add");
            blAddWithStatus = blAddByType && CurrentUser.HasAccess("CDR", "Building", "Status Codes", m_INSP, "View Inspection", "View Attachments", "Add", "Status", strStatus);

            AttachmentsCtl oAttachments = (AttachmentsCtl)FindControl(GetDecoratedName("AttachmentsCtl1"));

            // When the control exists on the server page, its access IDs are set directly, 0
            // granting and -1 denying. Otherwise the same rights go to the client as CanView,
            // CanDelete and CanAdd, followed by a RefreshButtonAccess call.
            if (oAttachments != null)
            {
               oAttachments.ViewAccessId = blViewWithStatus ? 0 : -1;
               oAttachments.DeleteAccessId = blDeleteWithStatus ? 0 : -1;
               oAttachments.AddAccessId = blAddWithStatus ? 0 : -1;
            }
            else
            {
               result += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("AttachmentsCtl1"), "CanView", blViewWithStatus));
               result += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("AttachmentsCtl1"), "CanDelete", blDeleteWithStatus));
               result += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("AttachmentsCtl1"), "CanAdd", blAddWithStatus));

               result += Page.AddCommand(new CmdInvokeMethod(GetDecoratedName("AttachmentsCtl1"), "RefreshButtonAccess"));
            }
         }

         return result;
      }

      /// <summary>
      /// Applies the same two-path rights as the attachment area to the application details grid.
      /// </summary>
      private Result SetAccessOnApplicationDetailArea()
      {
         Result result = Result.Success;

         string strAppType = "";
         string strInspType = "";
         string strStatus = "";

         IInspection oInspection = (IInspection)CompList.GetByID(m_INSP);
         if (oInspection != null)
         {
            strAppType = oInspection.BuildingApplication.ApplicationType.ApplicationType;
            strInspType = oInspection.InspectionType.Code;
            strStatus = oInspection.BuildingApplication.BuildingApplicationStatus.Code;
         }

         if (!string.IsNullOrEmpty(strAppType.Trim()) && !string.IsNullOrEmpty(strInspType.Trim()) && !string.IsNullOrEmpty(strStatus.Trim()))
         {
            bool blViewByType;
            bool blViewWithStatus;

            blViewByType = CurrentUser.HasAccess("CDR", "Building", "Application Types", strAppType, m_INSP, strInspType, "View Inspection", "View Application Details", "View Application Details");
            blViewWithStatus = blViewByType && CurrentUser.HasAccess("CDR", "Building", "Status Codes", m_INSP, "View Inspection", "View Application Details", "View", "Status", strStatus);


            bool blDeleteByType;
            bool blDeleteWithStatus;

            blDeleteByType = CurrentUser.HasAccess("CDR", "Building", "Application Types", strAppType, m_INSP, strInspType, "View Inspection", "View Application Details", "Delete");
            blDeleteWithStatus = blDeleteByType && CurrentUser.HasAccess("CDR", "Building", "Status Codes", m_INSP, "View Inspection", "View Application Details", "Delete", "Status", strStatus);


            bool blAddByType;
            bool blAddWithStatus;

            blAddByType = CurrentUser.HasAccess("CDR", "Building", "Application Types", strAppType, m_INSP, strInspType, "View Inspection", "View Application Details", "Add");
            blAddWithStatus = blAddByType && CurrentUser.HasAccess("CDR", "Building", "Status Codes", m_INSP, "View Inspection", "View Application Details", "Add", "Status", strStatus);

            string appDetailsGridId = "gridApplicationDetails";
            Grid oGridApplicationDetails = (Grid)FindControl(GetDecoratedName(appDetailsGridId));
            // A server-side Grid takes access IDs, 0 granting and -1 denying. Without it, the
            // grid's GridState gets CanDelete and CanAdd, and view access shows or hides the
            // wrapper named with the "_Outer" suffix. If neither is found, nothing changes.
            if (oGridApplicationDetails != null)
            {
               oGridApplicationDetails.ViewAccessID = blViewWithStatus ? 0 : -1;
               oGridApplicationDetails.DeleteAccessID = blDeleteWithStatus ? 0 : -1;
               oGridApplicationDetails.AddAccessID = blAddWithStatus ? 0 : -1;
            }
            else
            {
               GridState gridState = GetControlValueContaining<GridState>(GetDecoratedName(appDetailsGridId));
               if (gridState != null)
               {
                  gridState.CanDelete = blDeleteWithStatus;
                  gridState.CanAdd = blAddWithStatus;
                  result += ShowControl(GetDecoratedName(appDetailsGridId) + "_Outer", blViewWithStatus);
               }
            }
         }

         return result;
      }

      /// <summary>
      /// Same pattern for the inspection details grid, with View Inspection Details in every path.
      /// </summary>
      private Result SetAccessOnInspectionDetailArea()
      {
         Result result = Result.Success;

         string strAppType = "";
         string strInspType = "";
         string strStatus = "";

         IInspection oInspection = (IInspection)CompList.GetByID(m_INSP);
         if (oInspection != null)
         {
            strAppType = oInspection.BuildingApplication.ApplicationType.ApplicationType;
            strInspType = oInspection.InspectionType.Code;
            strStatus = oInspection.BuildingApplication.BuildingApplicationStatus.Code;
         }

         if (!string.IsNullOrEmpty(strAppType.Trim()) && !string.IsNullOrEmpty(strInspType.Trim()) && !string.IsNullOrEmpty(strStatus.Trim()))
         {
            bool blViewByType;
            bool blViewWithStatus;

            blViewByType = CurrentUser.HasAccess("CDR", "Building", "Application Types", strAppType, m_INSP, strInspType, "View Inspection", "View Inspection Details", "View Inspection Details");
            blViewWithStatus = blViewByType && CurrentUser.HasAccess("CDR", "Building", "Status Codes", m_INSP, "View Inspection", "View Inspection Details", "View", "Status", strStatus);


            bool blDeleteByType;
            bool blDeleteWithStatus;

            blDeleteByType = CurrentUser.HasAccess("CDR", "Building", "Application Types", strAppType, m_INSP, strInspType, "View Inspection", "View Inspection Details", "Delete");
            blDeleteWithStatus = blDeleteByType && CurrentUser.HasAccess("CDR", "Building", "Status Codes", m_INSP, "View Inspection", "View Inspection Details", "Delete", "Status", strStatus);


            bool blAddByType;
            bool blAddWithStatus;

            blAddByType = CurrentUser.HasAccess("CDR", "Building", "Application Types", strAppType, m_INSP, strInspType, "View Inspection", "View Inspection Details", "Add");
            blAddWithStatus = blAddByType && CurrentUser.HasAccess("CDR", "Building", "Status Codes", m_INSP, "View Inspection", "View Inspection Details", "Add", "Status", strStatus);

            string inspDetailsGridId = "gridInspectionDetails";
            Grid oGridInspDetails = (Grid)FindControl(GetDecoratedName(inspDetailsGridId));
            if (oGridInspDetails != null)
            {
               oGridInspDetails.ViewAccessID = blViewWithStatus ? 0 : -1;
               oGridInspDetails.DeleteAccessID = blDeleteWithStatus ? 0 : -1;
               oGridInspDetails.AddAccessID = blAddWithStatus ? 0 : -1;
            }
            else
            {
               GridState gridState = GetControlValueContaining<GridState>(GetDecoratedName(inspDetailsGridId));
               if (gridState != null)
               {
                  gridState.CanDelete = blDeleteWithStatus;
                  gridState.CanAdd = blAddWithStatus;
                  result += ShowControl(GetDecoratedName(inspDetailsGridId) + "_Outer", blViewWithStatus);
               }
            }
         }

         return result;
      }

      /// <summary>
      /// Builds CurrentInspType from the inspection type's own application type and code, then
      /// applies tab and action menu access. The detail area methods read the building
      /// application's application type instead.
      /// </summary>
      private Result SetAccessFromInspectionType()
      {
         Result result = Result.Success;

         IInspection oInspection = (IInspection)CompList.GetByID(m_INSP);

         if (oInspection != null)
         {
            string strAppType = oInspection.InspectionType.ApplicationType.ApplicationType;
            string strInspType = oInspection.InspectionType.Code;

            CurrentInspType = strAppType + "/" + strInspType;

            // Both results are merged, so a failure in either shows in the return value.
            result += SetAccessOnTabPanes(strAppType, strInspType, oInspection);
            result += SetAccessOnActionButtons(strAppType, strInspType, oInspection);
         }

         return result;
      }


      /// <summary>
      /// Returns Success with no other effect; InitialLoad(string) calls it on next/previous.
      /// </summary>
      private Result SetAccessOnTabSwap()
      {
         Result result = Result.Success;

         return result;
      }

      /// <summary>
      /// Returns Success without reading apType or inspType.
      /// </summary>
      private Result SetAccessGridItems(string apType, string inspType)
      {
         Result result = Result.Success;

         return result;
      }

      /// <summary>
      /// Returns Success without reading apType or inspType.
      /// </summary>
      private Result SetAccessGridItemsInOnLoad(string apType, string inspType)
      {
         Result result = Result.Success;

         return result;
      }



      /// <summary>
      /// Shows or hides each tab in tpInspApplInfo. A tab is shown only when the user has both the
      /// application type path right and the status code path right for the current application
      /// status. blAnyTabVisible ends up true when at least one tab is visible. Only when no tab is
      /// visible does the placeholder tabPageHidden appear, become current, and disable the reports
      /// button.
      /// </summary>
      private Result SetAccessOnTabPanes(string apType, string inspType, IInspection oInspection)
      {
         Result result = Result.Success;

         bool blViewDetail;
         // Prefix of every type path below. For apType "Commercial" and inspType "FND" it is
         // "CDR/Building/Application Types/Commercial/Inspection/FND/View Inspection/".
         string strBaseAccessPath = "CDR/Building/Application Types/" + apType + "/Inspection/" + inspType + "/View Inspection/";

         bool blAnyTabVisible = false;

         // Each tab needs HaveAccRight on its type path and on the matching status path for the
         // application's status. Tab IDs do not follow feature names: tpgApplViewer9 is inspection
         // details, tpgApplViewer8 application details, tabPage6 attachments and tabPage7 log.
         // tabPage5 is code violations, tabPage4 results, tabPage3 site, tabPage2 application
         // information and tabPage1 building inspection.
         blViewDetail = CurrentUser.HaveAccRight(strBaseAccessPath + "View Inspection Details/View Inspection Details", "CDR/Building/Status Codes/Inspection/View Inspection/View Inspection Details/View/Status/" + oInspection.BuildingApplication.BuildingApplicationStatus.Code);
         result += Page.AddCommand(new CmdShowTab("tpInspApplInfo", "tpgApplViewer9", blViewDetail));
         if (blViewDetail)
         {
            blAnyTabVisible = true;
         }

         blViewDetail = CurrentUser.HaveAccRight(strBaseAccessPath + "View Application Details/View Application Details", "CDR/Building/Status Codes/Inspection/View Inspection/View Application Details/View/Status/" + oInspection.BuildingApplication.BuildingApplicationStatus.Code);
         result += Page.AddCommand(new CmdShowTab("tpInspApplInfo", "tpgApplViewer8", blViewDetail));
         if (blViewDetail)
         {
            blAnyTabVisible = true;
         }

         blViewDetail = CurrentUser.HaveAccRight(strBaseAccessPath + "View Attachments/View Attachments", "CDR/Building/Status Codes/Inspection/View Inspection/View Attachments/View/Status/" + oInspection.BuildingApplication.BuildingApplicationStatus.Code);
         result += Page.AddCommand(new CmdShowTab("tpInspApplInfo", "tabPage6", blViewDetail));
         if (blViewDetail)
         {
            blAnyTabVisible = true;
         }

         blViewDetail = CurrentUser.HaveAccRight(strBaseAccessPath + "View Log/View Log", "CDR/Building/Status Codes/Inspection/View Inspection/View Log/View Log/View/Status/" + oInspection.BuildingApplication.BuildingApplicationStatus.Code);
         result += Page.AddCommand(new CmdShowTab("tpInspApplInfo", "tabPage7", blViewDetail));
         if (blViewDetail)
         {
            blAnyTabVisible = true;
         }

         blViewDetail = CurrentUser.HaveAccRight(strBaseAccessPath + "View Code Violations/View Code Violations", "CDR/Building/Status Codes/Inspection/View Inspection/View Code Violations/View Code Violations/View/Status/" + oInspection.BuildingApplication.BuildingApplicationStatus.Code);
         result += Page.AddCommand(new CmdShowTab("tpInspApplInfo", "tabPage5", blViewDetail));
         if (blViewDetail)
         {
            blAnyTabVisible = true;
         }

         blViewDetail = CurrentUser.HaveAccRight(strBaseAccessPath + "View Results/View Results", "CDR/Building/Status Codes/Inspection/View Inspection/View Results/View/Status/" + oInspection.BuildingApplication.BuildingApplicationStatus.Code);
         result += Page.AddCommand(new CmdShowTab("tpInspApplInfo", "tabPage4", blViewDetail));
         if (blViewDetail)
         {
            blAnyTabVisible = true;
         }

         // The milestone can also hide the site tab. With a process state above 1 and a
         // SiteInformation constraint set to NotRequired, the tab is hidden even when access
         // allows it.
         blViewDetail = CurrentUser.HaveAccRight(strBaseAccessPath + "View Site Property/View Site Property", "CDR/Building/Status Codes/Inspection/View Inspection/View Site Property/View/Status/" + oInspection.BuildingApplication.BuildingApplicationStatus.Code);

         if (blViewDetail)
         {
            // The inspection is fetched again from CompList under m_INSP; this is the same
            // component passed in as oInspection.
            IInspection oInsp = (IInspection)CompList.GetByID(m_INSP);
            if (oInsp != null && oInsp.BuildingApplication.ProcessState.ProcessStateKey > 1)
            {
               IConstraint oBPInspConstraint = (IConstraint)ServerApplication.NewComponent("Welririx.CDR.Building.Constraint", null, CurrentUser);

               if (oBPInspConstraint != null)
               {
                  DBOperativeCollection inspConstraintLstOp = new DBOperativeCollection();

                  inspConstraintLstOp.Add(new IDOperativeByCommonID("CDR.Building", "Constraint.ConstraintControlType", ComparisonOperator.Equals, CDRConstraintControlEnum.SiteInformation));
                  inspConstraintLstOp.Add(new IDOperativeByCommonID("CDR.Building", "Constraint.Milestone.ProcessStateKey", ComparisonOperator.Equals, oInsp.BuildingApplication.ProcessState.ProcessStateKey));

                  result = oBPInspConstraint.Load(inspConstraintLstOp);
                  if (result.IsSuccess && !result.IsNoDataFound)
                  {
                     if (oBPInspConstraint.Setting == CDRConstraintsEnum.NotRequired)
                     {
                        blViewDetail = false;
                     }
                  }
               }
            }
         }

         result += Page.AddCommand(new CmdShowTab("tpInspApplInfo", "tabPage3", blViewDetail));
         if (blViewDetail)
         {
            blAnyTabVisible = true;
         }

         blViewDetail = CurrentUser.HaveAccRight(strBaseAccessPath + "View Application Information/View Application Information", "CDR/Building/Status Codes/Inspection/View Inspection/View Application Information/View/Status/" + oInspection.BuildingApplication.BuildingApplicationStatus.Code);
         result += Page.AddCommand(new CmdShowTab("tpInspApplInfo", "tabPage2", blViewDetail));
         if (blViewDetail)
         {
            blAnyTabVisible = true;
         }

         blViewDetail = CurrentUser.HaveAccRight(strBaseAccessPath + "View Building Inspection/View Building Inspection", "CDR/Building/Status Codes/Inspection/View Inspection/View Building Inspection/View/Status/" + oInspection.BuildingApplication.BuildingApplicationStatus.Code);
         result += Page.AddCommand(new CmdShowTab("tpInspApplInfo", "tabPage1", blViewDetail));
         if (blViewDetail)
         {
            blAnyTabVisible = true;
         }

         bool blViewHistory;
         bool blViewWithStatus;
         // History uses the segment form of HasAccess with View History in both checks.
         blViewHistory = CurrentUser.HasAccess("CDR", "Building", "Application Types", apType, m_INSP, inspType, "View Inspection", "View History", "View History");
         blViewWithStatus = blViewHistory && CurrentUser.HasAccess("CDR", "Building", "Status Codes", m_INSP, "View Inspection", "View History", "View", "Status", oInspection.BuildingApplication.BuildingApplicationStatus.Code);

         blViewDetail = blViewWithStatus;
         result += Page.AddCommand(new CmdShowTab("tpInspApplInfo", "tabHistory", blViewDetail));
         if (blViewDetail)
         {
            blAnyTabVisible = true;
         }

         // tabPageHidden is hidden again whenever any tab is visible, so a placeholder shown for
         // an earlier record goes away.
         if (blAnyTabVisible)
         {
            result += Page.AddCommand(new CmdShowTab("tpInspApplInfo", "tabPageHidden", false));
         }
         else
         {
            result += Page.AddCommand(new CmdShowTab("tpInspApplInfo", "tabPageHidden", true));
            // SetCurrentTab takes the decorated pane name, while the CmdShowTab commands above use
            // the plain "tpInspApplInfo".
            SetCurrentTab(GetDecoratedName("tpInspApplInfo"), "tabPageHidden");
            result += Page.AddCommand(new CmdSetInternalButtonDisabled("btReports", true));
         }
         return result;
      }


      /// <summary>
      /// Shows or hides the Record Results command of the btAction menu, using the Action Menu type
      /// path and the matching status path.
      /// </summary>
      private Result SetAccessOnActionButtons(string apType, string inspType, IInspection oInspection)
      {
         Result result = Result.Success;

         string strBaseAccessPath = "CDR/Building/Application Types/" + apType + "/Inspection/" + inspType + "/View Inspection/Action Menu/";
         bool blViewRecResults = CurrentUser.HaveAccRight(strBaseAccessPath + "Record Results", "CDR/Building/Status Codes/Inspection/View Inspection/Action Menu/Record Results/Status/" + oInspection.BuildingApplication.BuildingApplicationStatus.Code);
         result += Page.AddCommand(new CmdSetActionButtonCommandsVisibility("btAction", true, "mcInspRecordResults", blViewRecResults));
         return result;
      }

      #endregion SetAccess

      #endregion Action Sets
   }
}
