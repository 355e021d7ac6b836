// Stand-in for RESTClient (Unity3D Azure Storage Services' REST layer): the request method used.
namespace RESTClient
{
    public enum Method
    {
        PUT
    }
}
