/*
 * Models one node of a portfolio tree shown as a table row. The node's content is an asset, a
 * profile set or a profile, and it holds observable active and expanded flags. Changing IsActive
 * runs RefreshIsActiveInHierarchy. That method works out the effective state from the node's
 * ancestors, copies it onto a ProfileState content and then recurses into the children.
 * SetActiveInHierarchy walks upward, activating each parent in turn. GetSettings and ApplySettings
 * save and restore the flags recursively, matching saved children by content id rather than by
 * position.
 */
using System;
using System.Collections.Generic;
using Dorvorio.Core.Portfolio;
using Dorvorio.Core.Watchables;
using Dorvorio.Pres.MapObjects.Tags;
using Dorvorio.Pres.Utils.Collections;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.UI.Modals.DataModals.PortfolioView {
  public class HierarchyItem : IDisposable {
    public readonly IHierarchyItemContent Content;
    /// <summary>
    /// Static, so it is shared by every item; when true, the toggle of an only child is hidden and
    /// must stay active.
    /// </summary>
    public static bool HideUnnecessaryToggles = false;
    /// <summary>
    /// Example: with HideUnnecessaryToggles true, a set holding exactly one profile hides that
    /// profile's toggle.
    /// </summary>
    public bool HideActiveToggle => HideUnnecessaryToggles && Parent != null && Parent.Children.Count == 1;
    public readonly int Indentation;

    internal readonly List<HierarchyItem> Children = new List<HierarchyItem>();
    internal HierarchyItem Parent { get; set; }

    public readonly BoolWatchable IsActive = new BoolWatchable(true);
    /// <summary>
    /// Derived value: false when this item or any ancestor has IsActive false, otherwise true.
    /// </summary>
    public readonly BoolWatchable IsActiveInHierarchy = new BoolWatchable(true);
    public readonly BoolWatchable IsExpanded = new BoolWatchable(true);

    public bool HasData => Content.HasDataAndIsValid;

    public HierarchyItem(IHierarchyItemContent content, int indentation) {
      Content = content;
      Indentation = indentation;

      // Every change to IsActive, including those made by ApplySettings and SetActiveInHierarchy,
      // recomputes the effective state of this whole subtree.
      IsActive.OnValueChanged += RefreshIsActiveInHierarchy;
    }

    internal void RefreshIsActiveInHierarchy() {
      if (HideActiveToggle && IsActive == false) {
        Debug.LogError("Trying to turn off item with hidden active-toggle. This is not supported");
        // Restored without notify so that this handler is not re-entered.
        IsActive.SetWithoutNotify(true);
      }

      bool isActiveInHierarchy = GetIsActiveInHierarchy();
      IsActiveInHierarchy.Value = GetIsActiveInHierarchy();
      // Pushing the effective state onto the profile lets a deactivated asset or set also switch
      // off the profiles beneath it.
      if (Content is ProfileState profile) {
        profile.IsActive.Value = isActiveInHierarchy;
      }

      // Children run after the parent has updated, so they read its new state.
      foreach (HierarchyItem child in Children) {
        child.RefreshIsActiveInHierarchy();
      }
    }

    /// <summary>
    /// Example: the profile and its set are active, but the asset is inactive; the set's recursive
    /// call sees its parent asset with IsActive false and returns false.
    /// </summary>
    private bool GetIsActiveInHierarchy() {
      if (IsActive == false || Parent is null) {
        return IsActive;
      }

      //For an item showing as deactivated due to a deactivated parent, we want to show
      //all children as deactivated as well, even if they are activated
      if (Parent.IsActive == false) {
        return false;
      }

      return Parent.GetIsActiveInHierarchy();
    }

    /// <summary>
    /// Activating an item also activates each ancestor up to the root. Deactivating changes only
    /// this item and returns early.
    /// </summary>
    internal void SetActiveInHierarchy(bool isActive) {
      bool deactivateIfNoChildren = true;
      if (HideUnnecessaryToggles) {
        throw new NotImplementedException("SetActiveInHierarchy while hiding toggles is not yet implemented");
      }

      IsActive.Value = isActive;
      if (!isActive || Parent == null) {
        return;
      }

      if (deactivateIfNoChildren) {
        // Siblings that are currently inactive in effect get IsActive false, so they stay off once
        // the parent is switched back on.
        foreach (HierarchyItem child in Parent.Children) {
          if (child == this) {
            continue;
          }

          if (child.IsActiveInHierarchy == false) {
            child.IsActive.Value = child.IsActiveInHierarchy;
          }
        }
      }

      Parent.SetActiveInHierarchy(true);
    }

    /// <summary>
    /// Leaves keep ChildrenSettings null; ids are stored only for the matching content kind.
    /// </summary>
    public HierarchyItemSettings GetSettings() {
      HierarchyItemSettings settings = new HierarchyItemSettings {
        IsActive = IsActive,
        IsExpanded = IsExpanded,
        IsAsset = Content is AssetData,
        IsProfileSet = Content is ProfileSetState,
        IsProfile = Content is ProfileState,
      };

      if (settings.IsAsset) {
        settings.AssetId = new MapObjectIdentifier((Content as AssetData).Asset);
      }
      if (settings.IsProfileSet) {
        settings.ProfileOrSetId = (Content as ProfileSetState).Set.ContentId;
      }
      if (settings.IsProfile) {
        ProfileState profile = Content as ProfileState;
        settings.ProfileOrSetId = profile.Profile.ContentId;
        // The risking percentage is saved only for profile items.
        settings.RiskingPercentage = profile.RiskingPercentage.Value;
      }

      if (Children.HasContent()) {
        settings.ChildrenSettings = new HierarchyItemSettings[Children.Count];
        for (int i = 0; i < Children.Count; i++) {
          settings.ChildrenSettings[i] = Children[i].GetSettings();
        }
      }

      return settings;
    }

    /// <summary>
    /// The same result object is passed down the recursion, so the counts add up over the whole
    /// tree.
    /// </summary>
    public PortfolioViewHierarchy.ApplySettingsResult ApplySettings(HierarchyItemSettings settings, PortfolioViewHierarchy.ApplySettingsResult result) {
      IsActive.Value = settings.IsActive;
      IsExpanded.Value = settings.IsExpanded;
      if (Content is ProfileState profile) {
        profile.RiskingPercentage.Value = settings.RiskingPercentage;
      }

      if (Children.HasContent() && settings.ChildrenSettings != null) {
        int matchedChildren = 0;
        foreach (HierarchyItem child in Children) {
          // Matching by id still finds settings after children have been reordered, added or
          // removed.
          HierarchyItemSettings itemSettings = child.TryFindChildSettingsMatch(settings.ChildrenSettings);
          if (itemSettings is null) {
            Debug.LogError("Can't find child settings match");
            result.MissingProfileSettingsCount++;
            // A child with no saved entry is deactivated, and its own descendants are not visited.
            child.SetActiveInHierarchy(false);
            continue;
          }
          child.ApplySettings(itemSettings, result);
          matchedChildren++;
        }
        // Example: 3 saved child entries and 2 matched children add 1 to MissingProfilesCount.
        int missingChildren = settings.ChildrenSettings.Length - matchedChildren;
        result.MissingProfilesCount += missingChildren;
      }

      return result;
    }

    /// <summary>
    /// Returns the first entry whose kind and content id both match this item's content, or null if
    /// none does.
    /// </summary>
    public HierarchyItemSettings TryFindChildSettingsMatch(HierarchyItemSettings[] settings) {
      AssetData asset = Content as AssetData;
      ProfileSetState set = Content as ProfileSetState;
      ProfileState profile = Content as ProfileState;
      bool isAsset = asset != null;
      bool isSet = set != null;
      bool isProfile = profile != null;

      foreach (HierarchyItemSettings itemSettings in settings) {
        if (isAsset && itemSettings.IsAsset && asset.Asset.ContentId == itemSettings.AssetId.ContentId) {
          return itemSettings;
        }
        if (isSet && itemSettings.IsProfileSet && set.Set.ContentId == itemSettings.ProfileOrSetId) {
          return itemSettings;
        }
        if (isProfile && itemSettings.IsProfile && profile.Profile.ContentId == itemSettings.ProfileOrSetId) {
          return itemSettings;
        }
      }

      return null;
    }

    public override string ToString() {
      return $"{Content}";
    }

    /// <summary>
    /// This also removes the IsActive listener added in the constructor.
    /// </summary>
    public void Dispose() {
      IsActive.RemoveAllListeners();
      IsActiveInHierarchy.RemoveAllListeners();
      IsExpanded.RemoveAllListeners();
    }
  }
}
