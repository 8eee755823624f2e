// Stand-in for UnityEngine.WWW (obsolete, still used by CacheManager): a GET done at construction, over UnityWebRequest.
using System;
using UnityEngine.Networking;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly UnityWebRequest _request;

        public WWW(string url)
        {
            _request = UnityWebRequest.Get(url);
            _request.SendWebRequest();
        }

        public bool isDone => _request.isDone;
        public override bool keepWaiting => !isDone;
        // As Unity's: the network error, or "404 Not Found" for an HTTP error; null on success.
        public string error => _request.isNetworkError ? _request.error : _request.isHttpError ? _request.error.Substring("HTTP/1.1 ".Length) : null;
        public byte[] bytes => _request.downloadHandler.data;

        // A new texture each time, as in Unity.
        public Texture2D texture { get { Texture2D t = new Texture2D(2, 2); t.LoadImage(bytes); return t; } }

        public void Dispose() => _request.Dispose();
    }
}
