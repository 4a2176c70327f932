/*
 * Code-behind for the InfoViewer page showing a building inspection's recorded result. It declares
 * edit boxes for the review, application, inspection and inspection type numbers and the location.
 * It also declares a tab pane with problem, attachment and application viewer tabs, two buttons, a
 * mobile info label and a navigation bar. InitializeComponent sets the header title and attaches
 * an empty Page_Load, so the base page supplies the behavior.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Welririx.Core;
using Welririx.Core.Shared;
using Welririx.Core.Data;
using Welririx.Core.Data.Paging;

using Welririx.UI.Web.Controls;

namespace Welririx.CDR.Building
{
	public class BldgInspectionRecordResult : Welririx.UI.Web.Controls.InfoViewerPage
	{
		private void Page_Load(object sender, System.EventArgs e)
		{
		}


		#region Web Form Designer generated code
		/// <summary>
		/// The header title is set inside InitializeComponent, before the base OnInit runs.
		/// </summary>
		override protected void OnInit(EventArgs e)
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
			this.HeaderTitle = "Building Inspection - Record Result InfoViewer";
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

        protected Welririx.UI.Web.Controls.GroupBox GroupBox1;
        protected Welririx.UI.Web.Controls.EditBox ebReviewNo;
        protected Welririx.UI.Web.Controls.EditBox ebApplicationNumber;
        protected Welririx.UI.Web.Controls.EditBox ebInspectionType;
        protected Welririx.UI.Web.Controls.TabPane tpResultInfo;
        protected Welririx.UI.Web.Controls.TabPage tpgProblems;
        protected Welririx.UI.Web.Controls.EditBox ebInspectionNo;
        protected Welririx.UI.Web.Controls.Button button1;
        protected Welririx.UI.Web.Controls.Button button2;
        protected Welririx.UI.Web.Controls.TabPage tpgAttachments;
        protected Welririx.UI.Web.Controls.EditBox ebInspTypeNo;
        protected Welririx.UI.Web.Controls.EditBox ebLocation;
        protected Welririx.UI.Web.Controls.TabPage tpgApplViewer9;
        protected Welririx.UI.Web.Controls.Label lblMobileInfo;
        protected Welririx.UI.Web.Controls.NavigationBar nbBldgInspectionRecordResult;
	}
}
