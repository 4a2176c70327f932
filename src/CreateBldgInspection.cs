/*
 * Declares the controls of a building inspection page and, on initialization, hooks TextChanged
 * handlers to four edit boxes, sets the applet type name and header title on the base Page, and
 * attaches Page_Load. Every handler body here is empty, so any behavior the page shows comes from
 * the base Page and the applet it names.
 */
namespace Welririx.CDR.Building
{
	using System;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using Welririx.UI.Web.Controls;

	public class CreateBldgInspection : Page
	{
		protected Header hdrCreateBldgInspection;
		protected NavigationBar nbCreateBldgInspection;
		protected EditBox ebInspectionType;
		protected EditBox ebApplicationNumber;
		protected EditBox ebLocation;
		protected EditBox ebAssignedTo;
		protected NavigationBar nbCreateBldgInspType;
		protected HTMLComments hcComments;
		protected EditBox ebCallDateTime;
		protected EditBox ebScheduledDateTime;
		protected GroupBox Groupbox2;
		protected AttachmentsCtl AttachmentsCtl1;
		protected GroupBox gbInspectionInfo;
		protected EditBox ebTimePreference;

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
			// InitializeComponent runs first, so the event hookups, Applet name and header title
			// are already set when the base class performs its own initialization.
			base.OnInit(e);
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
            ebApplicationNumber.TextChanged += new System.EventHandler(this.ebApplicationNumber_TextChanged);
            ebInspectionType.TextChanged += new System.EventHandler(this.ebInspectionType_TextChanged);
			this.ebCallDateTime.TextChanged += new System.EventHandler(this.ebCallDateTime_TextChanged);
			this.ebTimePreference.TextChanged += new System.EventHandler(this.ebTimePreference_TextChanged);
            this.Applet = "Welririx.CDR.Building.CreateBldgInspectionApplet";
            this.HeaderTitle = "Create Building Inspection";
            this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		private void EditBox1_TextChanged(object sender, System.EventArgs e)
		{
		}

		private void ebCallDateTime_TextChanged(object sender, System.EventArgs e)
		{
		}

		private void DropDownBox1_SelectedIndexChanged(object sender, System.EventArgs e)
		{
		}


		private void ebInspectionType_TextChanged(object sender, System.EventArgs e)
		{
		}

		private void ebTimePreference_TextChanged(object sender, System.EventArgs e)
		{
		}

		private void ebApplicationNumber_TextChanged(object sender, System.EventArgs e)
		{
		}

	}
}
