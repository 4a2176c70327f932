// Stand-in for the Welririx platform (not the real product): small applet-side types (delegates, commands, calendar, to-do list).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.UI.Web.Controls;

namespace Welririx.UI
{
    internal static class NamespacePlaceholder { }
}

namespace Welririx.UI.Web.Applets
{
    internal static class NamespacePlaceholder { }
}

namespace Welririx.UI.Web.Forms
{
    internal static class NamespacePlaceholder { }
}

namespace Welririx.UI.Web.Controls.ValidationValue
{
    internal static class NamespacePlaceholder { }
}

namespace Welririx.UI.Web.Events
{
    /// <summary>Callback an applet gets when a child applet closes (or any event it is wired to).</summary>
    public delegate Result EventDelegate(params object[] values);
}

namespace Welririx.UI.Web
{
    public enum PageValidationMode { None, DataEntryMandatory }

    /// <summary>A child applet of an applet: its moniker and instance id.</summary>
    public class VisualDelegate
    {
        public VisualDelegate(string moniker, string appletId)
        {
            Moniker = moniker;
            AppletID = appletId;
        }

        public string Moniker { get; private set; }
        public string AppletID { get; private set; }
    }

    public class MenuCommand
    {
        public MenuCommand(string text, string methodName)
        {
            Text = text;
            MethodName = methodName;
        }

        public string Text { get; private set; }
        public string MethodName { get; private set; }
    }

    public class MenuCommandCollection : List<MenuCommand>
    {
        public new Result Add(MenuCommand command)
        {
            base.Add(command);
            return Result.Success;
        }
    }

    public class BusObjPageItem
    {
        public BusObjPageItem(string page, string componentNamespace, string componentId)
        {
            PageName = page;
        }

        public string PageName { get; private set; }
    }

    public class BusObjPageCollection : List<BusObjPageItem>
    {
        public new Result Add(BusObjPageItem item)
        {
            base.Add(item);
            return Result.Success;
        }
    }

    /// <summary>
    /// A command for the applet's page (Page.AddCommand). Commands with the same Key replace each other and stay
    /// in force on later renders; a one-shot command is shown once.
    /// </summary>
    public abstract class ClientCommand
    {
        public virtual string Key { get { return GetType().Name + "|" + Target; } }
        public string Target { get; protected set; }
        public virtual bool OneShot { get { return false; } }
    }

    public class CmdSetInternalButtonDisabled : ClientCommand
    {
        public CmdSetInternalButtonDisabled(string buttonId, bool disabled) : this(null, buttonId, disabled) { }

        public CmdSetInternalButtonDisabled(string navBarId, string buttonId, bool disabled)
        {
            Target = buttonId;
            Disabled = disabled;
        }

        public bool Disabled { get; private set; }
    }

    public class CmdShowTab : ClientCommand
    {
        public CmdShowTab(string tabPaneId, string tabPageId, bool visible)
        {
            Target = tabPageId;
            Visible = visible;
        }

        public bool Visible { get; private set; }
    }

    public class CmdSetCurrentTab : ClientCommand
    {
        public CmdSetCurrentTab(string tabPaneId, string tabPageId)
        {
            Target = tabPaneId;
        }
    }

    public class CmdSetControlAttribute : ClientCommand
    {
        public CmdSetControlAttribute(string controlId, string attribute, object value)
        {
            Target = controlId;
            Attribute = attribute;
            Value = value;
        }

        public override string Key { get { return base.Key + "|" + Attribute; } }
        public string Attribute { get; private set; }
        public object Value { get; private set; }
    }

    public class CmdInvokeMethod : ClientCommand
    {
        public CmdInvokeMethod(string controlId, string clientMethod)
        {
            Target = controlId;
        }

        public override bool OneShot { get { return true; } }
    }

    public class CmdUpdateRecordSuccess : ClientCommand
    {
        public override bool OneShot { get { return true; } }
    }

    public class CmdSetActionButtonCommandsVisibility : ClientCommand
    {
        public CmdSetActionButtonCommandsVisibility(string buttonId, bool buttonVisible, string menuCommandId, bool visible)
        {
            Target = menuCommandId;
            Visible = visible;
        }

        public bool Visible { get; private set; }
    }

    /// <summary>What an applet's code sees as its Page: it queues commands the view page applies when it renders.</summary>
    public class PageCommands
    {
        private readonly List<ClientCommand> m_commands;

        internal PageCommands(List<ClientCommand> commands)
        {
            m_commands = commands;
        }

        public Result AddCommand(ClientCommand command)
        {
            if (command != null)
            {
                m_commands.RemoveAll(c => c.Key == command.Key);
                m_commands.Add(command);
            }
            return Result.Success;
        }
    }
}

namespace Welririx.UI.Web.Compass
{
    /// <summary>A to-do list applet as the platform's to-do host page drives it.</summary>
    public interface IToDoList
    {
        Result SetToDoListGridId(string gridId);
        Result InitializeToDoListGrid(Grid grid, IAccessUser user, StringDictionary parameters);
        Result UpdateToDoListGrid(string gridId, GridState gstate, IAccessUser user, StringDictionary parameters);
        Result PopulateToDoListActionCommands(Welririx.UI.Web.MenuCommandCollection commands);
        Result OnValidate();
    }
}

namespace Welririx.Core.Calendar
{
    public interface ICalendarPopulator
    {
        Result GetSummaryCalendarItems(ISummaryCalendarItemCollection oItems, string[] oEmployeeIds, bool showCompleted, bool showUnassigned);
        Result GetDetailCalendarItems(IDetailCalendarItemCollection oItems, string[] oEmployeeIds, bool showCompleted, bool showUnassigned);
        Result OnZoom(string sKey);
        Result OnRescheduleItem(string key, string empid, DateTime startDate, IDetailCalendarItemCollection items);
    }

    public interface ISummaryCalendarItemCollection : IEnumerable
    {
        DateTime BeginRange { get; }
        DateTime EndRange { get; }
        void Add(SummaryCalendarItem item);
    }

    public interface IDetailCalendarItemCollection : IEnumerable
    {
        DateTime BeginRange { get; }
        DateTime EndRange { get; }
        void Add(DetailCalendarItem item);
        void SetCanReschedule(bool canReschedule, string text);
    }

    public class SummaryCalendarItem
    {
        public SummaryCalendarItem(DateTime day, string text)
        {
            Day = day;
            Text = text;
        }

        public DateTime Day { get; private set; }
        public string Text { get; private set; }
    }

    public class DetailCalendarItem
    {
        public DetailCalendarItem(string key, DateTime start, DateTime end, string text, string employeeId, string description, object tag)
        {
            Key = key;
            Start = start;
            Text = text;
            EmployeeId = employeeId;
            Description = description;
        }

        public string Key { get; private set; }
        public DateTime Start { get; private set; }
        public string Text { get; private set; }
        public string EmployeeId { get; private set; }
        public string Description { get; private set; }
        public bool CanReschedule { get; set; }
    }

    /// <summary>The collections the calendar host page hands to a populator.</summary>
    public class SummaryCalendarItemCollection : List<SummaryCalendarItem>, ISummaryCalendarItemCollection
    {
        public SummaryCalendarItemCollection(DateTime begin, DateTime end)
        {
            BeginRange = begin;
            EndRange = end;
        }

        public DateTime BeginRange { get; private set; }
        public DateTime EndRange { get; private set; }
    }

    public class DetailCalendarItemCollection : List<DetailCalendarItem>, IDetailCalendarItemCollection
    {
        public DetailCalendarItemCollection(DateTime begin, DateTime end)
        {
            BeginRange = begin;
            EndRange = end;
        }

        public DateTime BeginRange { get; private set; }
        public DateTime EndRange { get; private set; }
        public bool CanReschedule { get; private set; }

        public void SetCanReschedule(bool canReschedule, string text)
        {
            CanReschedule = canReschedule;
        }
    }
}
