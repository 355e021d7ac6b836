using System;
using BestHTTP;

namespace Dorvorio.IO.API
{
    /// <summary>
    /// Request callback that also gets back the id the caller gave the request, so a caller can
    /// drop answers to requests it no longer waits for.
    /// </summary>
    public delegate void OnRequestWithIdFinishedDelegate(HTTPRequest request, HTTPResponse response, Guid id);
}
