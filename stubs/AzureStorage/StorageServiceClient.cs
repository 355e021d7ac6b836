// Stand-in for Unity3D Azure Storage Services: the storage client. The account is the service's
// base URL (for runs, the backend stand-in on this machine); no Azure host is called.
namespace Azure.StorageServices
{
    public class StorageServiceClient
    {
        private StorageServiceClient(string account, string version)
        {
            Account = account;
            Version = version;
        }

        public string Account { get; }
        public string Version { get; }

        /// <summary>The key is not used: requests are not signed.</summary>
        public static StorageServiceClient Create(string account, string key, string version)
        {
            return new StorageServiceClient(account, version);
        }

        public BlobService GetBlobService()
        {
            return new BlobService(this);
        }
    }
}
