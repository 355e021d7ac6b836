// Stand-in for Unity3D Azure Storage Services: a blob's properties, named by the project's copy of
// the library's list results (Blob.Properties); the project reads none of them.
using System;

namespace Azure.StorageServices
{
    [Serializable]
    public class BlobProperties
    {
    }
}
