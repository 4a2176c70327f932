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
    /// User control shell for the inspection code violation grid; the grid is set up in markup.
    /// </summary>
    public class BldgInspectionCodeViolationGrid : System.Web.UI.UserControl
    {
        #region Protected Variables

        protected Welririx.UI.Web.Controls.Grid gInspCodeViols;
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
            // InitializeComponent runs before base.OnInit so the Load handler is attached before
            // the load phase starts.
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
