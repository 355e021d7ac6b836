// Stand-in for RESTClient (Unity3D Azure Storage Services' REST layer): a response whose body is
// read as T.
namespace RESTClient
{
    public interface IRestResponse<T>
    {
        bool IsError { get; }
        int StatusCode { get; }
        string Content { get; }
        string ErrorMessage { get; }
    }
}
