using System;
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.CDR.Building
{
    /// <summary>
    /// Applet of the CreateBldgInspection page: the page binds its fields to a new inspection, and
    /// Save adds that inspection to the application whose number was entered.
    /// </summary>
    public class CreateBldgInspectionApplet : ChildVisualApplet
    {
        private const string m_Inspection = "Inspection";

        protected override Result SetDefaultValues()
        {
            Result result = base.SetDefaultValues();
            if (result.IsSuccess)
            {
                CompList.Add("Welririx.CDR.Building.Inspection", m_Inspection);
            }
            return result;
        }

        /// <summary>
        /// Opens the inspection type popup: with the application entered so far, for the new
        /// inspection of that application and only the types the user may create; else for every
        /// application type.
        /// </summary>
        public Result OnInspectionTypePopup()
        {
            IInspection oInspection = (IInspection)CompList.GetByID(m_Inspection);
            IBuildingApplication oApplication;
            Result result = FindApplication(oInspection, out oApplication);
            if (!result.IsSuccess || result.IsNoDataFound)
            {
                return CallChildApplet("Welririx.CDR.Building.BldgInspectionTypePopupApplet", new EventDelegate(SystemPopupClosed), true, 1);
            }
            oInspection.BuildingApplication = oApplication;
            return CallChildApplet("Welririx.CDR.Building.BldgInspectionTypePopupApplet", new EventDelegate(SystemPopupClosed), true, oInspection, true);
        }

        /// <summary>
        /// Adds the entered inspection to its application with the next type number, called by
        /// the signed-in employee (at the time of the save when no call date was entered). An
        /// unknown application number or inspection type, an assignee who is not an inspector, or
        /// a refused schedule condition saves nothing.
        /// </summary>
        public Result OnSave()
        {
            if (!ValidatePageControls())
            {
                return Result.Success;
            }
            IInspection oInspection = (IInspection)CompList.GetByID(m_Inspection);
            IBuildingApplication oApplication;
            Result result = FindApplication(oInspection, out oApplication);
            if (!result.IsSuccess || result.IsNoDataFound)
            {
                return OpenMessageBox("Unknown application number " + oInspection.BuildingApplication.ApplicationNumber + ".");
            }
            IInspectionType oType = (IInspectionType)NewComponent("Welririx.CDR.Building.InspectionType");
            DBOperativeCollection where = new DBOperativeCollection();
            where.Add(new IDOperativeByCommonID("CDR.Building", "InspectionType.Code", ComparisonOperator.Equals, oInspection.InspectionType.Code));
            where.Add(new IDOperativeByCommonID("CDR.Building", "InspectionType.ApplicationType.ApplicationTypeKey", ComparisonOperator.Equals, oApplication.ApplicationType.ApplicationTypeKey));
            result = oType.Load(where);
            if (!result.IsSuccess || result.IsNoDataFound)
            {
                return OpenMessageBox("Unknown inspection type " + oInspection.InspectionType.Code + " for this application.");
            }
            string assignedTo = (oInspection.AssignedTo.EmployeeID ?? "").Trim();
            if (assignedTo.Length > 0 && !oInspection.AssignedTo.IsInspector)
            {
                return OpenMessageBox(assignedTo + " is not an inspector.");
            }
            oInspection.BuildingApplication = oApplication;
            oInspection.InspectionType = oType;
            oInspection.AssignedTo.EmployeeID = assignedTo.Length > 0 ? assignedTo : " ";
            oInspection.CallBy.EmployeeID = CurrentUser.Employee.EmployeeID;
            if (oInspection.CallDateTime == NullDefault.DateTimeDefault)
            {
                oInspection.CallDateTime = ServerApplication.GetDateNow();
            }
            if (oInspection.ScheduledDateTime != NullDefault.DateTimeDefault)
            {
                oInspection.ScheduledBy.EmployeeID = CurrentUser.Employee.EmployeeID;
                result = oInspection.CheckScheduleCondition();
            }
            if (result.IsSuccess)
            {
                result = oInspection.AddInspection();
            }
            if (!result.IsSuccess)
            {
                return OpenMessageBox(result.Description);
            }
            OpenMessageBox("Inspection " + oInspection.InspectionKey + " was created.");
            return CompList.Add("Welririx.CDR.Building.Inspection", m_Inspection);
        }

        public Result OnClose()
        {
            return CloseView(true, new object[] { true });
        }

        private Result FindApplication(IInspection oInspection, out IBuildingApplication oApplication)
        {
            oApplication = (IBuildingApplication)NewComponent("Welririx.CDR.Building.BuildingApplication");
            DBOperativeCollection where = new DBOperativeCollection();
            where.Add(new IDOperativeByCommonID("CDR.Building", "BuildingApplication.ApplicationNumber", ComparisonOperator.Equals, oInspection.BuildingApplication.ApplicationNumber));
            return oApplication.Load(where);
        }
    }
}
