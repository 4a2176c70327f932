/*
 * Code-behind for the inspection schedule page. ASP.NET binds its protected fields to the controls
 * with the same IDs in the page markup: edit boxes for call time, scheduled time, time preference
 * and assignee, a comments box, five checkboxes, three group boxes and a navigation bar. Page_Load
 * does nothing.
 */
namespace Welririx.CDR.Building
{
    using Welririx.Core;
    using Welririx.UI.Web;
    using Welririx.UI.Web.Controls;

    public class BldgInspectionSchedule
        : Welririx.UI.Web.Controls.Page
    {
        protected EditBox ebCallDateTime;
        protected EditBox ebScheduledDateTime;
        protected EditBox ebTimePreference;
        protected HTMLComments hcComments;
        protected EditBox ebAssignedTo;
        protected GroupBox Groupbox2;
        protected GroupBox Groupbox5;
        protected GroupBox Groupbox1;
        protected CheckBox cbCallDate;
        protected CheckBox cbScheduleDate;
        protected CheckBox cbTimePref;
        protected CheckBox cbAssignedTo;
        protected CheckBox cbComments;

        protected NavigationBar nbBldgInspSchedule;
        /*****************************************************
		 * Page level event and methods
		 *****************************************************/
        private void Page_Load(object sender, System.EventArgs e)
        {

        }

        #region Web Form Designer generated code

        /// <summary>
        /// InitializeComponent runs before base.OnInit, so the Load handler is attached before the
        /// page reaches its load phase.
        /// </summary>
        protected override void OnInit(System.EventArgs e)
        {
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
