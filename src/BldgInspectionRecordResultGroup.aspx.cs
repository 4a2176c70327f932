using System;
using Welririx.UI.Web.Controls;

namespace Welririx.CDR.Building
{
	/// <summary>
	/// Page showing one inspection's results: inspector, dates, result, hours and odometer
	/// readings.
	/// </summary>
	public class BldgInspectionRecordResultGroup : Welririx.UI.Web.Controls.Page
	{
		protected Welririx.UI.Web.Controls.GroupBox gbMain;
    protected Welririx.UI.Web.Controls.NavigationBar nbInspectionResults;
    protected Welririx.UI.Web.Controls.EditBox ebSameTripInspNo;
    protected Welririx.UI.Web.Controls.EditBox ebInspBy;
    protected Welririx.UI.Web.Controls.EditBox ebInspStartedDate;
    protected Welririx.UI.Web.Controls.EditBox ebInspComplDate;
    protected Welririx.UI.Web.Controls.EditBox ebInspResult;
    protected Welririx.UI.Web.Controls.EditBox ebInspResultDate;
    protected Welririx.UI.Web.Controls.EditBox ebInspHrs;
    protected Welririx.UI.Web.Controls.EditBox ebInspOdometerStart;
    protected Welririx.UI.Web.Controls.EditBox ebInspOdometerStop;
    /// <summary>
    /// Container for the swappable user control area.
    /// </summary>
    protected UserControlContainer uccSwap;

    private void Page_Load(object sender, System.EventArgs e)
    {

    }

    /// <summary>
    /// Handlers are wired before base.OnInit raises Init, so they are attached before any page
    /// event they subscribe to can fire, including Load later in the life cycle.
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
        this.ebInspResultDate.TextChanged += new System.EventHandler(this.ebInspResultDate_TextChanged);
        this.Load += new System.EventHandler(this.Page_Load);

    }

    /// <summary>
    /// TextChanged is raised only on a postback whose submitted result date differs from the
    /// previous value.
    /// </summary>
    private void ebInspResultDate_TextChanged(object sender, EventArgs e)
    {

    }
  }
}
