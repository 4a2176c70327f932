/*
 * Shows the change log for one inspection detail. InitView registers a new detail component and a
 * log collection in CompList and, when the key is non-empty, loads the detail by key and then its
 * log entries. The log page then opens in a 673 by 536 window.
 */
using Welririx.Core;
using Welririx.Core.Business;
using System;

namespace Welririx.CDR.Building
{
	public class BldgInspectionDetailLogApplet : Welririx.UI.Web.ChildVisualApplet
	{
		private const string m_DETAIL = "Detail";

		private const string m_DETAILLOG = "DetailLog";

		protected override Result SetDefaultValues()
		{
			Result result = Result.Success;
			try
			{
				result = base.SetDefaultValues();
			}
			catch (Exception ex)
			{
				base.OpenErrorBox(ex);
			}
			return result;
		}

		public override Result InitView(object oKey)
		{
			Result result = Result.Success;
			try
			{
				// A null key throws here, and a non-numeric key throws in int.Parse below. In both
				// cases OpenErrorBox shows the error and no window opens.
				string sKey = oKey.ToString();
				IInspectionDetail inspectionDetail = base.NewComponent("Welririx.CDR.Building.InspectionDetail") as IInspectionDetail;
				IInspectionDetailLogCollection inspectionDetailLogCollection = base.NewComponent("Welririx.CDR.Building.InspectionDetailLogCollection") as IInspectionDetailLogCollection;
				if (inspectionDetail != null && inspectionDetailLogCollection != null)
				{
					base.CompList.Add(inspectionDetail, m_DETAIL);
					base.CompList.Add(inspectionDetailLogCollection, m_DETAILLOG);
					// With an empty key the window still opens, showing the unloaded components.
					if (sKey.Length > 0)
					{
						inspectionDetail.InspectionDetailKey = int.Parse(sKey);
						inspectionDetailLogCollection.InspectionDetail = int.Parse(sKey);
						result = inspectionDetail.LoadByKey();
						if (result.IsSuccess)
						{
							result = inspectionDetailLogCollection.Load();
						}
					}
					base.OpenWindow(base.PagePath + "/BldgInspectionDetailLog.aspx", 673, 536);
				}
			}
			catch (Exception ex)
			{
				base.OpenErrorBox(ex);
			}
			return result;
		}
	}
}
