namespace Welririx.CDR
{
    using System;
    using System.Collections;
    using Welririx.Core;
    using Welririx.Core.Business;
    using Welririx.UI.Web;

    /// <summary>
    /// Scheduling window shared by the product families: it loads one component of ComponentType
    /// per selected key, registered under CompListID followed by its position, opens ViewPage, and
    /// on save writes the fields whose check box is ticked to every loaded component.
    /// </summary>
    public abstract class InspectionScheduleBaseApplet : ChildVisualApplet
    {
        protected abstract string CompListID { get; }
        protected abstract Type ComponentType { get; }
        protected abstract int Height { get; }
        protected abstract string Title { get; }
        protected abstract string ViewPage { get; }
        protected abstract int Width { get; }

        /// <summary>
        /// Keys are the boxed int keys of the selected records.
        /// </summary>
        public Result InitView(ArrayList keys)
        {
            Result result = Result.Success;
            for (int i = 0; i < keys.Count && result.IsSuccess; i++)
            {
                IComponent comp = (IComponent)NewComponent(ComponentType.FullName);
                comp.PrimaryKey = keys[i];
                result += comp.LoadByKey();
                CompList.Add(comp, CompListID + i);
            }
            if (result.IsSuccess)
            {
                result = OpenModalWindow(ViewPage, Width, Height, Title);
            }
            return result;
        }

        /// <summary>
        /// Writes the ticked fields to every loaded record. A ticked date box holding text that is
        /// not a date saves nothing. A record whose schedule condition refuses the new values is
        /// not saved, and the refusals are shown; the window closes when every record was saved.
        /// </summary>
        public Result OnSave()
        {
            Result result = Result.Success;
            string refused = "";
            bool callDate = Ticked("cbCallDate");
            bool scheduleDate = Ticked("cbScheduleDate");
            bool timePref = Ticked("cbTimePref");
            bool assignedTo = Ticked("cbAssignedTo");
            bool comments = Ticked("cbComments");
            DateTime callDateTime, scheduledDateTime;
            if (!ReadDate(callDate, "ebCallDateTime", out callDateTime) | !ReadDate(scheduleDate, "ebScheduledDateTime", out scheduledDateTime))
            {
                return result;
            }
            IComponent comp;
            for (int i = 0; (comp = CompList.GetByID(CompListID + i)) != null; i++)
            {
                if (callDate)
                {
                    SetProperty(comp, "CallDateTime", callDateTime);
                }
                if (scheduleDate)
                {
                    SetProperty(comp, "ScheduledDateTime", scheduledDateTime);
                    SetProperty(GetProperty(comp, "ScheduledBy"), "EmployeeID", CurrentUser.Employee.EmployeeID);
                }
                if (timePref)
                {
                    SetProperty(comp, "TimePreference", TextValue("ebTimePreference"));
                }
                if (assignedTo)
                {
                    string employeeId = TextValue("ebAssignedTo").Trim();
                    SetProperty(GetProperty(comp, "AssignedTo"), "EmployeeID", employeeId.Length > 0 ? employeeId : " ");
                }
                if (comments)
                {
                    SetProperty(comp, "Comments", TextValue("hcComments"));
                }
                Result saved = scheduleDate ? (Result)ComponentType.GetMethod("CheckScheduleCondition").Invoke(comp, null) : Result.Success;
                if (saved.IsSuccess)
                {
                    saved = comp.Update();
                }
                if (!saved.IsSuccess)
                {
                    refused += saved.Description + "\n";
                    comp.LoadByKey();
                }
            }
            if (refused.Length > 0)
            {
                result = OpenMessageBox(refused);
            }
            else
            {
                result = CloseModalView(true);
            }
            return result;
        }

        public Result OnClose()
        {
            return CloseModalView(false);
        }

        private bool Ticked(string checkBoxId)
        {
            object value = GetControlValueContaining(checkBoxId);
            return value is bool && (bool)value;
        }

        private string TextValue(string controlId)
        {
            return Converter.CastToString(GetControlValueContaining(controlId));
        }

        /// <summary>
        /// The box's date (the null date when empty). False, with a message on the box, when it is
        /// ticked and holds text that is not a date.
        /// </summary>
        private bool ReadDate(bool ticked, string controlId, out DateTime value)
        {
            string text = TextValue(controlId).Trim();
            if (DateTime.TryParse(text, out value) || !ticked || text.Length == 0)
            {
                return true;
            }
            SetValidationMessage(GetDecoratedName(controlId), "Invalid date '" + text + "'.");
            return false;
        }

        private static object GetProperty(object target, string name)
        {
            return target.GetType().GetProperty(name).GetValue(target, null);
        }

        private static void SetProperty(object target, string name, object value)
        {
            target.GetType().GetProperty(name).SetValue(target, value, null);
        }
    }
}
