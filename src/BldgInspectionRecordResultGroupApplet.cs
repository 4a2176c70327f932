/*
 * Opens a window that records one result for several inspections at once. InitView loads each
 * selected inspection into the "Inspections" collection before the page opens, and the page fills
 * the single "Inspection" carrier. OnSave checks the entered code and inspector against every
 * loaded inspection, then copies the carrier's result fields onto each one and records it. Both
 * carriers are registered in SetDefaultValues, so they exist before InitView or any page event
 * looks them up by ID.
 */
using System;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.CDR.Building
{
    /// <summary>
    /// Records one result for several inspections. The page binds its fields to the "Inspection"
    /// carrier; Save copies them to every inspection of "Inspections" and records each result.
    /// </summary>
    public class BldgInspectionRecordResultGroupApplet : ChildVisualApplet
    {
        /// <summary>
        /// These IDs are shared by the registration in SetDefaultValues and every GetByID lookup
        /// below, so a rename must change both.
        /// </summary>
        private const string m_Inspection = "Inspection";
        private const string m_Inspections = "Inspections";

        protected override Result SetDefaultValues()
        {
            Result result = base.SetDefaultValues();
            if (result.IsSuccess)
            {
                // The carriers are registered only when the base defaults succeed; otherwise the
                // failed result is returned as it is.
                CompList.Add("Welririx.CDR.Building.Inspection", m_Inspection);
                CompList.Add("Welririx.CDR.Building.InspectionCollection", m_Inspections);
            }
            return result;
        }

        /// <summary>
        /// Keys are the selected inspection keys of the viewer's history grid.
        /// </summary>
        public Result InitView(params object[] keys)
        {
            Result result = Result.Success;
            IInspectionCollection oInspections = (IInspectionCollection)CompList.GetByID(m_Inspections);
            // Each key loads a fresh inspection, and the load and add results are combined. One
            // bad key does not stop the rest from loading, but the window opens only if the
            // combined result is a success. With no keys the collection stays empty and the window
            // still opens.
            foreach (object key in keys)
            {
                IInspection oInspection = (IInspection)NewComponent("Welririx.CDR.Building.Inspection");
                oInspection.InspectionKey = Converter.CastToInt(key);
                result += oInspection.LoadByKey();
                result += oInspections.Add(oInspection);
            }
            if (result.IsSuccess)
            {
                result = OpenWindow(PagePath + "/BldgInspectionRecordResultGroup.aspx", 600, 400);
            }
            return result;
        }

        public Result OnResultCodePopup()
        {
            // The popup is seeded with the code currently typed in the result control and also
            // receives the whole inspections collection. SystemPopupClosed is called when it
            // closes.
            IInspectionResult oResult = (IInspectionResult)NewComponent("Welririx.CDR.Building.InspectionResult");
            oResult.Code = Converter.CastToString(GetControlValueContaining("ebInspResult"));
            return CallChildApplet("Welririx.CDR.Building.BldgInspectionResultCodePopupApplet", new EventDelegate(SystemPopupClosed),
                oResult, CompList.GetByID(m_Inspections));
        }

        /// <summary>
        /// The result code must be valid for every inspection's type and the inspector must be an
        /// inspector, and no entered value may be refused; otherwise nothing is saved.
        /// </summary>
        public Result OnSave()
        {
            Result result = Result.Success;
            // When page validation fails, the method returns a success result without saving or
            // closing.
            if (!ValidatePageControls())
            {
                return result;
            }
            IInspection oEntered = (IInspection)CompList.GetByID(m_Inspection);
            IInspectionCollection oInspections = (IInspectionCollection)CompList.GetByID(m_Inspections);
            // The code is checked against each inspection's type before anything is copied, so a
            // code refused for any one type leaves every inspection unchanged. A blank code skips
            // the check.
            string code = oEntered.InspectionResult.Code;
            foreach (IInspection oInspection in oInspections)
            {
                if (code.Trim() != "" && !CDRUtils.ValidateFilterCode(CDRProductFamily.Building, CDRFilterCodeGroupType.BuildingInspectionReslt,
                    oInspection.InspectionType.InspectionTypeKey, code, CurrentUser))
                {
                    return SetValidationMessage(GetDecoratedName("ebInspResult"), "Invalid Inspection Result");
                }
            }
            // A blank inspector ID is accepted and copied as blank; a non-blank one must belong to
            // an employee flagged IsInspector.
            string inspectedBy = oEntered.InspectedBy.EmployeeID;
            if (inspectedBy != null && inspectedBy.Trim().Length > 0 && !oEntered.InspectedBy.IsInspector)
            {
                return SetValidationMessage(GetDecoratedName("ebInspBy"), "Invalid Inspector");
            }
            foreach (IInspection oInspection in oInspections)
            {
                oInspection.InspectionResult.Code = code;
                // ResultBy always comes from the signed-in user's employee, never from the page.
                oInspection.ResultBy.EmployeeID = ((IAccessUser)CurrentUser).Employee.EmployeeID;
                oInspection.InspectedBy.EmployeeID = inspectedBy;
                oInspection.StartDateTime = oEntered.StartDateTime;
                oInspection.CompletedDateTime = oEntered.CompletedDateTime;
                oInspection.ResultDateTime = oEntered.ResultDateTime;
                oInspection.InspectionHours = oEntered.InspectionHours;
                oInspection.OdometerStart = oEntered.OdometerStart;
                oInspection.OdometerStop = oEntered.OdometerStop;
                oInspection.SameTripInspection = oEntered.SameTripInspection;
                // Each inspection is recorded on its own and the results are combined, so a
                // failure on one does not stop the others. The overload without carriers adds no
                // follow-up visit and changes no violation.
                result += oInspection.RecordInspectionResult();
            }
            if (result.IsSuccess)
            {
                // The view closes only when the combined result is a success, passing true where
                // OnClose passes false.
                result = CloseView(true, new object[] { true });
            }
            return result;
        }

        public Result OnClose()
        {
            return CloseView(true, new object[] { false });
        }
    }
}
