// Stand-in for GlobalTypes: the app imports this namespace but uses none of its types.
namespace GlobalTypes
{
    internal static class Placeholder { }
}
