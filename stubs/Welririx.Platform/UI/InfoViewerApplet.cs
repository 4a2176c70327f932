// Stand-in for the Welririx platform (not the real product): the info viewer applet (one record, next/previous, edit).
using System;
using System.Collections;
using Welririx.Core;

namespace Welririx.UI.Web
{
    /// <summary>
    /// Shows one record. InitInfoViewer tells it the key and component name; when it was opened by a grid zoom,
    /// next/previous move through that grid's keys (MoveNext/MovePrevious -> InfoNext/PreviousButtonClicked).
    /// </summary>
    public abstract class InfoViewerApplet : VisualApplet
    {
        protected InfoViewerApplet()
        {
        }

        /// <summary>Keys of the grid the viewer was zoomed or opened from (next/previous order); null when not opened from a grid.</summary>
        public ArrayList InfoKeys { get; set; }

        public object InfoKey { get; private set; }

        public virtual Result InitInfoViewer(object key, string componentName)
        {
            InfoKey = key;
            return Result.Success;
        }

        /// <summary>Runs on next/previous (InitialLoad() does not).</summary>
        protected virtual Result InitialLoad(string id)
        {
            return Result.Success;
        }

        public virtual Result InfoNextButtonClicked(object val, bool windowClosed)
        {
            return Moved(val, "No next record.");
        }

        public virtual Result InfoPreviousButtonClicked(object val, bool windowClosed)
        {
            return Moved(val, "No previous record.");
        }

        /// <summary>Opens the edit applet editID for the current key in place of the viewer.</summary>
        public virtual Result InfoEditButtonClicked(string editID)
        {
            VisualApplet opener = Parent;
            object key = InfoKey;
            CloseView();
            if (opener != null)
            {
                return opener.CallChildApplet(editID, null, key);
            }
            Host.Launch(editID, key);
            return Result.Success;
        }

        /// <summary>Toolbar Next: the key after the current one in InfoKeys, or "" when there is none.</summary>
        public Result MoveNext()
        {
            return InfoNextButtonClicked(Neighbour(1), false);
        }

        public Result MovePrevious()
        {
            return InfoPreviousButtonClicked(Neighbour(-1), false);
        }

        public object UnwrapArray(object key)
        {
            Array array = key as Array;
            return array != null && array.Length > 0 ? array.GetValue(0) : key;
        }

        /// <summary>Asks every grid to re-render from its bound collection.</summary>
        public void UpdateGridStates()
        {
            foreach (DictionaryEntry entry in VContext.ControlValues)
            {
                Welririx.UI.Web.Controls.GridState grid = entry.Value as Welririx.UI.Web.Controls.GridState;
                if (grid != null)
                {
                    grid.Refresh(true);
                }
            }
        }

        private Result Moved(object val, string noRecord)
        {
            if (val is string)
            {
                return OpenMessageBox(noRecord);
            }
            InfoKey = val;
            return InitialLoad(Convert.ToString(val));
        }

        private object Neighbour(int step)
        {
            object current = InfoKey ?? GetStateValue("InfoViewerInitVal");
            if (InfoKeys == null || current == null)
            {
                return "";
            }
            for (int i = 0; i < InfoKeys.Count; i++)
            {
                if (Welririx.UI.Web.Controls.GridState.SameKey(InfoKeys[i], current))
                {
                    int next = i + step;
                    return next >= 0 && next < InfoKeys.Count ? InfoKeys[next] : (object)"";
                }
            }
            return "";
        }
    }
}
