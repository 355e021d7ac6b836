// Plain stand-in for the Unity engine: UnityEngine.WWW and UnityEngine.Networking.UnityWebRequest, handed on to
// HttpClient (PLAN.md "The Unity stand-in"). The reply arrives on the loop thread (FrameLoop.Post).
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        internal static readonly HttpClient Http = new HttpClient();
        private volatile bool _isDone;

        public WWW(string url)
        {
            this.url = url;
            Task.Run(async () =>
            {
                byte[] data = null;
                string failure = null;
                try
                {
                    using var response = await Http.GetAsync(url);
                    data = await response.Content.ReadAsByteArrayAsync();
                    if (!response.IsSuccessStatusCode) failure = $"{(int)response.StatusCode} {response.ReasonPhrase}";
                }
                catch (Exception e)
                {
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

        public string url { get; }
        public bool isDone => _isDone;
        public float progress => _isDone ? 1f : 0f;
        public byte[] bytes { get; private set; } = new byte[0];
        public string text => Encoding.UTF8.GetString(bytes);
        public string error { get; private set; }
        public override bool keepWaiting => !_isDone;

        public void Dispose()
        {
        }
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
