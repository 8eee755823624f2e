// Stand-in for CollectionExtensions: in-place and copying shuffles drawn from UnityEngine.Random (Fisher-Yates).
// ShuffleInPlace is reachable from both namespaces the app imports for it.
using System.Collections.Generic;
using System.Linq;

namespace CollectionExtensions
{
    public static class ListExtensions
    {
        public static void ShuffleInPlace<T>(this IList<T> list)
        {
            for (int i = list.Count - 1; i > 0; i--)
            {
                int j = UnityEngine.Random.Range(0, i + 1);
                (list[i], list[j]) = (list[j], list[i]);
            }
        }

        // On IList (not IEnumerable) so that it wins over .NET 10's own Enumerable.Shuffle where System.Linq is imported too.
        public static IEnumerable<T> Shuffle<T>(this IList<T> source)
        {
            List<T> tCopy = source.ToList();
            tCopy.ShuffleInPlace();
            return tCopy;
        }
    }
}

namespace CollectionExtensions.Sequence
{
    public static class SequenceExtensions
    {
        public static void ShuffleInPlace<T>(this IList<T> list) => ListExtensions.ShuffleInPlace(list);
    }
}
