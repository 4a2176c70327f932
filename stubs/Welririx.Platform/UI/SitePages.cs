// Stand-in for the Welririx platform (not the real product): code-behind of the platform's own pages (Site/*.aspx).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Web;
using Welririx.Core;
using Welririx.Core.Calendar;
using Welririx.Search;
using Welririx.UI.Web.Compass;
using Welririx.UI.Web.Controls;

namespace Welririx.UI.Web.Site
{
    internal static class Html
    {
        public static string E(object value)
        {
            return HttpUtility.HtmlEncode(Convert.ToString(value, CultureInfo.InvariantCulture));
        }
    }

    /// <summary>Home: launches a top-level applet (?launch=moniker[&amp;key=n]) and follows the window it opens.</summary>
    public class HomePage : Controls.Page
    {
        protected override bool NeedsApplet { get { return false; } }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            string moniker = Request.QueryString["launch"];
            if (string.IsNullOrEmpty(moniker))
            {
                return;
            }
            string key = Request.QueryString["key"];
            int number;
            object[] args = string.IsNullOrEmpty(key) ? new object[0] : new object[] { int.TryParse(key, out number) ? (object)number : key };
            Host.NextUrl = null;
            VisualApplet applet = null;
            try
            {
                applet = Host.Launch(moniker, args);
            }
            catch (Exception ex)
            {
                Host.PendingMessages.Add("Error: " + ex.Message);
            }
            string next = Host.NextUrl;
            Host.NextUrl = null;
            if (next == null && applet != null && !applet.IsClosed)
            {
                applet.CloseView();
                Host.NextUrl = null;
            }
            Redirect(next ?? "~/Message.aspx");
        }
    }

    /// <summary>Shows pending messages (errors of launches, closed applets).</summary>
    public class MessagePage : Controls.Page
    {
        protected override bool NeedsApplet { get { return false; } }
    }

    /// <summary>Search host: the search applet's user control in uccSearch plus Search / Select / Close buttons.</summary>
    public class SearchPage : Controls.Page
    {
        protected UserControlContainer uccSearch;

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            SearchApplet applet = CurrentApplet as SearchApplet;
            if (applet == null || uccSearch == null)
            {
                return;
            }
            HeaderTitle = applet.DefaultTitle;
            if (uccSearch.Controls.Count == 0 && !string.IsNullOrEmpty(applet.SearchControl))
            {
                RunSafely(applet, () => uccSearch.LoadContent(applet.SearchControl));
            }
            Grid grid = WebPageHelper.All(uccSearch).OfType<Grid>().FirstOrDefault();
            if (grid != null)
            {
                applet.SearchGridId = grid.ClientID;
            }
        }
    }

    /// <summary>Another product's applet: names it and its arguments; Close returns without calling back.</summary>
    public class PlaceholderPage : Controls.Page
    {
        protected System.Web.UI.WebControls.Literal litApplet;

        protected override void OnPreRender(EventArgs e)
        {
            PlaceholderApplet applet = CurrentApplet as PlaceholderApplet;
            if (applet != null && litApplet != null)
            {
                HeaderTitle = "Applet of another product";
                litApplet.Text = "<p>Applet: <b>" + Html.E(applet.Moniker) + "</b></p><p>Arguments: "
                    + Html.E(string.Join(", ", applet.Arguments.Select(FormatArg))) + "</p>";
            }
            base.OnPreRender(e);
        }

        private static string FormatArg(object arg)
        {
            System.Collections.ICollection list = arg as System.Collections.ICollection;
            if (list != null && !(arg is string))
            {
                return "[" + string.Join(", ", list.Cast<object>().Select(FormatArg)) + "]";
            }
            return arg == null ? "null" : Convert.ToString(arg, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// Calendar host of an ICalendarPopulator (the building inspection calendar applet): month summary, week detail,
    /// zoom on an item (OnZoom) and a move form (OnRescheduleItem).
    /// </summary>
    public class CalendarPage : Controls.Page
    {
        protected System.Web.UI.WebControls.Literal litCalendar;

        protected override void OnInit(EventArgs e)
        {
            Applet = "Welririx.CDR.Building.BldgInspectionCalendarApplet";
            HeaderTitle = "Inspection calendar";
            base.OnInit(e);
        }

        private string Field(string name, string fallback)
        {
            string value = Request.HttpMethod == "POST" ? Request.Form[name] : Request.QueryString[name];
            if (value != null)
            {
                CurrentApplet.SaveStateValue("cal." + name, value);
                return value;
            }
            return CurrentApplet.GetStateValue("cal." + name) as string ?? fallback;
        }

        private bool Flag(string name)
        {
            if (Request.HttpMethod == "POST" && Request.Form["calform"] != null)
            {
                CurrentApplet.SaveStateValue("cal." + name, Request.Form[name] != null ? "on" : "");
            }
            return (CurrentApplet.GetStateValue("cal." + name) as string) == "on";
        }

        protected override void HandleSitePost()
        {
            ICalendarPopulator calendar = CurrentApplet as ICalendarPopulator;
            if (calendar == null)
            {
                return;
            }
            if (Request.Form["zoom"] != null)
            {
                RunSafely(CurrentApplet, () => calendar.OnZoom(Request.Form["zoom"]));
            }
            else if (Request.Form["move"] != null)
            {
                DateTime start;
                if (!DateTime.TryParse(Request.Form["movedate"] + " " + Request.Form["movetime"], CultureInfo.InvariantCulture, DateTimeStyles.None, out start))
                {
                    CurrentApplet.OpenMessageBox("Invalid date or time.");
                    return;
                }
                Result result = RunSafely(CurrentApplet, () => calendar.OnRescheduleItem(Request.Form["movekey"], Request.Form["moveemp"], start, new DetailCalendarItemCollection(start.Date, start.Date)));
                if (result.IsSuccess)
                {
                    CurrentApplet.OpenMessageBox("Inspection " + Request.Form["movekey"] + " moved to " + start.ToString("yyyy-MM-dd HH:mm") + ".");
                }
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            ICalendarPopulator calendar = CurrentApplet as ICalendarPopulator;
            if (calendar != null && litCalendar != null)
            {
                litCalendar.Text = Build(calendar);
            }
            base.OnPreRender(e);
        }

        private string Build(ICalendarPopulator calendar)
        {
            string emps = Field("emps", CurrentUser());
            string view = Field("view", "month");
            DateTime date;
            if (!DateTime.TryParse(Field("date", ""), CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
            {
                date = ServerApplication.GetDateToday();
            }
            bool completed = Flag("completed");
            bool unassigned = Flag("unassigned");
            string[] ids = emps.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
            StringBuilder html = new StringBuilder();
            html.Append("<input type=\"hidden\" name=\"calform\" value=\"1\" />");
            html.Append("<p>Employee ids (comma separated): <input type=\"text\" name=\"emps\" value=\"" + Html.E(emps) + "\" /> ");
            html.Append("<label><input type=\"checkbox\" name=\"completed\"" + (completed ? " checked=\"checked\"" : "") + " /> show completed</label> ");
            html.Append("<label><input type=\"checkbox\" name=\"unassigned\"" + (unassigned ? " checked=\"checked\"" : "") + " /> show unassigned</label> ");
            html.Append("View: <select name=\"view\"><option value=\"month\"" + (view == "month" ? " selected=\"selected\"" : "") + ">month</option><option value=\"week\""
                + (view == "week" ? " selected=\"selected\"" : "") + ">week</option></select> ");
            html.Append("Date: <input type=\"text\" name=\"date\" value=\"" + date.ToString("yyyy-MM-dd") + "\" /> <input type=\"submit\" name=\"show\" value=\"Show\" /></p>");
            if (view == "week")
            {
                DateTime begin = date.Date.AddDays(-(((int)date.DayOfWeek + 6) % 7));
                DetailCalendarItemCollection items = new DetailCalendarItemCollection(begin, begin.AddDays(6));
                RunSafely(CurrentApplet, () => calendar.GetDetailCalendarItems(items, ids, completed, unassigned));
                html.Append("<h2>Week of " + begin.ToString("yyyy-MM-dd") + "</h2><table border=\"1\" cellspacing=\"0\" cellpadding=\"3\" id=\"week\"><tr><th>When</th><th>Employee</th><th>Text</th><th>Description</th><th></th></tr>");
                foreach (DetailCalendarItem item in items.OrderBy(i => i.Start))
                {
                    html.Append("<tr><td>" + item.Start.ToString("yyyy-MM-dd HH:mm") + "</td><td>" + Html.E(item.EmployeeId) + "</td><td>" + Html.E(item.Text) + "</td><td>"
                        + Html.E(item.Description) + "</td><td><button type=\"submit\" name=\"zoom\" value=\"" + Html.E(item.Key) + "\">Open " + Html.E(item.Key) + "</button></td></tr>");
                }
                html.Append("</table>");
                if (items.CanReschedule)
                {
                    html.Append("<p>Move inspection: key <input type=\"text\" name=\"movekey\" size=\"6\" /> employee <input type=\"text\" name=\"moveemp\" size=\"8\" /> date <input type=\"text\" name=\"movedate\" size=\"10\" value=\""
                        + date.ToString("yyyy-MM-dd") + "\" /> time <input type=\"text\" name=\"movetime\" size=\"5\" value=\"09:00\" /> <input type=\"submit\" name=\"move\" value=\"Move\" /></p>");
                }
            }
            else
            {
                DateTime first = new DateTime(date.Year, date.Month, 1);
                DateTime last = first.AddMonths(1).AddDays(-1);
                SummaryCalendarItemCollection items = new SummaryCalendarItemCollection(first, last);
                RunSafely(CurrentApplet, () => calendar.GetSummaryCalendarItems(items, ids, completed, unassigned));
                html.Append("<h2>" + first.ToString("MMMM yyyy", CultureInfo.InvariantCulture) + "</h2><table border=\"1\" cellspacing=\"0\" cellpadding=\"3\" id=\"month\"><tr><th>Mon</th><th>Tue</th><th>Wed</th><th>Thu</th><th>Fri</th><th>Sat</th><th>Sun</th></tr><tr>");
                int lead = ((int)first.DayOfWeek + 6) % 7;
                for (int i = 0; i < lead; i++)
                {
                    html.Append("<td></td>");
                }
                for (DateTime day = first; day <= last; day = day.AddDays(1))
                {
                    string text = string.Join("; ", items.Where(i => i.Day.Date == day).Select(i => i.Text));
                    html.Append("<td valign=\"top\">" + day.Day + "<br /><span class=\"count\" data-day=\"" + day.ToString("yyyy-MM-dd") + "\">" + Html.E(text) + "</span></td>");
                    if (day.DayOfWeek == DayOfWeek.Sunday && day < last)
                    {
                        html.Append("</tr><tr>");
                    }
                }
                html.Append("</tr></table>");
            }
            return html.ToString();
        }

        private string CurrentUser()
        {
            try
            {
                return CurrentApplet.CurrentUser.Employee.EmployeeID.Trim();
            }
            catch (Exception)
            {
                return "";
            }
        }
    }

    /// <summary>To-do host of an IToDoList (the inspector to-do list applet).</summary>
    public class ToDoPage : Controls.Page
    {
        protected Grid gBldgInspections;
        protected System.Web.UI.WebControls.Literal litCommands;

        protected override void OnInit(EventArgs e)
        {
            Applet = "Welririx.CDR.Building.BldgInspectionCheckToDoListApplet";
            HeaderTitle = "Inspector to-do list";
            base.OnInit(e);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            IToDoList list = CurrentApplet as IToDoList;
            if (list != null && gBldgInspections != null && CurrentApplet.GetStateValue("todo.init") == null)
            {
                CurrentApplet.SaveStateValue("todo.init", true);
                RunSafely(CurrentApplet, () => list.SetToDoListGridId(gBldgInspections.ClientID));
                RunSafely(CurrentApplet, () => list.InitializeToDoListGrid(gBldgInspections, CurrentApplet.CurrentUser, new StringDictionary()));
            }
        }

        private MenuCommandCollection Commands(IToDoList list)
        {
            MenuCommandCollection commands = new MenuCommandCollection();
            RunSafely(CurrentApplet, () => list.PopulateToDoListActionCommands(commands));
            return commands;
        }

        protected override void HandleSitePost()
        {
            IToDoList list = CurrentApplet as IToDoList;
            if (list == null || gBldgInspections == null)
            {
                return;
            }
            string command = Request.Form["todocmd"];
            if (Request.Form["todorefresh"] != null)
            {
                RunSafely(CurrentApplet, () => list.UpdateToDoListGrid(gBldgInspections.ClientID, gBldgInspections.State, CurrentApplet.CurrentUser, new StringDictionary()));
            }
            else if (command != null)
            {
                MenuCommand menu = Commands(list).FirstOrDefault(c => c.MethodName == command);
                if (menu != null)
                {
                    CurrentApplet.VContext.SourceID = gBldgInspections.ClientID;
                    RunSafely(CurrentApplet, () => CurrentApplet.CallMethod(menu.MethodName, gBldgInspections.ClientID));
                }
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            IToDoList list = CurrentApplet as IToDoList;
            if (list != null && litCommands != null)
            {
                StringBuilder html = new StringBuilder("<p>");
                foreach (MenuCommand command in Commands(list))
                {
                    html.Append("<button type=\"submit\" name=\"todocmd\" value=\"" + Html.E(command.MethodName) + "\">" + Html.E(command.Text) + "</button> ");
                }
                html.Append("<input type=\"submit\" name=\"todorefresh\" value=\"Refresh\" /></p>");
                BusObjPageCollection pages;
                if (CurrentApplet.GetMainBusObjPageCollection(out pages).IsSuccess)
                {
                    foreach (BusObjPageItem item in pages)
                    {
                        html.Append("<p><a id=\"busobjpage\" href=\"" + ResolveUrl(CurrentApplet.PagePath + "/" + item.PageName) + "?aid=" + CurrentApplet.InstanceId + "\">Open "
                            + Html.E(item.PageName) + "</a></p>");
                    }
                }
                litCommands.Text = html.ToString();
            }
            base.OnPreRender(e);
        }
    }
}
