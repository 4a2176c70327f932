/*
 * Supplies the settings the schedule base applet reads: components under the ID Inspection with
 * type IInspection, and an 800 by 581 window titled for scheduling building inspections that shows
 * the schedule page under the applet's page path.
 */
namespace Welririx.CDR.Building
{
    using Welririx.Core;
    using Welririx.Core.Attributes;
    using Welririx.CDR;
    using Welririx.CDR.Building.UI;
    using Welririx.UI.Web;
    using System;

    public class BldgInspectionScheduleApplet
        : InspectionScheduleBaseApplet
    {
        private const string m_BuildingInspection = "Inspection";
        /// <summary>
        /// Returns the constant above, so the ID is set in one place.
        /// </summary>
        protected override string CompListID
        {
            get
            {
                return m_BuildingInspection;
            }
        }
        protected override Type ComponentType
        {
            get
            {
                return typeof(IInspection);
            }
        }
        protected override int Height
        {
            get
            {
                return 581;
            }
        }
        protected override string Title
        {
            get
            {
                return "Schedule Building Inspections";
            }
        }
        protected override string ViewPage
        {
            get
            {
                return PagePath + "/BldgInspectionSchedule.aspx";
            }
        }
        protected override int Width
        {
            get
            {
                return 800;
            }
        }
    }
}
