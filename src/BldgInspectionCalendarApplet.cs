using System;
using System.Collections;
using Welririx.Core.Calendar;
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.Core.AccessControl;
using Welririx.UI.Web;
using Welririx.UI.Web.Events;

namespace Welririx.CDR.Building
{
	/// <summary>
	/// Calendar populator for building inspections. It supplies a per-day count for the summary
	/// view and one item per inspection for the detail view, and it handles opening an inspection
	/// and drag-and-drop rescheduling.
	/// </summary>
	public class BldgInspectionCalendarApplet : ContainedVisualApplet, ICalendarPopulator
	{
		public BldgInspectionCalendarApplet()
		{
		}

		public override Result InitView()
		{
			Result result = Result.Success;

			return result;
		}

		/// <summary>
		/// Nothing is added when oEmployeeIds is empty, even if showUnassigned is true. A failed
		/// load leaves oItems untouched and the failing result is returned.
		/// </summary>
		public Result GetSummaryCalendarItems(ISummaryCalendarItemCollection oItems, string[] oEmployeeIds, bool showCompleted, bool showUnassigned )
		{
			Result result = Result.Success;
			string monthAssigned = "InspectionMonthAssignedDisplay";

			// Check that they have chosen at least one employee to be
			// displayed otherwise there is nothing to report.
			if(oEmployeeIds.Length > 0)
			{

				// Load up all of the inspections for the given employees
				ArrayList assignedTo = new ArrayList();
				foreach (string employeeId in oEmployeeIds)
				{
					assignedTo.Add(employeeId);
				}

				// Load unassigned inspections
				if (showUnassigned)
					assignedTo.Add(" ");

				IInspectionCollection inspections = (IInspectionCollection)this.NewComponent("Welririx.CDR.Building.InspectionCollection");
                inspections.Clear();

				// This data operative will be used to refine the insepction 
				// search to only those that are required.
				DBOperativeCollection dbOperatives = new DBOperativeCollection();
				dbOperatives.Add(new IDOperativeByCommonID("CDR.Building", "Inspection.AssignedTo.EmployeeID", ComparisonOperator.InList, assignedTo));
				// The date bounds are widened to whole days, from midnight of BeginRange to
				// 23:59:59 of EndRange. For example, a range ending on the 31st keeps an
				// inspection at 16:30 on the 31st.
				dbOperatives.Add(new IDOperativeByCommonID("CDR.Building", "Inspection.ScheduledDateTime", ComparisonOperator.GreaterThanEquals, new DateTime(oItems.BeginRange.Year, oItems.BeginRange.Month, oItems.BeginRange.Day, 0, 0, 0)));
				dbOperatives.Add(new IDOperativeByCommonID("CDR.Building", "Inspection.ScheduledDateTime", ComparisonOperator.LessThanEquals, new DateTime(oItems.EndRange.Year, oItems.EndRange.Month, oItems.EndRange.Day, 23, 59, 59)));

				// If we must be concerned with showing completed inspections then add the extra filter.
				if (!showCompleted)
					dbOperatives.Add(new IDOperativeByCommonID("CDR.Building", "Inspection.InspectionResult.Code", ComparisonOperator.IsNull, " "));

				// Load up the data from the database as per the filter.
				result += inspections.Load(dbOperatives);

				if(result.IsSuccess && inspections.Count > 0)
				{
					// Loop through the days between the start and end date, both included.
					DateTime processingDate;
					for(processingDate = oItems.BeginRange; processingDate <= oItems.EndRange; processingDate = processingDate.AddDays(1))
					{
						// Count the inspections we have for the current processing date.
						int inspectionCount = 0;
						// The loop rescans the whole collection for each day, so the cost is days
						// times inspections.
						foreach (IInspection inspection in inspections)
						{
							if (inspection.ScheduledDateTime.Date == processingDate.Date)
								inspectionCount += 1;
						}
						// Add calendar items for the current processing date if we have matched any scheduled inspections.
						if (inspectionCount > 0)
						{
							// The key is reset on every pass because LoadLocalString overwrites
							// the variable with the formatted text, which would otherwise become
							// the next day's lookup key.
							monthAssigned = "InspectionMonthAssignedDisplay";
							result += this.LoadLocalString(ref monthAssigned, monthAssigned, inspectionCount.ToString());
							oItems.Add(new SummaryCalendarItem(processingDate, monthAssigned));
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Adds one detail item per loaded inspection and enables rescheduling. The employee and
		/// date filters are the same as in the summary view.
		/// </summary>
		public Result GetDetailCalendarItems(IDetailCalendarItemCollection oItems, string[] oEmployeeIds, bool showCompleted, bool showUnassigned)
		{
			Result result = Result.Success;
			string weekAssignedDaily = "InspectionAssignedDailyType";
			string itemDescription = "InspectionAssignedDailyDesc";
			DetailCalendarItem weekAssignedItem;

			if (oEmployeeIds.Length > 0)
			{
				// Load up all of the inspections for the given employees
				ArrayList assignedTo = new ArrayList();
				foreach (string employeeId in oEmployeeIds)
				{
					assignedTo.Add(employeeId);
				}

				// Load unassigned inspections
				if (showUnassigned)
					assignedTo.Add(" ");

				IInspectionCollection inspections = (IInspectionCollection)this.NewComponent("Welririx.CDR.Building.InspectionCollection");
				if (inspections != null)
				{
					inspections.Clear();

					// This data operative will be used to refine the inspection 
					// search to only those that are required.
					DBOperativeCollection dbOperatives = new DBOperativeCollection();
					dbOperatives.Add(new IDOperativeByCommonID("CDR.Building", "Inspection.ScheduledDateTime", ComparisonOperator.GreaterThanEquals, new DateTime(oItems.BeginRange.Year, oItems.BeginRange.Month, oItems.BeginRange.Day, 0, 0, 0)));
					dbOperatives.Add(new IDOperativeByCommonID("CDR.Building", "Inspection.ScheduledDateTime", ComparisonOperator.LessThanEquals, new DateTime(oItems.EndRange.Year, oItems.EndRange.Month, oItems.EndRange.Day, 23, 59, 59)));
					dbOperatives.Add(new IDOperativeByCommonID("CDR.Building", "Inspection.AssignedTo.EmployeeID", ComparisonOperator.InList, assignedTo));

					// If we must be concerned with showing completed inspections then add the extra filter.
					if (!showCompleted)
						dbOperatives.Add(new IDOperativeByCommonID("CDR.Building", "Inspection.InspectionResult.Code", ComparisonOperator.IsNull, " "));

					// Load up the data from the database as per the filter.
					result += inspections.Load(dbOperatives);

					if (result.IsSuccess && inspections.Count > 0)
					{
						foreach (IInspection inspection in inspections)
						{
							// This will produce: "[ApplicationName] - [InspType]" as the text displayed in the calendar detail
							weekAssignedDaily = "InspectionAssignedDailyType";
							itemDescription = "InspectionAssignedDailyDesc";
							this.LoadLocalString(ref weekAssignedDaily, weekAssignedDaily);
							this.LoadLocalString(ref itemDescription, itemDescription, inspection.InspectionType.Code);
							// The inspection key string becomes the item key, and it is parsed
							// back with int.Parse in OnZoom and OnRescheduleItem. An inspection
							// has the same start and end, so each item is a point in time.
							weekAssignedItem = new DetailCalendarItem(inspection.InspectionKey.ToString(), inspection.ScheduledDateTime, inspection.ScheduledDateTime, weekAssignedDaily, inspection.AssignedTo.EmployeeID, itemDescription, inspection);
							oItems.Add(weekAssignedItem);
						}
						// Set the additional rights so that the user can drag and drop items in the calendar.
						oItems.SetCanReschedule(true, weekAssignedDaily);
					}
				}
			}

			return result;
		}

		/// <summary>
		/// sKey is the detail item key, which is the inspection key as a string. When the viewer
		/// closes, ViewerClosed asks the parent to refresh.
		/// </summary>
		public Result OnZoom(string sKey)
		{
			Result result = Result.Success;

            result += CallChildApplet("Welririx.CDR.Building.BldgInspectionViewerApplet", new EventDelegate(ViewerClosed), Welririx.Core.Converter.CastToInt(sKey), true);
			return result;
		}

		public Result ViewerClosed(params object[] returnValues)
		{
			return CallParentDelegate("RefreshForChild");
		}

		/// <summary>
		/// This throws a FormatException if key is not an integer. Nothing is saved unless the load
		/// succeeds and the type's schedule condition allows it.
		/// </summary>
		public Result OnRescheduleItem(string key, string empid, DateTime startDate, IDetailCalendarItemCollection items)
		{
			Result result = Result.Success;

			// Create and load up a inspection.
            IInspection inspection = (IInspection)this.NewComponent("Welririx.CDR.Building.Inspection");
			if (inspection != null)
			{
				inspection.InspectionKey = int.Parse(key);
				result = inspection.LoadByKey();

                if (result.IsSuccess)
                {
                    inspection.AssignedTo.EmployeeID = empid;
                    inspection.ScheduledDateTime = startDate;
                    // Execute the Schedule Condition on the insp type so that we can determine if this new date it valid.
                    object condValue;
                    result = ServerApplication.InvokeSpecificEvent(
                        inspection.InspectionType.ScheduleConditionFormula.HandlerKey,
                        CurrentUser.UserInfo,
                        out condValue,
                        inspection.BuildingApplication,
                        inspection);

                    // can be scheduled?
                    if (result.IsSuccess && condValue != null && condValue.GetType() == typeof(Boolean) && !(bool)condValue)
                    {
                        result.Add(new Result(2944992, ResultSeverity.Error, inspection.InspectionType.Code + " cannot be scheduled."));
                    }

                    // all good, then save changes..
                    if (result.IsSuccess)
                    {
                        // Besides the date and assignee, the current user is recorded as the
                        // scheduler.
                        inspection.ScheduledBy.EmployeeID = CurrentUser.Employee.EmployeeID;
                        result = inspection.Update();

                        // Add the updated item to the collection.
                        if (result.IsSuccess)
                        {
                            // This will produce: "[ApplicationName] - [InspType]" as the text displayed in the calendar detail
                            string weekAssignedDaily = "InspectionAssignedDailyType";
                            string itemDescription = "InspectionAssignedDailyDesc";
                            this.LoadLocalString(ref weekAssignedDaily, weekAssignedDaily);
                            this.LoadLocalString(ref itemDescription, itemDescription, inspection.InspectionType.Code);
                            // The caller's collection receives a fresh item built from the saved
                            // values, so the moved item is shown at its new slot and stays
                            // draggable.
                            DetailCalendarItem weekAssignedItem = new DetailCalendarItem(inspection.InspectionKey.ToString(), inspection.ScheduledDateTime, inspection.ScheduledDateTime, weekAssignedDaily, inspection.AssignedTo.EmployeeID, itemDescription, inspection);
                            weekAssignedItem.CanReschedule = true;
                            items.Add(weekAssignedItem);
                        }
                    }
                }
			}
			return result;
		}

	}

}
