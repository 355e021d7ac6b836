// Stand-in for RESTClient (Unity3D Azure Storage Services' REST layer): the outcome of a REST call.
namespace RESTClient
{
    public class RestResponse
    {
        public RestResponse(int statusCode, string content, string errorMessage)
        {
            StatusCode = statusCode;
            Content = content;
            ErrorMessage = errorMessage;
        }

        /// <summary>True when the call failed to connect or got a status outside 2xx.</summary>
        public bool IsError => StatusCode < 200 || StatusCode >= 300;
        public int StatusCode { get; }
        public string Content { get; }
        public string ErrorMessage { get; }
    }
}
