// Stand-in for BestHTTP (Unity asset): the request methods the project sends.
namespace BestHTTP
{
    public enum HTTPMethods
    {
        Get,
        Post,
        Put,
        Delete
    }
}
