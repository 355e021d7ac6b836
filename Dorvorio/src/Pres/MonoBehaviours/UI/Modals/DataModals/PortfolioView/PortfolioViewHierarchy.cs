/*
 * Builds two alternative trees over the same assets and profile sets. One groups them as asset,
 * set, profile; the other groups them as set, asset, profile. Only the current tree is flattened
 * into visible table rows. InitLayout builds both trees, then subscribes expand changes so the
 * rows are rebuilt. It also subscribes each profile's activation change so the other tree is
 * updated to match. The class also provides search matching, bulk selection, and saving and
 * restoring each tree's state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Core.Portfolio;
using Dorvorio.Pres.Input;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.Utils.Collections;
using UnityEngine;
using Dorvorio.Core.Util;

namespace Dorvorio.Pres.MonoBehaviours.UI.Modals.DataModals.PortfolioView {
  public class PortfolioViewHierarchy : AbstractTableViewLayout<HierarchyItem, HierarchyItemUi> {
    /// <summary>
    /// Both trees wrap the same content objects, so each ProfileState appears once in each tree.
    /// </summary>
    private readonly Dictionary<HierarchyType, HierarchyItem[]> _hierarchies = new Dictionary<HierarchyType, HierarchyItem[]>();
    public HierarchyType CurrentHierarchyType { get; private set; }
    /// <summary>
    /// Holds the visible rows of the current tree only; GetIsActiveInHierarchy searches just these.
    /// </summary>
    private HierarchyItem[] _currentLinearHierarchy;

    private const bool UseHierarchyTranslation = true;

    /// <summary>
    /// The old trees are unsubscribed before clearing, so their items stop firing
    /// RefreshFilteredLayout and no longer hold profile handlers.
    /// </summary>
    public void InitLayout(AssetData[] assets, IEnumerable<ProfileSetState> sets) {
      //Unsubscribe from previous hierarchies, if any
      foreach (HierarchyItem[] hierarchy in _hierarchies.Values) {
        if (hierarchy.HasContent()) {
          foreach (HierarchyItem item in hierarchy) {
            Unsubscribe(item);
          }
        }
      }
      _hierarchies.Clear();

      // ToArray runs the lazy iterator once; enumerating GetHierarchy again would build new,
      // unsubscribed items.
      _hierarchies.Add(HierarchyType.Asset, GetHierarchy(HierarchyType.Asset, assets, sets).ToArray());
      _hierarchies.Add(HierarchyType.ProfileSet, GetHierarchy(HierarchyType.ProfileSet, assets, sets).ToArray());

      // Both dictionary entries must exist first, because this indexes _hierarchies by
      // CurrentHierarchyType.
      RefreshFilteredLayout();

      foreach (KeyValuePair<HierarchyType, HierarchyItem[]> hierarchy in _hierarchies) {
        foreach (HierarchyItem item in hierarchy.Value) {
          Subscribe(item, hierarchy.Key);
        }
      }

      void Subscribe(HierarchyItem item, HierarchyType hierarchyType) {
        item.IsExpanded.OnValueChanged += RefreshFilteredLayout;

        switch (item.Content) {
          case ProfileState profile:
            // OnChanged is assigned rather than added, so each profile holds one handler and the
            // next InitLayout replaces it.
            profile.IsActive.OnChanged = _ => {
              //Call next frame, because we need the updated data in SetProfile... below
              InputHandler.Instance.CallNextFrame(() => {
                // Passing true skips the current tree, which changed first; only the other tree is
                // brought in line.
                SetProfileActiveInHierarchy(profile, profile.IsActive, true);
              }, 1);
            };
            break;
        }

        foreach (HierarchyItem child in item.Children) {
          Subscribe(child, hierarchyType);
        }
      }

      void Unsubscribe(HierarchyItem item) {
        item.IsExpanded.OnValueChanged -= RefreshFilteredLayout;
        if (item.Content is ProfileState profile) {
          profile.IsActive.OnChanged = null;
        }
        foreach (HierarchyItem child in item.Children) {
          Unsubscribe(child);
        }
      }
    }

    /// <summary>
    /// Requires InitLayout to have run; otherwise the dictionary lookup throws.
    /// </summary>
    private void RefreshFilteredLayout() {
      HierarchyItem[] hierarchy = _hierarchies[CurrentHierarchyType];
      _currentLinearHierarchy = GetLinearFilteredHierarchy(hierarchy).ToArray();
      SetLayout(_currentLinearHierarchy);
    }

    /// <summary>
    /// Lazy iterator. The asset tree skips sets whose profile list is empty. The set tree leaves
    /// out sets with no matching asset and appends assets without profile data as childless roots.
    /// </summary>
    private IEnumerable<HierarchyItem> GetHierarchy(HierarchyType type, AssetData[] assets, IEnumerable<ProfileSetState> sets) {
      switch (type) {
        case HierarchyType.Asset:
          foreach (AssetData asset in assets) {
            HierarchyItem assetItem = new HierarchyItem(asset, 0);
            foreach (var profileToSetGrouping in asset.Profiles) {
              ProfileSetState set = profileToSetGrouping.Key;
              List<ProfileState> profiles = profileToSetGrouping.Value;
              if (profiles.Count == 0) {
                continue;
              }

              HierarchyItem setItem = new HierarchyItem(set, 1);
              assetItem.Children.Add(setItem);
              setItem.Parent = assetItem;

              foreach (ProfileState profile in profiles) {
                HierarchyItem profileItem = new HierarchyItem(profile, 2);
                setItem.Children.Add(profileItem);
                profileItem.Parent = setItem;
              }
            }

            yield return assetItem;
          }
          break;
        case HierarchyType.ProfileSet:
          foreach (ProfileSetState set in sets) {
            HierarchyItem setItem = new HierarchyItem(set, 0);
            foreach (AssetData asset in assets) {
              // Skips assets that hold no set with this set's content id.
              if (asset.Profiles.Keys.FirstOrDefault(s => s.Set.ContentId == set.Set.ContentId) == null) {
                continue;
              }
              List<ProfileState> profiles = asset.Profiles[set];
              if (!profiles.HasContent()) {
                continue;
              }

              HierarchyItem assetItem = new HierarchyItem(asset, 1);
              setItem.Children.Add(assetItem);
              assetItem.Parent = setItem;

              foreach (ProfileState profile in profiles) {
                HierarchyItem profileItem = new HierarchyItem(profile, 2);
                assetItem.Children.Add(profileItem);
                profileItem.Parent = assetItem;
              }
            }

            // A set with no asset under it is not yielded.
            if (setItem.Children.HasContent()) {
              yield return setItem;
            }
          }

          // Without this, assets lacking profile data would not appear in the set grouping at all.
          foreach (AssetData asset in assets.Where(a => !a.HasProfileData)) {
            yield return new HierarchyItem(asset, 0);
          }
          break;
        default:
          throw new ArgumentOutOfRangeException();
      }
    }

    /// <summary>
    /// Yields rows depth first over at most three levels, and a collapsed item hides all its
    /// descendants. Example: an expanded asset with a collapsed set yields the asset row, then the
    /// set row, and no profile rows.
    /// </summary>
    private IEnumerable<HierarchyItem> GetLinearFilteredHierarchy(HierarchyItem[] hierarchy) {
      foreach (HierarchyItem item in hierarchy) {
        yield return item;

        if (item.IsExpanded) {
          foreach (HierarchyItem child in item.Children) {
            yield return child;
            if (child.IsExpanded) {
              foreach (HierarchyItem grandChild in child.Children) {
                yield return grandChild;
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Sets the profile's own flag, then activates or deactivates its item in each tree, except the
    /// current tree when exceptCurrentHierarchy is true.
    /// </summary>
    public void SetProfileActiveInHierarchy(ProfileState profile, bool active, bool exceptCurrentHierarchy) {
      profile.IsActive.Value = active;

      foreach (KeyValuePair<HierarchyType, HierarchyItem[]> hierarchy in _hierarchies) {
        if (exceptCurrentHierarchy && CurrentHierarchyType == hierarchy.Key) {
          continue;
        }

        HierarchyItem profileItem = GetProfileItem(hierarchy.Key);
        if (profileItem == null) {
          continue;
        }

        profileItem.SetActiveInHierarchy(active);
      }

      // Looks only at the third level, where profiles sit in both trees; childless root assets
      // yield nothing.
      HierarchyItem GetProfileItem(HierarchyType hierarchyType) {
        foreach (HierarchyItem assetItem in _hierarchies[hierarchyType]) {
          foreach (HierarchyItem setItem in assetItem.Children) {
            foreach (HierarchyItem profileItem in setItem.Children) {
              // Matches by reference, so the item must wrap this exact ProfileState object.
              if (profileItem.Content as ProfileState == profile) {
                return profileItem;
              }
            }
          }
        }

        return null;
      }
    }

    public void SetHierarchyType(HierarchyType type) {
      CurrentHierarchyType = type;
      RefreshFilteredLayout();
      RefreshSearch();
    }

    /// <summary>
    /// An item hidden by a collapsed ancestor is not in the rows, so this returns false for it.
    /// </summary>
    public bool GetIsActiveInHierarchy(IHierarchyItemContent itemContent) {
      foreach (HierarchyItem item in _currentLinearHierarchy) {
        if (item.Content == itemContent && item.IsActiveInHierarchy) {
          return true;
        }
      }

      return false;
    }

    public void SetAllDataSelected() {
      SetDataSelected(true);
    }

    public void SetNoDataSelected() {
      SetDataSelected(false);
    }

    /// <summary>
    /// Affects only the current tree; an item with a hidden toggle stays active whatever selected
    /// is.
    /// </summary>
    public void SetDataSelected(bool selected) {
      foreach (HierarchyItem item in _hierarchies[CurrentHierarchyType]) {
        SetSelected(item);
      }

      void SetSelected(HierarchyItem item) {
        item.IsActive.Value = item.HideActiveToggle || selected;

        foreach (HierarchyItem child in item.Children) {
          SetSelected(child);
        }
      }
    }

    /// <summary>
    /// The text is split on spaces, and a row matches if any word is a substring of its own name or
    /// a name within two levels up or down. Example: searching "gold" keeps a profile row visible
    /// when its asset's name contains "gold".
    /// </summary>
    protected override bool MatchesSearch(HierarchyItem item, string searchText) {
      string[] searchWords = searchText.Split(' ');

      if (CheckMatch(item)) {
        return true;
      }

      if (item.Parent != null) {
        if (CheckMatch(item.Parent)) {
          return true;
        }

        if (item.Parent.Parent != null) {
          if (CheckMatch(item.Parent.Parent)) {
            return true;
          }
        }
      }

      foreach (HierarchyItem child in item.Children) {
        if (CheckMatch(child)) {
          return true;
        }

        foreach (HierarchyItem grandChild in child.Children) {
          if (CheckMatch(grandChild)) {
            return true;
          }
        }
      }

      return false;

      bool CheckMatch(HierarchyItem hItem) {
        switch (hItem.Content) {
          case AssetData asset:
            if (searchWords.HasAny(w => asset.Asset.NameRef.ToLower().Contains(w))) {
              return true;
            }
            break;
          case ProfileSetState profileSet:
            if (searchWords.HasAny(w => profileSet.Set.Name.ToLower().Contains(w))) {
              return true;
            }
            break;
          case ProfileState profile:
            // A profile also matches on the description of its resource class.
            if (searchWords.HasAny(w => profile.Profile.Name.ToLower().Contains(w) || profile.Profile.ResourceClass.GetDescription().ToLower().Contains(w))) {
              return true;
            }
            break;
        }

        return false;
      }
    }

    /// <summary>
    /// Saves both trees, not just the current one; each root recurses through
    /// HierarchyItem.GetSettings.
    /// </summary>
    public HierarchySettings GetSettings() {
      Dictionary<HierarchyType, HierarchyItemSettings[]> settings = new Dictionary<HierarchyType, HierarchyItemSettings[]>();
      foreach (KeyValuePair<HierarchyType, HierarchyItem[]> keyPair in _hierarchies) {
        HierarchyItemSettings[] hierarchyItemSettings = new HierarchyItemSettings[keyPair.Value.Length];
        for (int i = 0; i < keyPair.Value.Length; i++) {
          hierarchyItemSettings[i] = keyPair.Value[i].GetSettings();
        }

        settings.Add(keyPair.Key, hierarchyItemSettings);
      }
      return new HierarchySettings(settings);
    }

    public class ApplySettingsResult {
      public bool Success;
      /// <summary>
      /// Counts saved entries that found no live item.
      /// </summary>
      public int MissingProfilesCount;
      /// <summary>
      /// Counts live items that found no saved entry.
      /// </summary>
      public int MissingProfileSettingsCount;

      public override string ToString() {
        return $"Success: {Success}, " +
        $"missing profiles: {MissingProfilesCount}, " +
        $"missing profile settings: {MissingProfileSettingsCount}";
      }
    }

    /// <summary>
    /// Roots are matched by content id the same way children are; saved hierarchy types with no
    /// built tree are ignored.
    /// </summary>
    public ApplySettingsResult ApplySettings(HierarchySettings settings) {
      ApplySettingsResult result = new ApplySettingsResult();
      if (settings is null) {
        result.Success = false;
        return result;
      }
      foreach (KeyValuePair<HierarchyType, HierarchyItemSettings[]> setting in settings.Hierarchy) {
        HierarchyType hierarchyType = setting.Key;
        HierarchyItemSettings[] hierarchyItemSettings = setting.Value;
        if (_hierarchies.TryGetValue(hierarchyType, out HierarchyItem[] hierarchyItems)) {
          int matchedItems = 0;
          foreach (HierarchyItem item in hierarchyItems) {
            HierarchyItemSettings itemSettings = item.TryFindChildSettingsMatch(hierarchyItemSettings);
            if (itemSettings is null) {
              Debug.LogError("Can't find settings match");
              result.MissingProfileSettingsCount++;
              // An unmatched root is deactivated and its subtree is left as it is.
              item.SetActiveInHierarchy(false);
              continue;
            }
            item.ApplySettings(itemSettings, result);
            matchedItems++;
          }
          int missingItems = hierarchyItemSettings.Length - matchedItems;
          result.MissingProfilesCount += missingItems;
        }
      }

      return result;
    }

    /// <summary>
    /// Every row has the same fixed height of 16.
    /// </summary>
    protected override float GetRowHeight(int index) {
      return 16f;
    }
  }
}
