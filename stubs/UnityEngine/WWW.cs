// Plain stand-in for the Unity engine: UnityEngine.WWW and UnityEngine.Networking.UnityWebRequest, handed on to
// HttpClient. The reply arrives on the loop thread (FrameLoop.Post).
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW
    {
        private static readonly HttpClient Http = new HttpClient();
        private volatile bool _isDone;

        /// <summary>Fetches the URL; bytes are what the server sent (an error page too, with error set), none when it could not connect.</summary>
        public WWW(string url)
        {
            Task.Run(async () =>
            {
                byte[] data = null;
                string failure = null;
                try
                {
                    using var response = await Http.GetAsync(url);
                    data = await response.Content.ReadAsByteArrayAsync();
                    if (!response.IsSuccessStatusCode) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
                catch (Exception e)
                {
                    // No connection: no bytes, and the request is done all the same.
                    failure = e.Message;
                }
                FrameLoop.Post(() =>
                {
                    bytes = data ?? new byte[0];
                    error = failure;
                    _isDone = true;
                });
            });
        }

        public bool isDone => _isDone;
        public float progress => _isDone ? 1f : 0f;
        public byte[] bytes { get; private set; } = new byte[0];
        /// <summary>Null after a success; else the HTTP status or the connection failure.</summary>
        public string error { get; private set; }
    }
}

namespace UnityEngine.Networking
{
    public class UnityWebRequest
    {
        /// <summary>Form-style escaping: spaces become '+'.</summary>
        public static string EscapeURL(string s) => WebUtility.UrlEncode(s);
    }
}
