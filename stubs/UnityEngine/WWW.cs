// Stand-in for the Unity engine: WWW, a web request (real HTTP through HttpClient) that completes between frames.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

namespace UnityEngine
{
    /// <summary>
    /// A web request: GET, or POST when it has data. It runs in the background and becomes done at the start of a
    /// frame after the answer came; a coroutine yielding it resumes then. file:// addresses read the file.
    /// </summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private static readonly HttpClient _client = new HttpClient();
        private static readonly ConcurrentQueue<WWW> _finished = new ConcurrentQueue<WWW>();

        private readonly string _url;
        private readonly CancellationTokenSource _cancel = new CancellationTokenSource();
        private volatile bool _isDone;
        private string _error;
        private byte[] _bytes;
        private Texture2D _texture;

        // Written by the background request, published when the loop marks the request done.
        private string _resultError;
        private byte[] _resultBytes;

        public WWW(string url) : this(url, null, null)
        {
        }

        public WWW(string url, byte[] postData) : this(url, postData, null)
        {
        }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            _url = url;
            Task.Run(() => RunAsync(url, postData, headers));
        }

        /// <summary>A request that is done at once with that error.</summary>
        private WWW(string url, string error)
        {
            _url = url;
            _error = error;
            _bytes = new byte[0];
            _isDone = true;
        }

        #region Properties

        public string url
        {
            get { return _url; }
        }

        public bool isDone
        {
            get { return _isDone; }
        }

        public override bool keepWaiting
        {
            get { return !_isDone; }
        }

        /// <summary>Null when the request succeeded; else the reason (e.g. "404 Not Found").</summary>
        public string error
        {
            get { return _isDone ? _error : null; }
        }

        public byte[] bytes
        {
            get { return _isDone ? _bytes : new byte[0]; }
        }

        public string text
        {
            get { return _isDone && _bytes != null ? Encoding.UTF8.GetString(_bytes) : string.Empty; }
        }

        public float progress
        {
            get { return _isDone ? 1f : 0f; }
        }

        /// <summary>A blank texture of the downloaded image's size and format (its pixels are not decoded here).</summary>
        public Texture2D texture
        {
            get
            {
                if (_texture == null)
                {
                    _texture = new Texture2D(2, 2, TextureFormat.ARGB32, false);
                    _texture.LoadImage(bytes);
                }
                return _texture;
            }
        }

        /// <summary>Always null: no asset bundles here.</summary>
        public AssetBundle assetBundle
        {
            get { return null; }
        }

        #endregion

        #region Methods

        public void Dispose()
        {
            _cancel.Cancel();
        }

        public static string EscapeURL(string s)
        {
            return EscapeURL(s, Encoding.UTF8);
        }

        /// <summary>Escapes for a URL, spaces as '+'.</summary>
        public static string EscapeURL(string s, Encoding e)
        {
            return s == null ? null : HttpUtility.UrlEncode(s, e);
        }

        /// <summary>No asset bundles here: a request that is done at once with an error.</summary>
        public static WWW LoadFromCacheOrDownload(string url, int version, uint crc = 0)
        {
            return new WWW(url, "Asset bundles are not available.");
        }

        #endregion

        #region Background

        private async Task RunAsync(string url, byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                {
                    string path = new Uri(url).LocalPath;
                    if (File.Exists(path))
                    {
                        _resultBytes = File.ReadAllBytes(path);
                    }
                    else
                    {
                        _resultError = "Couldn't open file " + path;
                    }
                    return;
                }
                using (HttpRequestMessage request = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, url))
                {
                    if (postData != null)
                    {
                        request.Content = new ByteArrayContent(postData);
                        request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
                    }
                    if (headers != null)
                    {
                        foreach (KeyValuePair<string, string> header in headers)
                        {
                            if (string.Equals(header.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
                            {
                                if (request.Content != null)
                                {
                                    request.Content.Headers.Remove("Content-Type");
                                    request.Content.Headers.TryAddWithoutValidation("Content-Type", header.Value);
                                }
                            }
                            else if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value) && request.Content != null)
                            {
                                request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                            }
                        }
                    }
                    using (HttpResponseMessage response = await _client.SendAsync(request, _cancel.Token).ConfigureAwait(false))
                    {
                        _resultBytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                        if (!response.IsSuccessStatusCode)
                        {
                            _resultError = string.Format("{0} {1}", (int)response.StatusCode, response.ReasonPhrase);
                        }
                    }
                }
            }
            catch (OperationCanceledException)
            {
                _resultError = "Aborted";
            }
            catch (Exception e)
            {
                Exception inner = e;
                while (inner.InnerException != null)
                {
                    inner = inner.InnerException;
                }
                _resultError = inner.Message;
            }
            finally
            {
                _finished.Enqueue(this);
            }
        }

        /// <summary>Called by the loop at the start of each frame: the requests that finished become done.</summary>
        internal static void CompleteFinished()
        {
            WWW www;
            while (_finished.TryDequeue(out www))
            {
                www._bytes = www._resultBytes ?? new byte[0];
                www._error = www._resultError;
                www._isDone = true;
            }
        }

        #endregion
    }
}
