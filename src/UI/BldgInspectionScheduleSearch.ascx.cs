/*
 * Code-behind for a building inspection schedule search control. ASP.NET binds its protected
 * fields by ID to controls in the control's markup: edit boxes inside two criteria group boxes, a
 * schedule-date search range, unscheduled-only and unassigned-only checkboxes, four buttons, a map
 * drawer, a nested user-control container, an address label, a search grid layout and the
 * inspections grid. It defines no behaviour beyond wiring an empty Load handler.
 */
namespace Welririx.CDR.Building.UI
{
    using System;
    using System.Web;
    using System.Web.UI.WebControls;
    using System.Web.UI.HtmlControls;
    using Welririx.Core;
    using Welririx.Core.Data;
    using Welririx.CDR;
    using Welririx.UI.Web.Controls;
    using Welririx.UI.Web;

    /// <summary>
    /// The class is abstract because ASP.NET builds the concrete control class from the markup that
    /// inherits from it, and that generated class is what gets instantiated.
    /// </summary>
    public abstract class BldgInspectionScheduleSearch
        : System.Web.UI.UserControl
    {
        protected Welririx.UI.Web.Controls.EditBox ebApplType;
        protected Welririx.UI.Web.Controls.EditBox ebPriority;
        protected Welririx.UI.Web.Controls.GroupBox gbAPSearchCriteria;
        protected Welririx.UI.Web.Controls.NavigationBar nbSearchBldgAppl;
        protected Welririx.UI.Web.Controls.EditBox ebApNumber;
        protected Welririx.UI.Web.Controls.GroupBox gbInspSearchCriteria;
        protected Welririx.UI.Web.Controls.EditBox ebInspType;
        protected Welririx.UI.Web.Controls.EditBox ebAssignedTo;
        /// <summary>
        /// A single range control holds both ends of the schedule-date search.
        /// </summary>
        protected Welririx.UI.Web.Controls.SearchRange srScheduleDate;
        protected Welririx.UI.Web.Controls.CheckBox cbUnscheduledOnly;
        protected Welririx.UI.Web.Controls.CheckBox cbUnassignedOnly;
        protected Welririx.UI.Web.Controls.EditBox ebSupervisor;
        protected Welririx.UI.Web.Controls.EditBox ebAddrArea;
        protected Welririx.UI.Web.Controls.Button button1;
        protected Welririx.UI.Web.Controls.Button button2;
        protected Welririx.UI.Web.Controls.MapDrawer MapDrawer1;
        protected Welririx.UI.Web.Controls.UserControlContainer UserControlContainer2;
        protected Welririx.UI.Web.Controls.Label lblAddress;
        protected Welririx.UI.Web.Controls.SearchGridLayout RG;
        protected Welririx.UI.Web.Controls.Button button3;
        protected Welririx.UI.Web.Controls.Button button4;
        protected Welririx.UI.Web.Controls.Grid gBldgInspections;

        private void Page_Load(object sender, System.EventArgs e)
        {
        }

        #region Web Form Designer generated code and event methods

        /// <summary>
        /// InitializeComponent attaches Page_Load before the base OnInit runs, so the handler is in
        /// place before the control's load phase.
        /// </summary>
        protected override void OnInit(System.EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            base.OnInit(e);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.Load += new System.EventHandler(this.Page_Load);
        }

        #endregion
    }
}
