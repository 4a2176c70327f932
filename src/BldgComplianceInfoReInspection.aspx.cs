/*
 * Code-behind for a page titled "Reschedule Inspection". It declares no control fields and only
 * sets the header title. OnInit wires Page_Load to the Load event through InitializeComponent, and
 * both methods assign the same title.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Welririx.CDR.UI.Web.Common;
using Welririx.UI.Web.Controls;
using Welririx.UI;
using Welririx.Core;
using Welririx.Core.UserProfile;
using Welririx.CDR.UI.Web;

namespace Welririx.CDR.Building
{
    /// <summary>
    /// Summary description for BldgComplianceInfoReInspection.
    /// </summary>
    public class BldgComplianceInfoReInspection : Welririx.UI.Web.Controls.Page
    {
        /// <summary>
        /// Page Load.
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">EventArgs</param>
        private void Page_Load(object sender, System.EventArgs e)
        {
            // This repeats the title set during OnInit and is the only work done on Load.
            HeaderTitle = "Reschedule Inspection";
        }

        /// <summary>
        /// OnInit.
        /// </summary>
        /// <param name="e">EventArgs</param>
        protected override void OnInit(System.EventArgs e)
        {
            // This runs before base.OnInit, so the Load handler is attached before the base page
            // initializes.
            InitializeComponent();
            base.OnInit(e);
        }

        /// <summary>
        /// Initialize Component.
        /// </summary>
        private void InitializeComponent()
        {
            this.HeaderTitle = "Reschedule Inspection";
            this.Load += new System.EventHandler(this.Page_Load);
        }
    }
}
