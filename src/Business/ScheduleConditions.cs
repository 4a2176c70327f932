using System;

namespace Welririx.CDR.Building
{
    /// <summary>Schedule condition handlers named by HANDLER rows (METHOD = namespace.class.method).</summary>
    public static class ScheduleConditions
    {
        /// <summary>
        /// Inspections are made on working days: a visit scheduled on a Saturday or Sunday, or
        /// after the application has expired, cannot be scheduled. An unscheduled visit passes.
        /// </summary>
        public static bool WorkingDaysOnly(IBuildingApplication application, IInspection inspection)
        {
            DateTime date = inspection.ScheduledDateTime;
            if (date == DateTime.MinValue)
                return true;
            if (date.DayOfWeek == DayOfWeek.Saturday || date.DayOfWeek == DayOfWeek.Sunday)
                return false;
            DateTime? expires = application.ExpireDateTime;
            return !expires.HasValue || date.Date <= expires.Value.Date;
        }
    }
}
