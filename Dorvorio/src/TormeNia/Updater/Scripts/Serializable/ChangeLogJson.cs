using System;

namespace TormeNia.Updater.Scripts.Serializable
{
  /// <summary>
  /// The change log as stored on the update server (changelog.json): the newest version and every release.
  /// </summary>
  [Serializable]
  public class ChangeLogJson
  {
    public string CurrentVersion;
    public ChangeLogItemJson[] History;

    public ChangeLogJson()
    {
    }

    public ChangeLogJson(string currentVersion, ChangeLogItemJson[] history)
    {
      CurrentVersion = currentVersion;
      History = history;
    }
  }
}
