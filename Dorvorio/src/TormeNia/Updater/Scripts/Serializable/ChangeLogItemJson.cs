using System;

namespace TormeNia.Updater.Scripts.Serializable
{
  /// <summary>
  /// One release in changelog.json: version, release notes and date.
  /// </summary>
  [Serializable]
  public class ChangeLogItemJson
  {
    public string version;
    public string comments;
    public string date;

    public ChangeLogItemJson()
    {
    }

    public ChangeLogItemJson(string version, string comments, string date)
    {
      this.version = version;
      this.comments = comments;
      this.date = date;
    }
  }
}
