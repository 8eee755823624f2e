// Stand-in for RhoTools.UI.Common (and so RhoTools.UI): the app imports these namespaces but uses none of their types.
namespace RhoTools.UI.Common
{
    internal static class Placeholder { }
}
