/*
 * Drives one row of a colour-section drawer, turning clicks on its toggle, label and buttons into
 * events that carry the row's colour mapping. Two static fields are shared by every row in every
 * drawer: the row whose label was clicked last and the row grabbed last. Because of this, only one
 * row at a time shows the active indicator. Init may run many times on a pooled row and calls
 * InitBase first, which attaches listeners only once. OnReturnedToPool clears any shared state
 * pointing at the row before it is reused.
 */
using System;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Models.Colors;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.MonoBehaviours.UI.Popups;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Startup;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Modals.DataModals.ColorEditor.ColorScheme
{
    /// <summary>
    /// One colour mapping in a colour section's drawer: a toggle to use it on the map, its name
    /// (clicking makes it the active mapping), and buttons to edit, rename or delete it. Rows can
    /// be dragged to reorder the mappings.
    /// </summary>
    public class ColorSectionSubOption : MonoBehaviour, IRearrangableItem
    {
        [SerializeField] private Toggle _toggle;
        [SerializeField] private Button _labelButton;
        [SerializeField] private TMP_Text _label;
        [SerializeField] private Image _activeIndicator;
        [SerializeField] private Button _editButton;
        [SerializeField] private Button _renameButton;
        [SerializeField] private Button _deleteButton;
        [SerializeField] private EventTrigger _grabTrigger;

        /// <summary>
        /// The mapping clicked last in any drawer, and the row grabbed last for dragging.
        /// </summary>
        private static ColorSectionSubOption _activeSubOption;
        private static ColorSectionSubOption _lastGrabbed;

        private RectTransform _rectTr;
        private bool _baseInited;

        public ColorMapping ColorMap { get; private set; }
        public Action<ColorMapping> OnSubOptionClicked;
        public Action<bool, ColorMapping> OnSubOptionToggleSelected;
        public Action<ColorMapping> OnEditSubOptionClicked;
        public Action<ColorSectionSubOption> OnDeleteButton;

        /// <summary>
        /// No up or down buttons are offered, so reordering relies on the grab trigger.
        /// </summary>
        public Button MoveUpButton => null;
        public Button MoveDownButton => null;
        public EventTrigger GrabTrigger => _grabTrigger;
        public RectTransform RectTr => _rectTr ??= GetComponent<RectTransform>();

        public ColorSectionSubOption Init(ColorMapping colorMap)
        {
            InitBase();
            ColorMap = colorMap;
            _label.text = colorMap.Name;
            // Reset without notifying, so a reused row does not report a toggle change for its new
            // mapping.
            _toggle.SetIsOnWithoutNotify(false);
            _activeIndicator.gameObject.SetActive(false);
            // The preset "Default" mapping is not the user's to change.
            _editButton.interactable = _renameButton.interactable = _deleteButton.interactable = colorMap.Name != "Default";
            SetTheme(ApplicationSettings.Theme.UiStyle);
            return this;
        }

        private void InitBase()
        {
            if (_baseInited) return;
            _baseInited = true;

            // Listeners read ColorMap when they fire, so they follow whichever mapping the latest
            // Init assigned.
            _toggle.onValueChanged.AddListener(isOn => OnSubOptionToggleSelected?.Invoke(isOn, ColorMap));
            _labelButton.onClick.AddListener(() =>
            {
                // Switching the active row hides the previous row's indicator before showing this
                // one.
                if (_activeSubOption != null) _activeSubOption.DeactivateSubOption();
                _activeSubOption = this;
                _activeIndicator.gameObject.SetActive(true);
                OnSubOptionClicked?.Invoke(ColorMap);
            });
            _editButton.onClick.AddListener(() => OnEditSubOptionClicked?.Invoke(ColorMap));
            _deleteButton.onClick.AddListener(() => OnDeleteButton?.Invoke(this));

            var renamePopup = UiManager.Instance.Canvases.MainCanvas.PopupsContainer.GetPopup<RenameContentPopup>();
            // The rename popup opens from an event trigger on the rename button, which is added if
            // the button lacks one.
            renamePopup.AddTrigger(_renameButton.EnsureComponent<EventTrigger>(), () => renamePopup.InitColoSubOptionRenamePopup(this));
        }

        public bool GetToggleValue() => _toggle.isOn;

        public void SetToggleValueOn(bool isOn) => _toggle.isOn = isOn;

        public void SetToggleVisibleState(bool visible) => _toggle.gameObject.SetActive(visible);

        public void SetButtonsVisibility(bool visible)
        {
            _editButton.gameObject.SetActive(visible);
            _renameButton.gameObject.SetActive(visible);
            _deleteButton.gameObject.SetActive(visible);
        }

        public void UpdateSubOptionLabel(string name) => _label.text = name;

        /// <summary>
        /// Stays true after the drag ends, until another row is grabbed or this one is returned to
        /// the pool.
        /// </summary>
        public bool GetDraggedSubOption() => _lastGrabbed == this;

        /// <summary>
        /// True when the mapping has permissions still to come (any but the preset "Default");
        /// their loading is started here when not yet done.
        /// </summary>
        public bool CheckPermissionForMappingAttribute()
        {
            // For example, the "Default" mapping returns false without touching its loader, while
            // any other mapping with a loader returns true even while its permissions are still
            // loading.
            var loader = ColorMap.Name != "Default" ? ColorMap.PermissionLoader : null;
            if (loader == null) return false;
            // A refresh starts only when the permissions are neither loaded nor already loading,
            // so repeated calls do not restart it.
            if (!loader.HasPermissionsLoaded && !loader.IsLoading) loader.Refresh();
            return true;
        }

        /// <summary>
        /// Clears the active mapping, whichever row holds it.
        /// </summary>
        public void DeactivateSubOption()
        {
            // Acts on the shared active row, not necessarily this one; the indicator check skips a
            // row that was already destroyed.
            if (_activeSubOption == null) return;
            if (_activeSubOption._activeIndicator) _activeSubOption._activeIndicator.gameObject.SetActive(false);
            _activeSubOption = null;
        }

        public ColorSectionSubOption GetActiveSubOption() => _activeSubOption;

        public void SetIsGrabbedVisuals(bool isGrabbed)
        {
            // Releasing does not clear _lastGrabbed; only grabbing sets it.
            if (isGrabbed) _lastGrabbed = this;
            _label.fontStyle = isGrabbed ? FontStyles.Italic : FontStyles.Normal;
        }

        public void OnReturnedToPool()
        {
            // Shared references to this row are cleared, so a pooled row does not stay active or
            // grabbed under a new mapping.
            SetIsGrabbedVisuals(false);
            if (_activeSubOption == this) DeactivateSubOption();
            if (_lastGrabbed == this) _lastGrabbed = null;
        }

        public void SetTheme(IUiStyle style)
        {
            _toggle.StyleToggle(style);
            _label.StyleText();
            _activeIndicator.color = style.UiActivePrimary;
            foreach (var button in new[] { _editButton, _renameButton, _deleteButton })
                button.SetSelectableColors(SelectableStyle.Icon);
        }
    }
}
