/*
 * Code-behind for the building inspection search popup that BldgInspectionPopupApplet loads from
 * its page path. It only declares the controls the markup places: a search criteria group, an
 * inspection number range, an address container, the result grid with its columns and a search
 * grid layout. During OnInit it attaches an empty Page_Load, so the search behavior comes from
 * these controls and the applet.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Welririx.Core;
using Welririx.Core.Shared;
using Welririx.Core.Data;
using Welririx.Core.Data.Paging;
using Welririx.Utilities;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Controls.ValidationValue;
using Welririx.UI.Web;
using Welririx.Search;

namespace Welririx.CDR.Building
{
	public abstract class BldgInspectionPopup : System.Web.UI.UserControl
	{
        /// <summary>
        /// ASP.NET binds these protected fields to the markup controls whose IDs match their names.
        /// </summary>
        protected Welririx.UI.Web.Controls.GridColumn gridColumn1;
        protected Welririx.UI.Web.Controls.GridColumn gridColumn2;
        protected Welririx.UI.Web.Controls.GridColumn gridColumn3;
        protected Welririx.UI.Web.Controls.GridColumn gridColumn4;
        protected Welririx.UI.Web.Controls.GridColumn gridColumn5;
        protected Welririx.UI.Web.Controls.GridColumn gridColumn10;
        protected Welririx.UI.Web.Controls.GridColumn gcApplKey;
        protected Welririx.UI.Web.Controls.Grid gdSearch;
        protected Welririx.UI.Web.Controls.UserControlContainer uccAddress;
        protected Welririx.UI.Web.Controls.GroupBox gbSearchCriteria;
        protected Welririx.UI.Web.Controls.SearchRange srInspNo;
        protected Welririx.UI.Web.Controls.SearchGridLayout RG;
        protected Welririx.UI.Web.Controls.GridColumn gridColumn6;

		
		private void Page_Load(object sender, System.EventArgs e)
		{			
		}

		#region Web Form Designer generated code
		/// <summary>
		/// InitializeComponent attaches Page_Load before the base OnInit runs.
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
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

        private void ebWorkType_TextChanged(object sender, System.EventArgs e)
        {
        }
	
	}
}
