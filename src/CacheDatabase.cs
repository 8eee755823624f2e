/*
 * Maps names to assets from two parallel arrays, building the dictionary on the first lookup and
 * again after SetCacheDirty.
 */
using UnityEngine;
using System.Collections.Generic;

public class CacheDatabase<T> : ScriptableObject where T : Object
{
    public string[] names;
    public T[] items;

    public Dictionary<string, T> cache;
    private bool _cached = false;

    public void Cache()
    {
        // Only pairs up to the shorter array's length are used, and a repeated name makes Add
        // throw.
        int tLength = Mathf.Min(names.Length, items.Length);

        cache = new Dictionary<string, T>();
        for (int i = 0; i < tLength; ++i)
        {
            cache.Add(names[i], items[i]);
        }

        _cached = true;   
    }

    public void SetCacheDirty()
    {
        _cached = false;
    }

    public bool IsCached()
    {
        return _cached;
    }

    public T GetItem(string aName)
    {
        if (cache == null || !_cached)
        {
            Cache();
        }

        if (cache.ContainsKey(aName))
        {
            return cache[aName];
        }
        // Unknown names return null, since T is a Unity object type.
        return default(T);
    }
}
