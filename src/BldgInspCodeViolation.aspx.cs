/*
 * Code-behind for a building inspection code violation page. It declares its edit boxes, comments
 * control, group box and navigation bar as fields but runs no logic on them. Unlike the two
 * compliance pages, it sets no header title. OnInit only attaches an empty Page_Load to the Load
 * event.
 */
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
    /// Summary description for BldgInspCodeViolation.
    /// </summary>
    public class BldgInspCodeViolation : Welririx.UI.Web.Controls.Page
    {
        /// <summary>
        /// These fields are bound by ID to the page's controls. No code here reads or writes them,
        /// so what they show is left to the base page and the controls themselves.
        /// </summary>
        protected Welririx.UI.Web.Controls.EditBox ebCodeViolation;
        protected Welririx.UI.Web.Controls.EditBox ebCodeViolDateTime;
        protected Welririx.UI.Web.Controls.EditBox ebCodeViolStatus;
        protected Welririx.UI.Web.Controls.EditBox ebCodeViolStatusDateTime;
        protected Welririx.UI.Web.Controls.HTMLComments HTMLComments2;
        protected Welririx.UI.Web.Controls.GroupBox GroupBox5;
        protected Welririx.UI.Web.Controls.EditBox ebLocation;
        protected Welririx.UI.Web.Controls.EditBox Editbox1;
        protected Welririx.UI.Web.Controls.NavigationBar NBBldgConditions;

        /// <summary>
        /// Page Load.
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">EventArgs</param>
        private void Page_Load(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// OnInit.
        /// </summary>
        /// <param name="e">EventArgs</param>
        protected override void OnInit(System.EventArgs e)
        {
            // InitializeComponent registers Page_Load before base.OnInit runs. Because the handler
            // body is empty, it adds no behavior on Load.
            InitializeComponent();
            base.OnInit(e);
        }

        /// <summary>
        /// Initialize Component.
        /// </summary>
        private void InitializeComponent()
        {
            this.Load += new System.EventHandler(this.Page_Load);
        }
    }
}
