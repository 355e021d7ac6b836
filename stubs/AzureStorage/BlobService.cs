// Stand-in for Unity3D Azure Storage Services: blob calls as coroutines, sent with HttpClient to
// the client's base URL ("{account}/{container}/{blob}").
using System;
using System.Collections;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using RESTClient;

namespace Azure.StorageServices
{
    public class BlobService
    {
        private static readonly HttpClient Client = new HttpClient();
        private readonly StorageServiceClient _client;

        public BlobService(StorageServiceClient client)
        {
            _client = client;
        }

        /// <summary>Gets the blob at resourcePath ("container/blob"); the caller reads its JSON content.</summary>
        public IEnumerator GetJsonBlob<T>(Action<IRestResponse<T>> callback, string resourcePath)
        {
            var task = Send(HttpMethod.Get, resourcePath, null, null);
            while (!task.IsCompleted) yield return null;
            callback?.Invoke(new JsonResponse<T>(task.Result));
        }

        public IEnumerator PutTextBlob(Action<RestResponse> callback, string text, string container, string blob,
            string contentType)
        {
            return PutBlob(callback, Encoding.UTF8.GetBytes(text), container, blob, contentType, Method.PUT);
        }

        public IEnumerator PutBlob(Action<RestResponse> callback, byte[] bytes, string container, string blob,
            string contentType, Method method)
        {
            // The method argument is ignored, and this stub always sends PUT, unlike the library,
            // which sends the method it is given.
            var task = Send(HttpMethod.Put, container + "/" + blob, bytes, contentType);
            while (!task.IsCompleted) yield return null;
            callback?.Invoke(task.Result);
        }

        private async Task<RestResponse> Send(HttpMethod method, string resourcePath, byte[] body, string contentType)
        {
            try
            {
                var url = _client.Account.TrimEnd('/') + "/" + resourcePath.TrimStart('/');
                using var request = new HttpRequestMessage(method, url);
                request.Headers.Add("x-ms-version", _client.Version);
                if (body != null)
                {
                    request.Content = new ByteArrayContent(body);
                    request.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
                    request.Headers.Add("x-ms-blob-type", "BlockBlob");
                }

                using var answer = await Client.SendAsync(request);
                var content = await answer.Content.ReadAsStringAsync();
                var status = (int)answer.StatusCode;
                return new RestResponse(status, content, answer.IsSuccessStatusCode ? null : answer.ReasonPhrase);
            }
            catch (Exception e)
            {
                return new RestResponse(0, null, e.Message);
            }
        }

        private class JsonResponse<T> : RestResponse, IRestResponse<T>
        {
            public JsonResponse(RestResponse response)
                : base(response.StatusCode, response.Content, response.ErrorMessage)
            {
            }
        }
    }
}
