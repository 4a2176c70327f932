using System;
using System.Web.UI.WebControls;

namespace Welririx.CDR.Building
{
	/// <summary>
	/// Popup page that shows an inspection detail's description and its log grid, filled by
	/// BldgInspectionDetailLogApplet.
	/// </summary>
	public class BldgInspectionDetailLog : Welririx.UI.Web.Controls.Page
	{
		#region Protected control variables
		protected Welririx.UI.Web.Controls.EditBox ebDescription;
		protected Welririx.UI.Web.Controls.NavigationBar nbDetail;
		protected Welririx.UI.Web.Controls.GroupBox GroupBox1;
		protected Welririx.UI.Web.Controls.GridColumn gridColumn1;
		protected Welririx.UI.Web.Controls.GridColumn gridColumn2;
		protected Welririx.UI.Web.Controls.GridColumn gridColumn3;
		protected Welririx.UI.Web.Controls.Button button1;
		protected Welririx.UI.Web.Controls.Grid gDetailsLog;
		#endregion

        #region Private event handlers
        /// <summary>
        /// Handles the page load event.
        /// </summary>
        private void Page_Load(object sender, System.EventArgs e)
        {
         }
        #endregion

        #region Web Form Designer generated code
        /// <summary>
        /// Handles the OnInit event.
        /// </summary>
        /// <param name="e">Event data.</param>
        protected override void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            // Wires the Load handler before base initialization so it runs during this request.
            base.OnInit(e);
        }
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.Load += new System.EventHandler(Page_Load);
        }
		#endregion
	}
}
