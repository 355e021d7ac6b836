/*
 * Declares cloud events, one carrying CloudFileEventArgs, plus methods to load local data, save
 * meta files, upload all and download all.
 */
using System;

namespace Dorvorio.DataManagerStudio
{
    public interface IContentDataManagerTool
    {
        event Action OnGetDataFromCloud;
        event Action<CloudFileEventArgs> OnContentDownloaded;

        void LoadLocalRawData();
        void SaveMetaFilesToDisk();
        void UploadAll();
        void GetAllFromCloud();
    }
}
