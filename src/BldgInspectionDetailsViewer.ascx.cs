using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace Welririx.CDR.Building
{
    /// <summary>
    /// User control holding the inspection and application detail grids; their columns come from
    /// markup.
    /// </summary>
    public class BldgInspectionDetailsViewer : System.Web.UI.UserControl
    {
        #region Protected Variables

        protected Welririx.UI.Web.Controls.GridColumn gcKey;
        protected Welririx.UI.Web.Controls.GridColumn gridColumn1;
        protected Welririx.UI.Web.Controls.Grid gridInspectionDetails;
        protected Welririx.UI.Web.Controls.Grid gridApplicationDetails;
        #endregion

        #region Event Handlers

        /// <summary>
        /// Handles the page load event.
        /// </summary>
        private void Page_Load(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// Handles the OnInit event.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            // The Load handler is attached before base.OnInit so it fires for this control.
            base.OnInit(e);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.Load += new System.EventHandler(Page_Load);
        }

        #endregion
    }
}
