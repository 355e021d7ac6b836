/*
 * Keeps a version history, derives the current version and latest date from it, accepts only
 * strictly newer entries, and renders the newest entries as text.
 */
using TormeNia.Updater.Scripts.Serializable;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TormeNia.Updater.Scripts.Core
{
  public class ChangeLog
  {
    public List<ChangeLogItem> History { get; set; }

    public Version CurrentVersion => History.Max(x => x.Version);
    public DateTime CurrentVersionDate => History.Max(x => x.Date);

    public ChangeLog()
    {
    }

    public ChangeLog(List<ChangeLogItem> history)
    {
      History = history;
    }

    public ChangeLog(ChangeLogJson logJson)
    {
      // Entries built from JSON are sorted by ascending version.
      History = logJson.History.Select(x => new ChangeLogItem(x)).OrderBy(x => x.Version).ToList();
    }

    /// <summary>
    /// Rejects any version not strictly above the current one by logging an error instead of
    /// throwing; e.g. with 1.2.0 present, 1.2.0 or 1.1.9 is dropped.
    /// </summary>
    public void UpdateVersion(ChangeLogItem newItem)
    {
      if (newItem.Version <= CurrentVersion)
      {
        Debug.LogError($"The version you are trying to add ({newItem.Version}) are lower or equal to Current Version ({CurrentVersion})");
        return;
      }

      History.Add(newItem);
    }

    public override string ToString()
    {
      var res = "";

      // Sorting descending and taking ten lists at most the ten highest versions, newest first.
      var removedItems = History.OrderBy(x => x.Version).Reverse().Take(10).ToArray();

      foreach (var item in removedItems)
      {
        var date = "Date missing.";
        date = item.Date.ToShortDateString();
        res += $"[{item.Version}]   -   {date}\n{item.Comment}\n\n";
      }
      res += "\nFor entries further back in time, visit updates.example/download";
      return res;
    }
  }
}
