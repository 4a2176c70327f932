// Namespaces that first-commit files import but that hold no type this module uses.
namespace Welririx.CDR.UI.Web.Common
{
}

namespace Welririx.CDR.Building.UI.Web.Controls
{
}

namespace Welririx.CDR.Building.UI.Web.Events
{
}

namespace Welririx.CDR.Building.UI.Web.Forms
{
}
