// Stand-in for the Welririx platform (not the real product): the search applet (criteria user control + result grid on the platform's search page).
using System;
using System.Collections;
using System.Linq;
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.Core.Data.Paging;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.Search
{
    /// <summary>
    /// InitView(modal, [popup,] ascx[, wheres]) opens ~/Search.aspx holding the user control ascx. PerformSearch
    /// builds where operatives from the bound criteria controls (text: starts with, an empty box gives an empty value
    /// that is not queried; SearchRange: from/to, a to-date takes in its whole day) plus the
    /// InitView wheres, selects the search grid's column binds and hands the table to LoadGridData.
    /// </summary>
    public abstract class SearchApplet : VisualApplet
    {
        public const string SearchPageUrl = "~/Search.aspx";

        protected SearchApplet()
        {
        }

        /// <summary>The criteria/result user control the search page loads.</summary>
        public string SearchControl { get; private set; }

        /// <summary>Client id of the result grid (the first grid of the search control); null = first GridState found.</summary>
        public string SearchGridId { get; set; }

        public DBOperativeCollection InitWheres { get; private set; }

        public int MaxRecords { get { return 500; } }

        public Result InitView(bool modal, string ascxPath)
        {
            return InitView(modal, false, ascxPath, null);
        }

        public Result InitView(bool modal, bool popup, string ascxPath)
        {
            return InitView(modal, popup, ascxPath, null);
        }

        public Result InitView(bool modal, bool popup, string ascxPath, DBOperativeCollection wheres)
        {
            SearchControl = ascxPath;
            InitWheres = wheres;
            return modal ? OpenModalWindow(SearchPageUrl, 800, 600, DefaultTitle) : OpenWindow(SearchPageUrl, 800, 600);
        }

        /// <summary>Search button.</summary>
        public virtual Result PerformSearch()
        {
            return PerformSearch(CriteriaWheres(), true);
        }

        public Result PerformSearchAddingWhereOps(DBOperativeCollection extraWheres)
        {
            DBOperativeCollection wheres = CriteriaWheres();
            if (extraWheres != null)
            {
                for (int i = 0; i < extraWheres.Count; i++)
                {
                    wheres.Add(extraWheres[i]);
                }
            }
            return PerformSearch(wheres, true);
        }

        protected virtual Result PerformSearch(DBOperativeCollection wheres, bool substitute)
        {
            Result result = Result.Success;
            GridState grid = SearchGrid();
            if (grid == null)
            {
                return new Result(32004L, ResultSeverity.Error, "No search grid.");
            }
            DBOperativeCollection all = new DBOperativeCollection();
            if (wheres != null)
            {
                for (int i = 0; i < wheres.Count; i++)
                {
                    if (!"".Equals(wheres[i].Value))
                    {
                        all.Add(wheres[i]);
                    }
                }
            }
            if (InitWheres != null)
            {
                for (int i = 0; i < InitWheres.Count; i++)
                {
                    all.Add(InitWheres[i]);
                }
            }
            DBOperativeCollection select = new DBOperativeCollection();
            foreach (string bind in grid.Columns.Select(c => c.Bind).Where(b => !string.IsNullOrEmpty(b)).Distinct())
            {
                select.Add(new IDOperativeByCommonID(Product, bind));
            }
            DataTablePager table;
            result = QueryRunner.Select(Product, select, all, null, MaxRecords, out table);
            if (result.IsSuccess)
            {
                result = LoadGridData(table, grid);
            }
            return result;
        }

        protected virtual Result LoadGridData(DataTablePager table, GridState gridState)
        {
            return gridState.AddData(table);
        }

        /// <summary>Select button: closes with the result grid's state.</summary>
        public Result OnSearchSelect()
        {
            GridState grid = SearchGrid();
            if (grid == null || grid.SelectedRows.Count == 0)
            {
                return OpenMessageBox("Select a row first.");
            }
            return CloseModalView(grid);
        }

        /// <summary>Close button: returns to the opener without values.</summary>
        public Result OnSearchClose()
        {
            return CloseView();
        }

        /// <summary>"CDR.Building" for an applet of namespace Welririx.CDR.Building.</summary>
        protected string Product
        {
            get
            {
                string ns = GetType().Namespace ?? "";
                return ns.StartsWith("Welririx.") ? ns.Substring("Welririx.".Length) : ns;
            }
        }

        private GridState SearchGrid()
        {
            GridState grid = SearchGridId == null ? null : GetControlValue(SearchGridId) as GridState;
            if (grid == null)
            {
                grid = VContext.ControlValues.Values.OfType<GridState>().OrderBy(g => g.ID).FirstOrDefault();
            }
            return grid;
        }

        private DBOperativeCollection CriteriaWheres()
        {
            DBOperativeCollection wheres = new DBOperativeCollection();
            foreach (string key in Binds.Keys.OrderBy(k => k))
            {
                object value = VContext.ControlValues[key];
                string bind = Binds[key];
                SearchRangeValue range = value as SearchRangeValue;
                if (range != null)
                {
                    if (range.From.Trim().Length > 0)
                    {
                        wheres.Add(new IDOperativeByCommonID(Product, bind, ComparisonOperator.GreaterThanEquals, range.From.Trim()));
                    }
                    DateTime day;
                    if (DateTime.TryParseExact(range.To.Trim(), "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out day))
                    {
                        wheres.Add(new IDOperativeByCommonID(Product, bind, ComparisonOperator.LessThan, day.AddDays(1)));
                    }
                    else if (DateTime.TryParseExact(range.To.Trim(), "yyyy-MM-dd HH:mm", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out day))
                    {
                        wheres.Add(new IDOperativeByCommonID(Product, bind, ComparisonOperator.LessThan, day.AddMinutes(1)));
                    }
                    else if (range.To.Trim().Length > 0)
                    {
                        wheres.Add(new IDOperativeByCommonID(Product, bind, ComparisonOperator.LessThanEquals, range.To.Trim()));
                    }
                }
                else if (value is string)
                {
                    wheres.Add(new IDOperativeByCommonID(Product, bind, ComparisonOperator.STARTSWITH, ((string)value).Trim()));
                }
            }
            return wheres;
        }
    }
}
