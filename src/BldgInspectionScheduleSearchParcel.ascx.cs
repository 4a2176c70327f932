/*
 * Code-behind for the parcel version of the inspection schedule search, shown when the template
 * setup's PropertyOption is ShowParcel. It declares the markup's controls as protected fields and
 * has no logic of its own, since Page_Load is empty.
 */
namespace Welririx.CDR.Building
{
	using System;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using Welririx.Core;
	using Welririx.CDR;
	using Welririx.Resources;
	using UI.Web;
	using UI.Web.Controls;
	using UI.Web.Events;
	using UI.Web.Forms;

	/// <summary>
		/// Summary description for BldgInspectionScheduleSearchParcel.
		/// </summary>
		public abstract class BldgInspectionScheduleSearchParcel : System.Web.UI.UserControl
	{
		protected Welririx.UI.Web.Controls.NavigationBar nbSearchBldgAppl;
		protected Welririx.UI.Web.Controls.EditBox ebApNumber;
		protected Welririx.UI.Web.Controls.EditBox ebApplType;
		protected Welririx.UI.Web.Controls.EditBox ebPriority;
		protected Welririx.UI.Web.Controls.EditBox ebParcel;
		protected Welririx.UI.Web.Controls.EditBox ebParcelArea;
		protected Welririx.UI.Web.Controls.GroupBox gbAPSearchCriteria;
		protected Welririx.UI.Web.Controls.EditBox ebInspType;
		protected Welririx.UI.Web.Controls.EditBox ebAssignedTo;
		protected Welririx.UI.Web.Controls.EditBox ebSupervisor;
		protected Welririx.UI.Web.Controls.SearchRange srScheduleDate;
		protected Welririx.UI.Web.Controls.EditBox ebInspResult;
		/// <summary>
		/// The applet's PerformSearch finds these two checkboxes by their ID suffixes in the
		/// control values.
		/// </summary>
		protected Welririx.UI.Web.Controls.CheckBox cbUnscheduledOnly;
		protected Welririx.UI.Web.Controls.CheckBox cbUnassignedOnly;
		protected Welririx.UI.Web.Controls.GroupBox gbInspSearchCriteria;
		protected Welririx.UI.Web.Controls.Button button1;
		protected Welririx.UI.Web.Controls.SearchGridLayout RG;
		protected Welririx.UI.Web.Controls.GridColumn gcAppType;
		/// <summary>
		/// GetSelectedInspections and BldgInspectionScheduleClosed find this grid by the
		/// gBldgInspections suffix.
		/// </summary>
		protected Welririx.UI.Web.Controls.Grid gBldgInspections;

		private void Page_Load(object sender, System.EventArgs e)
		{
		}

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			// InitializeComponent runs before the base call, so the Load handler is wired before
			// the control's load events fire.
			base.OnInit(e);
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion
	
	}
}
