/*
 * Search applet that shows BldgInspectionPopup.ascx from its page path; the parameterless InitView
 * also sets the default title and passes true, while InitView(bool) forwards the caller's modal
 * flag followed by true.
 */
using Welririx.Utilities;

using Welririx.Core;
using Welririx.Core.Data;
using Welririx.Core.Business;
using Welririx.Core.Data.Paging;
using Welririx.Core.Security.Authorization;
using Welririx.Core.Shared;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.Search;

namespace Welririx.CDR.Building
{
    public class BldgInspectionPopupApplet : Welririx.Search.SearchApplet
    {
        public BldgInspectionPopupApplet()
        { }

        public override Welririx.Core.Result InitView()
        {
            DefaultTitle = "Building Inspection Popup Form";
            return base.InitView(true, PagePath + "/BldgInspectionPopup.ascx");
        }

        public Result InitView(bool modal)
        {
            return base.InitView(modal, true, PagePath + "/BldgInspectionPopup.ascx");
        }
    }
}
