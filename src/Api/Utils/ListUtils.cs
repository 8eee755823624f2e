/*
 * Static helpers for lists and arrays that treat edge cases such as an out-of-range index or a
 * null sequence as no-ops or false results instead of throwing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Api.Utils
{
    public static class ListUtils
    {
        public static void MoveToLast<T>(this List<T> aList, int aIndex)
        {
            // An out-of-range index is ignored, so index 3 on a three-element list leaves the list
            // unchanged.
            if (aIndex < 0 || aIndex >= aList.Count)
                return;
            // The item is read before RemoveAt shifts later elements down; [a,b,c] with index 0
            // becomes [b,c,a].
            T aux = aList[aIndex];
            aList.RemoveAt(aIndex);
            aList.Add(aux);
        }

        public static bool Contains<T>(IEnumerable<T> aList, T aItem)
        {
            if (aList == null)
                return false;
            foreach (T tItem in aList)
                if (Equals(tItem, aItem))
                    return true;
            return false;
        }

        public static bool AllTrue(bool[] aList)
        {
            foreach (bool tValue in aList)
                if (!tValue)
                    return false;
            // An empty array yields true.
            return true;
        }

        // Resizes keeping the entries that fit; new slots stay default.
        public static void AdjustLength<T>(ref T[] aList, int aLength)
        {
            Array.Resize(ref aList, aLength);
        }
    }
}
