using System;
using System.Web.UI.WebControls;

namespace Welririx.CDR.Building
{
	/// <summary>
	/// Page shell for confirming an inspection delete; the button and navigation come from markup.
	/// </summary>
	public class BldgInspectionDeleteConfirm : Welririx.UI.Web.Controls.Page
	{
        #region Protected Control Variables

        protected Welririx.UI.Web.Controls.NavigationBar NavigationBar1;
        protected Welririx.UI.Web.Controls.GroupBox GroupBox1;
        protected Welririx.UI.Web.Controls.TextButton tbBldgDeleteConfirm;
        #endregion

        #region Event Handler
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
            // The page ID and Load handler are set before base initialization runs.
            base.OnInit(e);
        }
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.ID = "BldgInspectionDeleteConfirm";
            this.Load += new System.EventHandler(Page_Load);

        }
		#endregion
	}
}
