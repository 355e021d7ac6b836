/*
 * Shows one filter as a table row with an add/remove toggle that controls whether the filter is
 * active in the panel, and greys out rows whose data type has no loaded content. Init binds a
 * FilterOverviewItemModel: it runs the one-time setup, copies the filter's name and icon, wires
 * OnSetActive to the model, then applies load state and visibility. For as long as it lives, the
 * row listens to ContentManager data-source updates and re-checks load state for the data type it
 * last showed.
 */
using System;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Pres.Content;
using Dorvorio.Pres.MonoBehaviours.Map.MapLayers;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.MonoBehaviours.UI.Utility.Tooltip;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Shared.Models.Internal.DataManagement;
using Dorvorio.Startup;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Popups.Filters
{
    public class CustomFilterPopupItem : TableViewRow<FilterOverviewItemModel>
    {
        [SerializeField] Button _addButton;
        [SerializeField] Button _removeButton;
        [SerializeField] TMP_Text _label;
        [SerializeField] Image _dataTypeIcon;
        [SerializeField] FadeableElement _fader;

        public Action<bool> OnSetActive;
        public Action<bool> OnDataLoaded;

        /// <summary>
        /// Guards InitBase so the button listeners and the ContentManager subscription are added
        /// once, even when a row is re-initialised with other data.
        /// </summary>
        bool _baseInited = false;
        DataType _dataType;

        void InitBase()
        {
            if (_baseInited) return;
            _baseInited = true;

            _addButton.onClick.AddListener(() => SetVisible(true));
            _removeButton.onClick.AddListener(() => SetVisible(false));

            // Faded rows stay at 0.6 alpha instead of disappearing, and the raycast setting is
            // fixed to AlwaysOn.
            _fader.HiddenAlpha = 0.6f;
            _fader.RaycastSettings = FadeableElement.RaycastSetting.AlwaysOn;

            Singleton<ContentManager>.Instance.OnDataSourcesUpdated += HandleDataSourcesUpdated;
        }

        void HandleDataSourcesUpdated() => SetInteractable(_dataType);

        void OnDestroy()
        {
            // Unsubscribes only when InitBase ran, matching the single subscription made there.
            if (_baseInited) Singleton<ContentManager>.Instance.OnDataSourcesUpdated -= HandleDataSourcesUpdated;
        }

        public override void Init(FilterOverviewItemModel data)
        {
            InitBase();

            _dataType = data.Filter.DataType;
            _dataTypeIcon.sprite = data.Filter.DataType.ToString().TryGetSprite();
            _label.text = data.Filter.Name;
            _fader.SetActiveImmediate(data.IsVisibleInPanel);

            OnSetActive = data.SetFilterVisibleInPanel;

            // SetInteractable runs before SetVisible, so the fader ends on the panel-visibility
            // state. Later data-source updates call only SetInteractable, which sets the fader
            // from load state instead.
            SetInteractable(data.Filter.DataType);
            // triggerEvent is false, so binding a row does not write the current visibility back
            // into the model.
            SetVisible(data.IsVisibleInPanel, false);
            SetTheme(ApplicationSettings.Theme.UiStyle);
            // The data sources handler is added once per row and uses the current data type.
        }

        public override void SetTheme(IUiStyle style)
        {
            _addButton.SetSelectableColors(SelectableStyle.Icon);
            _removeButton.SetSelectableColors(SelectableStyle.Icon);
            _label.StyleText();
        }

        void SetInteractable(DataType dataType)
        {
            var hasDataTypeContent = Singleton<ContentManager>.Instance.TryGetDataTypeContent(dataType, out var data);
            _addButton.interactable = hasDataTypeContent;
            _fader.SetVisible(hasDataTypeContent);

            // Without content, both the icon and the add button get a tooltip saying the data type
            // is not loaded. With content, the icon tooltip becomes a filter label and the hover
            // tooltips on the label and add button are removed.
            if (!hasDataTypeContent)
            {
                _dataTypeIcon.rectTransform.SetTooltip(TooltipState.PointToRectTransform($"{dataType} is not loaded", _dataTypeIcon.rectTransform));
                _dataTypeIcon.color = ApplicationSettings.Theme.UiStyle.IconColor;
                _addButton.RectTr().SetTooltip(TooltipState.PointToRectTransform($"{dataType} is not loaded", _addButton.RectTr()));
            }
            else
            {
                _dataTypeIcon.rectTransform.SetTooltip(TooltipState.PointToRectTransform($"{dataType} Filter", _dataTypeIcon.rectTransform));
                _dataTypeIcon.color = ApplicationSettings.Theme.UiStyle.UiActivePrimary;
                _label.RectTr().TryRemoveComponent<TooltipHoverElement>();
                _addButton.RectTr().TryRemoveComponent<TooltipHoverElement>();
            }
        }

        void SetVisible(bool isOn, bool triggerEvent = true)
        {
            _addButton.gameObject.SetActive(!isOn);
            _removeButton.gameObject.SetActive(isOn);
            _fader.SetVisible(isOn);
            if (triggerEvent) OnSetActive?.Invoke(isOn);
        }
    }
}
