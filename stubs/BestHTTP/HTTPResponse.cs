// Stand-in for BestHTTP (Unity asset): the answer to an HTTPRequest, filled from HttpClient's response.
using System.Text;
using UnityEngine;

namespace BestHTTP
{
    public class HTTPResponse
    {
        public HTTPResponse(int statusCode, string message, byte[] data)
        {
            StatusCode = statusCode;
            Message = message;
            Data = data;
        }

        public int StatusCode { get; }

        /// <summary>The status line's reason phrase.</summary>
        public string Message { get; }

        public byte[] Data { get; }

        public bool IsSuccess => StatusCode >= 200 && StatusCode < 300;

        public string DataAsText => Data == null ? null : Encoding.UTF8.GetString(Data);

        /// <summary>The body decoded as an image (PNG or JPG).</summary>
        public Texture2D DataAsTexture2D
        {
            get
            {
                var texture = new Texture2D(0, 0);
                texture.LoadImage(Data);
                return texture;
            }
        }
    }
}
