/*
 * Code-behind for the inspection history user control, placed in the
 * BuildingApplicationInspectionApplet namespace and importing the building types. It declares a
 * record-results label and a history grid with columns for the key, type and type number, partial
 * flag, result with its date and author, and assignee. Further columns hold call, schedule and
 * time preference details, the inspector, start and completion times, location and comments.
 * Page_Load is empty, so the markup and controls supply all behavior.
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
using Welririx.CDR.Building;
using System.Web.UI;


namespace BuildingApplicationInspectionApplet
{
	public class BldgInspectionHistory : System.Web.UI.UserControl
	{
        protected Welririx.UI.Web.Controls.Label recordResultsLink;
        protected Welririx.UI.Web.Controls.Grid historyGrid;
        /// <summary>
        /// Each GridColumn field from here on is bound by ASP.NET to the markup column with the
        /// same ID.
        /// </summary>
        protected Welririx.UI.Web.Controls.GridColumn gcKey;
        protected Welririx.UI.Web.Controls.GridColumn gcType;
        protected Welririx.UI.Web.Controls.GridColumn gcTypeNo;
        protected Welririx.UI.Web.Controls.GridColumn gcPartial;
        protected Welririx.UI.Web.Controls.GridColumn gcResult;
        protected Welririx.UI.Web.Controls.GridColumn gcResultDate;
        protected Welririx.UI.Web.Controls.GridColumn gcResultBy;
        protected Welririx.UI.Web.Controls.GridColumn gdAssignedTo;
        protected Welririx.UI.Web.Controls.GridColumn gcCallDateTime;
        protected Welririx.UI.Web.Controls.GridColumn gcCallBy;
        protected Welririx.UI.Web.Controls.GridColumn gcScheduleDate;
        protected Welririx.UI.Web.Controls.GridColumn gcScheduledBy;
        protected Welririx.UI.Web.Controls.GridColumn gcTimePreference;
        protected Welririx.UI.Web.Controls.GridColumn gcInspectedBy;
        protected Welririx.UI.Web.Controls.GridColumn gcStartDateTime;
        protected Welririx.UI.Web.Controls.GridColumn gcCompletedDateTime;
        protected Welririx.UI.Web.Controls.GridColumn gcLocation;
        protected Welririx.UI.Web.Controls.GridColumn gcComments;
	
        protected void Page_Load(object sender, System.EventArgs e)
        {}

	}
}
