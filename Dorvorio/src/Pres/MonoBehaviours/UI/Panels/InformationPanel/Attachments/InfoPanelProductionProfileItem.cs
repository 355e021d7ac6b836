/*
 * Shows one production profile as a row item. Init copies the profile's values into an Info
 * snapshot, fills the name and detail texts, creates a PermissionLoader for the profile's content
 * id and name, and shows the delete button only in the info panel layout. Init must run before
 * RefreshPermissionVisualizer or Delete, because both use what Init stores. Delete asks the
 * portfolio manager to remove the profile and calls OnDeleted only when the manager reports
 * success. SetTheme restyles the texts, the button and the permission visualizer.
 */
using System;
using System.Linq;
using Dorvorio.Core.Managers;
using Dorvorio.Core.PermissionHandling;
using Dorvorio.Core.Util;
using Dorvorio.Pres.MonoBehaviours.UI.Popups.Permissions;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Shared.Models.ProductionProfiles;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Panels.InformationPanel.Attachments
{
    /// <summary>
    /// One production profile in a profile set row: its name and details, its permissions and,
    /// in the info panel, a delete button.
    /// </summary>
    public class InfoPanelProductionProfileItem : MonoBehaviour, IPermissionObject
    {
        /// <summary>
        /// The profile's values that the set row shows, searches and sorts by.
        /// </summary>
        public class Info
        {
            public Guid ContentId;
            public Guid ReferenceContentId;
            public string ReferenceContentName;
            public string ProductionProfileName;
            public string ResourceClassName;
            public string SheetName;
            public string FileName;
            public string Source;
            public string Owner;
            public string DateRange;
            public DateTime DateModified;

            public Info(IProductionProfile profile)
            {
                // GetFullTimeRange is read once here, and only its first and last entries are used
                // below.
                var years = profile.GetFullTimeRange();
                ContentId = profile.ContentId;
                ReferenceContentId = profile.ReferenceContentId;
                ReferenceContentName = profile.ReferenceContentName;
                ProductionProfileName = profile.Name;
                ResourceClassName = profile.ResourceClass.GetDescription();
                SheetName = profile.SheetName;
                FileName = profile.OriginalFileName;
                Source = profile.Source;
                // With no AuditInfo, Owner is null and DateModified falls back to DateTime's
                // default value.
                Owner = profile.AuditInfo?.Author;
                // The range is written as the first entry, a dash, then the last entry. For
                // example, entries 2020 through 2035 give "2020-2035". An empty range gives an
                // empty string, so the details line then shows nothing between its commas.
                DateRange = years.Count > 0 ? $"{years.First()}-{years.Last()}" : string.Empty;
                DateModified = profile.AuditInfo?.DateUpdated ?? default;
            }
        }

        [SerializeField] private TMP_Text _nameText;
        [SerializeField] private TMP_Text _detailsText;
        [SerializeField] private Button _deleteButton;
        [SerializeField] private PermissionVisualizer _permissionVisualizer;

        private ProductionProfile _profile;

        public Info ProductionProfileInfo { get; private set; }
        public PermissionLoader PermissionLoader { get; private set; }
        public Action OnDeleted { get; set; }

        public InfoPanelProductionProfileItem Init(ProductionProfile profile, ProfileSet set, ProdLayoutType layoutType)
        {
            _profile = profile;
            ProductionProfileInfo = new Info(profile);
            _nameText.text = profile.Name;
            _detailsText.text = $"RC {ProductionProfileInfo.ResourceClassName}, {ProductionProfileInfo.DateRange}, {ProductionProfileInfo.FileName}";
            // The loader is replaced on every Init and set before the visualizer is given this
            // item, so the visualizer sees this profile's loader and not one left from a previous
            // profile.
            PermissionLoader = new PermissionLoader(profile.ContentId, profile.Name);
            RefreshPermissionVisualizer();

            _deleteButton.gameObject.SetActive(layoutType == ProdLayoutType.InfoPanel);
            // Clearing the listeners first means an item that is initialised again still runs
            // Delete only once per click.
            _deleteButton.onClick.RemoveAllListeners();
            _deleteButton.onClick.AddListener(Delete);
            return this;
        }

        public void RefreshPermissionVisualizer() => _permissionVisualizer.Init(this, true);

        private void Delete()
        {
            // The button stays disabled while the request is pending, so it cannot send a second
            // delete. The callback re-enables it whatever the outcome.
            _deleteButton.interactable = false;
            DataManagerFactory.GetPortfolioManager().DeleteProductionProfile(_profile, (success, message) =>
            {
                _deleteButton.interactable = true;
                // A failed delete is only logged. OnDeleted is not invoked, so the owner keeps
                // showing this item.
                if (success) OnDeleted?.Invoke();
                else Debug.LogError($"Failed deleting production profile {_profile.Name}. {message}");
            });
        }

        public void SetTheme(IUiStyle style)
        {
            _nameText.StyleText();
            _detailsText.StyleText();
            // The details text is dimmed to 60% opacity beneath the name.
            _detailsText.SetAlpha(0.6f);
            _deleteButton.SetSelectableColors(SelectableStyle.Icon);
            _permissionVisualizer.SetTheme(style);
        }
    }
}
