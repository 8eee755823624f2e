using System;
using System.Collections.Generic;
using UnityEngine;

namespace Api.Utils
{
    public static class ListUtils
    {
        public static void MoveToLast<T>(this List<T> aList, int aIndex)
        {
            // An out-of-range index leaves the list unchanged and throws nothing.
            if (aIndex < 0 || aIndex >= aList.Count)
                return;
            T aux = aList[aIndex];
            aList.RemoveAt(aIndex);
            aList.Add(aux);
        }
    }
}
