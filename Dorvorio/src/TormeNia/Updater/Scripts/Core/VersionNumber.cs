using System.Linq;

namespace TormeNia.Updater.Scripts.Core
{
  /// <summary>
  /// A dotted version number ("1.4.12") compared part by part; missing or non-numeric parts count as 0.
  /// </summary>
  public class VersionNumber
  {
    readonly int[] _parts;

    public VersionNumber(string version)
    {
      _parts = (version ?? "").Split('.').Select(x => int.TryParse(x.Trim(), out var part) ? part : 0).ToArray();
    }

    public bool IsHigherVersion(VersionNumber other)
    {
      for (int i = 0; i < System.Math.Max(_parts.Length, other._parts.Length); i++)
      {
        var mine = i < _parts.Length ? _parts[i] : 0;
        var theirs = i < other._parts.Length ? other._parts[i] : 0;
        if (mine != theirs) return mine > theirs;
      }
      return false;
    }
  }
}
