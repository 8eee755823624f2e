// Stand-in for UnityEngine.Networking: UnityWebRequest and its download handlers, done with a real (synchronous) HTTP request.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
    public enum AudioType { UNKNOWN = 0, MPEG = 13, OGGVORBIS = 14, WAV = 20 }
}

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        /// <summary>
        /// Unity's default timeout is 0, which means no limit. This shared client gives every
        /// request 5 seconds, after which SendWebRequest reports "Request timeout" as a network
        /// error.
        /// </summary>
        static readonly HttpClient _client = new HttpClient(new HttpClientHandler { UseProxy = false }) { Timeout = TimeSpan.FromSeconds(5) };
        readonly Dictionary<string, string> _headers = new Dictionary<string, string>();
        byte[] _body;
        string _contentType;

        public string url { get; set; }
        public string method { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isDone { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError => responseCode >= 400;

        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerBuffer() };

        public static UnityWebRequest Post(string uri, Dictionary<string, string> formFields)
        {
            string tForm = string.Join("&", formFields.Select(f => WebUtility.UrlEncode(f.Key) + "=" + WebUtility.UrlEncode(f.Value ?? "")));
            return new UnityWebRequest(uri, "POST") { downloadHandler = new DownloadHandlerBuffer(), _body = Encoding.UTF8.GetBytes(tForm), _contentType = "application/x-www-form-urlencoded" };
        }

        public void SetRequestHeader(string name, string value)
        {
            if (name.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) _contentType = value; else _headers[name] = value;
        }

        // The request runs here and now; a coroutine that yields the operation goes on next frame.
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (isDone) throw new InvalidOperationException("UnityWebRequest has already been sent; cannot begin sending the request again");
            byte[] tData = null;
            if (!Uri.TryCreate(url, UriKind.Absolute, out Uri tUri)) Fail("Malformed URL");
            else if (tUri.IsFile)
            {
                if (File.Exists(tUri.LocalPath)) { tData = File.ReadAllBytes(tUri.LocalPath); responseCode = 200; }
                else Fail("Cannot connect to destination host");
            }
            else if (!Engine.InternetReachable) Fail("Cannot resolve destination host");
            else tData = Send(tUri);
            downloadHandler?.Receive(tData, this);
            isDone = true;
            return new UnityWebRequestAsyncOperation();
        }

        byte[] Send(Uri aUri)
        {
            HttpRequestMessage tMsg = new HttpRequestMessage(new HttpMethod(method), aUri);
            if (_body != null)
            {
                tMsg.Content = new ByteArrayContent(_body);
                if (_contentType != null) tMsg.Content.Headers.TryAddWithoutValidation("Content-Type", _contentType);
            }
            foreach (var h in _headers) tMsg.Headers.TryAddWithoutValidation(h.Key, h.Value);
            try
            {
                using (HttpResponseMessage r = _client.Send(tMsg))
                {
                    responseCode = (long)r.StatusCode;
                    if (responseCode >= 400) error = "HTTP/1.1 " + responseCode + " " + r.ReasonPhrase;
                    using (MemoryStream m = new MemoryStream()) { r.Content.ReadAsStream().CopyTo(m); return m.ToArray(); }
                }
            }
            catch (HttpRequestException e) { Fail(e.HttpRequestError == HttpRequestError.NameResolutionError ? "Cannot resolve destination host" : "Cannot connect to destination host"); }
            catch (OperationCanceledException) { Fail("Request timeout"); }
            return null;
        }

        void Fail(string aError) { isNetworkError = true; error = aError; responseCode = 0; }

        /// <summary>
        /// Unity releases the request's native resources here. This stub's Dispose does nothing, so
        /// the request and its handler stay readable after it.
        /// </summary>
        public void Dispose() { }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation() { isDone = true; }
    }

    public abstract class DownloadHandler
    {
        byte[] _data;
        public byte[] data => _data ?? new byte[0];
        /// <summary>
        /// Always decoded as UTF-8 here, whereas Unity uses the charset named in the response's
        /// Content-Type header when there is one and falls back to UTF-8.
        /// </summary>
        public string text => _data == null ? "" : Encoding.UTF8.GetString(_data);
        internal virtual void Receive(byte[] aData, UnityWebRequest aRequest) => _data = aData;

        internal static T Content<T>(UnityWebRequest www) where T : DownloadHandler
        {
            if (!www.isDone) throw new InvalidOperationException("Cannot get content from an unfinished UnityWebRequest object");
            if (www.isNetworkError) throw new InvalidOperationException(www.error);
            return www.downloadHandler as T ?? throw new InvalidOperationException("Can't get content from a downloadHandler of type " + www.downloadHandler?.GetType().Name);
        }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    public sealed class DownloadHandlerAudioClip : DownloadHandler
    {
        AudioClip _clip;
        // A clip as long as the WAV's samples; null for other formats or bad data.
        public AudioClip audioClip => _clip;
        /// <summary>
        /// Both arguments are ignored. Unity decodes by audioType, but this stub takes the clip's
        /// name from the request URL in Receive and recognises only WAV bytes, whatever type is
        /// passed. The clip gets a length but no sample data.
        /// </summary>
        public DownloadHandlerAudioClip(string url, AudioType audioType) { }
        internal override void Receive(byte[] aData, UnityWebRequest aRequest)
        {
            base.Receive(aData, aRequest);
            if (aData != null && !aRequest.isHttpError) _clip = FromWav(aData, Path.GetFileNameWithoutExtension(new Uri(aRequest.url).LocalPath));
        }
        public static AudioClip GetContent(UnityWebRequest www) => Content<DownloadHandlerAudioClip>(www).audioClip;

        static AudioClip FromWav(byte[] b, string aName)
        {
            if (b.Length < 12 || Encoding.ASCII.GetString(b, 0, 4) != "RIFF" || Encoding.ASCII.GetString(b, 8, 4) != "WAVE") return null;
            int tChannels = 0, tRate = 0, tBits = 0, i = 12;
            while (i + 8 <= b.Length)
            {
                string tId = Encoding.ASCII.GetString(b, i, 4);
                int tSize = BitConverter.ToInt32(b, i + 4);
                if (tSize < 0) break;
                if (tId == "fmt " && i + 24 <= b.Length) { tChannels = BitConverter.ToInt16(b, i + 10); tRate = BitConverter.ToInt32(b, i + 12); tBits = BitConverter.ToInt16(b, i + 22); }
                else if (tId == "data" && tChannels > 0 && tBits > 0 && tRate > 0)
                    return AudioClip.Create(aName, Math.Min(tSize, b.Length - i - 8) / (tChannels * tBits / 8), tChannels, tRate, false);
                i += 8 + tSize + (tSize & 1);
            }
            return null;
        }
    }

    public static class UnityWebRequestMultimedia
    {
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType) => new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerAudioClip(uri, audioType) };
    }
}
