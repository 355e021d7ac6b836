// Stand-in for RESTClient (Unity3D Azure Storage Services' REST layer): the request methods used.
namespace RESTClient
{
    public enum Method
    {
        GET,
        PUT
    }
}
