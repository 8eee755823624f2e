/*
 * Downloads remote files and writes successful ones to a cache folder inside the configured data
 * path. It also keeps a saved list that maps each URL to its file name there. LoadTexture checks
 * that list first and reads a listed file from disk synchronously; otherwise it downloads and
 * caches the file through a coroutine on the shared component. Static entry points go through
 * Inst, which finds a scene component or creates one, and Awake loads the mapping list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

using UnityEngine;
using UnityEngine.Networking;

public class CacheManager : MonoBehaviour
{
    [Serializable]
    private class CacheData
    {
        public string url;
        public string assetPath;
    }

    [Serializable]
    private class AssetCache
    {
        public List<CacheData> data;

        public AssetCache()
        {
            data = new List<CacheData>();
        }

        public int Count { get { return data.Count; } }

        public void Add(CacheData aData)
        {
            data.Add(aData);
        }

        public CacheData Get(int aIndex)
        {
            return data[aIndex];
        }
    }

    private const string CACHE_PATH = "cache";

    /// <summary>
    /// Static URL-to-file list, filled by Awake and saved on every new entry.
    /// </summary>
    private static AssetCache _data;

    private static CacheManager _inst;
    public static CacheManager Inst
    {
        get
        {
            if (_inst == null)
            {
                _inst = FindObjectOfType<CacheManager>();
            }
            // Creating the component runs its Awake, which loads the cache list.
            if (_inst == null)
            {
                _inst = new GameObject("Cache manager").AddComponent<CacheManager>();
            }
            return _inst;
        }
    }

    private string _rootDir = string.Empty;
    private string ROOT_DIR
    {
        get
        {
            // Built once from COptions.dataPath; later changes to that path are not picked up.
            if (_rootDir == string.Empty)
            {
                _rootDir = Path.Combine(COptions.Inst.dataPath, CACHE_PATH);
            }
            return _rootDir;
        }
        
    }

    private void Awake()
    {
        // A second instance destroys its own GameObject, so the first one keeps _data.
        if (_inst != null && _inst != this)
        {
            Destroy(gameObject);
            return;
        }
        _inst = this;

        _data = new AssetCache();
        CSaveLoad.Load<AssetCache>(ref _data, CACHE_PATH);
    }

    private IEnumerator DownloadAsset(string aUrl, Action<WWW> aCallback)
    {
        WWW tReq = new WWW(aUrl);
        yield return tReq;

        // Only successful downloads are written to disk, but the callback gets the request either
        // way.
        if (string.IsNullOrEmpty(tReq.error))
        {
            CacheFile(aUrl, tReq);
        }

        if (aCallback != null)
        {
            aCallback(tReq);
        }
    }

    private void LoadTextureAsset(string aPath, Action<Texture2D> aCallback)
    {
        string tLoadPath = Path.Combine(ROOT_DIR, aPath);

        byte[] tImageData = File.ReadAllBytes(tLoadPath);
        // LoadImage resizes the texture to the decoded image, so the starting 4x4 size does not
        // matter.
        Texture2D tTex = new Texture2D(4, 4, TextureFormat.ARGB32, false);
        tTex.LoadImage(tImageData);

        // Runs synchronously, before LoadTexture returns.
        aCallback(tTex);
    }

    private void CacheFile(string aUrl, WWW aFile)
    {
        string tPath = GetCachedFilePath(aUrl);
        // A URL seen before keeps its recorded name and its file is overwritten; a new URL gets a
        // name, and the list is saved before the bytes are written.
        if (tPath == string.Empty)
        {
            Uri tOrigin = new Uri(aUrl);
            // File URIs keep the local file's name; other URLs take the text after the last slash.
            if (tOrigin.IsFile)
            {
                tPath = Path.GetFileName(tOrigin.LocalPath);
            }
            else
            {
                tPath = GetFileName(aUrl);
            }
            CacheData tData = new CacheData() { url = aUrl, assetPath = tPath };
            _data.Add(tData);
            CSaveLoad.Save<AssetCache>(_data, CACHE_PATH);
        }

        string tSavePath = Path.Combine(ROOT_DIR, tPath);

        // The folder is created on first write, since ROOT_DIR may not exist yet.
        if (!Directory.Exists(ROOT_DIR))
        {
            Directory.CreateDirectory(ROOT_DIR);
        }

        File.WriteAllBytes(tSavePath, aFile.bytes);

        Debug.Log("Saving to " + tSavePath);
    }

    private string GetCachedFilePath(string aUrl)
    {
        // Linear scan that returns the first matching entry's file name, or an empty string.
        for (int i = 0; i < _data.Count; ++i)
        {
            CacheData tData = _data.Get(i);
            if (tData.url == aUrl)
            {
                return tData.assetPath;
            }
        }
        return string.Empty;
    }

    private static string GetFileName(string hrefLink)
    {
        // A URL whose last segment is cat.png gives cat.png; a trailing slash gives an empty name,
        // and any query string stays attached.
        string[] tUrlArray = hrefLink.Split('/');
        string tName = string.Empty;

        if (tUrlArray.Length > 0)
        {
            tName = tUrlArray[tUrlArray.Length - 1];
        }
        else
        {
            tName = hrefLink;
        }
        return tName;
    }

    public static void Download(string aUrl, Action<WWW> aCallback)
    {
        Inst.StartCoroutine(Inst.DownloadAsset(aUrl, aCallback));
    }

    public static void LoadTexture(string aUrl, Action<Texture2D> aCallback)
    {
        string tCachedPath = Inst.GetCachedFilePath(aUrl);
        if (tCachedPath != string.Empty)
        {
            Inst.LoadTextureAsset(tCachedPath, aCallback);
        }
        else
        {
            // After a failed download the callback still runs with the request's texture.
            Download(aUrl, (WWW aReq) => { aCallback(aReq.texture); });
        }
    }
}
