using UnityEngine;

namespace TormeNia.Updater.Scripts.ScriptableObjects
{
  /// <summary>
  /// Where the updater finds its builds: the storage account and key used to upload them, and the
  /// public URL and container the players read changelog.json and the zips from.
  /// </summary>
  [CreateAssetMenu(menuName = "TormeNia/Updater/UpdaterConfig")]
  public class UpdaterConfig : ScriptableObject
  {
    public string StorageAccount;
    public string AccessKey;
    public string BaseUrl;
    public string ContainerDev;
  }
}
