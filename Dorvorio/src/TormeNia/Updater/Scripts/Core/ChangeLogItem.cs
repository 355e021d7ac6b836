/*
 * Builds a change-log entry from plain strings or from its JSON form. Version.Parse throws on a
 * malformed version, while an unparseable date falls back to DateTime.MinValue.
 */
using System;
using TormeNia.Updater.Scripts.Serializable;

namespace TormeNia.Updater.Scripts.Core
{
  public class ChangeLogItem
  {
    public Version Version { get; set; }
    public DateTime Date { get; set; }
    public string Comment { get; set; }

    public ChangeLogItem(string version, string comment, string date)
    {
      Version = Version.Parse(version);
      Date = DateTime.MinValue;

      if (DateTime.TryParse(date, out var res))
      {
        Date = res;
      }
      Comment = comment;
    }

    public ChangeLogItem(ChangeLogItemJson itemJson)
    {
      Version = Version.Parse(itemJson.version);
      Date = DateTime.MinValue;

      if (DateTime.TryParse(itemJson.date, out var res))
      {
        Date = res;
      }
      Comment = itemJson.comments;
    }

  }
}
