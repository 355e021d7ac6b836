// Stand-in for BestHTTP (Unity asset): a request sent through one shared HttpClient, as a
// multipart form when fields or binary data were added and with RawData as the body otherwise.
// The callback runs on the frame loop's thread (UnityEngine.FrameLoop.Post), as BestHTTP calls it
// on Unity's main thread; a failed connection calls it with a null response.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using UnityEngine;

namespace BestHTTP
{
    public class HTTPRequest
    {
        private static readonly HttpClient Client = new HttpClient(new HttpClientHandler
        {
            AutomaticDecompression = DecompressionMethods.All
        });

        private readonly List<KeyValuePair<string, string>> _headers = new List<KeyValuePair<string, string>>();
        private readonly List<KeyValuePair<string, string>> _fields = new List<KeyValuePair<string, string>>();
        private readonly List<(string field, byte[] data, string fileName, string mimeType)> _binaries =
            new List<(string, byte[], string, string)>();

        public HTTPRequest(Uri uri) : this(uri, HTTPMethods.Get, null)
        {
        }

        public HTTPRequest(Uri uri, OnRequestFinishedDelegate callback) : this(uri, HTTPMethods.Get, callback)
        {
        }

        public HTTPRequest(Uri uri, HTTPMethods methodType, OnRequestFinishedDelegate callback)
        {
            Uri = uri;
            CurrentUri = uri;
            MethodType = methodType;
            Callback = callback;
        }

        public Uri Uri { get; }

        /// <summary>The address last sent to, after redirects.</summary>
        public Uri CurrentUri { get; private set; }

        public HTTPMethods MethodType { get; set; }

        public OnRequestFinishedDelegate Callback { get; set; }

        public byte[] RawData { get; set; }

        public void AddHeader(string name, string value)
        {
            _headers.Add(new KeyValuePair<string, string>(name, value));
        }

        public void AddField(string fieldName, string value)
        {
            _fields.Add(new KeyValuePair<string, string>(fieldName, value));
        }

        public void AddBinaryData(string fieldName, byte[] content, string fileName, string mimeType)
        {
            _binaries.Add((fieldName, content, fileName, mimeType));
        }

        /// <summary>Starts the request; it may be sent again after it finished.</summary>
        public HTTPRequest Send()
        {
            var message = BuildMessage();
            Task.Run(async () =>
            {
                HTTPResponse response = null;
                try
                {
                    using var answer = await Client.SendAsync(message);
                    var data = await answer.Content.ReadAsByteArrayAsync();
                    CurrentUri = answer.RequestMessage?.RequestUri ?? Uri;
                    response = new HTTPResponse((int)answer.StatusCode, answer.ReasonPhrase, data);
                }
                catch (Exception e)
                {
                    Debug.LogWarning($"HTTPRequest {MethodType} {Uri} failed: {e.Message}");
                }
                finally
                {
                    message.Dispose();
                }

                FrameLoop.Post(() => Callback?.Invoke(this, response));
            });
            return this;
        }

        private HttpRequestMessage BuildMessage()
        {
            var message = new HttpRequestMessage(ToHttpMethod(MethodType), Uri);
            // Text fields without binary data also become a multipart form here. BestHTTP's
            // default form usage sends such fields URL-encoded and switches to multipart only once
            // binary data has been added.
            var isForm = _fields.Count > 0 || _binaries.Count > 0;
            if (isForm)
            {
                var form = new MultipartFormDataContent();
                foreach (var field in _fields)
                {
                    form.Add(new StringContent(field.Value ?? string.Empty), field.Key);
                }

                foreach (var binary in _binaries)
                {
                    var part = new ByteArrayContent(binary.data ?? Array.Empty<byte>());
                    if (!string.IsNullOrEmpty(binary.mimeType))
                    {
                        part.Headers.TryAddWithoutValidation("Content-Type", binary.mimeType);
                    }

                    form.Add(part, binary.field, binary.fileName);
                }

                message.Content = form;
            }
            else if (RawData != null || MethodType == HTTPMethods.Post || MethodType == HTTPMethods.Put)
            {
                message.Content = new ByteArrayContent(RawData ?? Array.Empty<byte>());
            }

            foreach (var header in _headers)
            {
                if (message.Headers.TryAddWithoutValidation(header.Key, header.Value))
                {
                    continue;
                }

                // Content headers go on the body; the length is computed and a form keeps its own type.
                if (message.Content == null || header.Key.Equals("Content-Length", StringComparison.OrdinalIgnoreCase)
                    || (isForm && header.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)))
                {
                    continue;
                }

                message.Content.Headers.Remove(header.Key);
                message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }

            return message;
        }

        private static HttpMethod ToHttpMethod(HTTPMethods method)
        {
            switch (method)
            {
                case HTTPMethods.Post: return HttpMethod.Post;
                case HTTPMethods.Put: return HttpMethod.Put;
                case HTTPMethods.Delete: return HttpMethod.Delete;
                // Head, Patch, Options and any other HTTPMethods value are sent as GET here,
                // whereas BestHTTP sends the method that was named.
                default: return HttpMethod.Get;
            }
        }
    }
}
