// Stand-in for the Welririx platform (not the real product): namespaces the module imports without naming a type.

// A namespace with no type does not exist for a using directive, so each holds one internal placeholder type.
namespace Welririx.Core.Shared
{
    internal static class NamespacePlaceholder { }
}

namespace Welririx.Core.Security.Authorization
{
    internal static class NamespacePlaceholder { }
}

namespace Welririx.Core.UserProfile
{
    internal static class NamespacePlaceholder { }
}

namespace Welririx.Core.Diagnostics
{
    internal static class NamespacePlaceholder { }
}

namespace Welririx.Core.Search
{
    internal static class NamespacePlaceholder { }
}

namespace Welririx.Utilities
{
    internal static class NamespacePlaceholder { }
}
