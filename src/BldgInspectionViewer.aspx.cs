namespace Welririx.CDR.Building
{
    /// <summary>
    /// Page of the inspection viewer; its tabs and controls come from the markup, and the viewer
    /// applet drives them.
    /// </summary>
    public class BldgInspectionViewer
        : Welririx.UI.Web.Controls.InfoViewerPage
    {
    }
}
