// Stand-in for Omnibus.UserData: the app imports this namespace but uses none of its types.
namespace Omnibus.UserData
{
    internal static class Placeholder { }
}
