/*
 * Code-behind for the building compliance information page. It declares the page's navigation bar,
 * edit boxes and text template as fields and sets the header title to "Compliance Information".
 * InitializeComponent sets the title during OnInit and hooks Page_Load to the Load event, which
 * sets the same title again.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Welririx.Core;
using Welririx.Core.UserProfile;
using Welririx.UI.Web.Controls;

using Welririx.CDR.UI.Web.Common;

namespace Welririx.CDR.Building
{
    /// <summary>
    /// Summary description for BuildingComplianceInformation.
    /// </summary>
    public class BldgComplianceInfo : Welririx.UI.Web.Controls.Page
    {
        /// <summary>
        /// These are protected so ASP.NET can bind them by ID to the page's controls; nothing in
        /// this class reads or writes them.
        /// </summary>
        protected NavigationBar NBBldgComplianceInfo;
        protected EditBox EBStatusDateTime;
        protected TextTemplate ttComplianceInfo;
        protected EditBox EBViolationStatus;

        /// <summary>
        /// Page Load.
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">EventArgs</param>
        private void Page_Load(object sender, System.EventArgs e)
        {
            // This runs on Load, after OnInit has already set the same title.
            HeaderTitle = "Compliance Information";
        }

        /// <summary>
        /// OnInit.
        /// </summary>
        /// <param name="e">EventArgs</param>
        protected override void OnInit(System.EventArgs e)
        {
            // InitializeComponent runs before base.OnInit, so the title and Load handler are in
            // place before the base page's Init logic runs.
            InitializeComponent();
            base.OnInit(e);
        }
        
        /// <summary>
        /// Initialize Component.
        /// </summary>
        private void InitializeComponent()
        {
            this.HeaderTitle = "Compliance Information";
            this.Load += new System.EventHandler(this.Page_Load);
        }
    }
}
