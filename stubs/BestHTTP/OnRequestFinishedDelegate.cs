// Stand-in for BestHTTP (Unity asset): the callback a request calls when it finishes; a failed
// connection gives a null response.
namespace BestHTTP
{
    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);
}
