/*
 * Drives a cuttings filter made of one selected plot item, picked through a shared XrfPopup, and a
 * value range slider whose scale depends on the item's type. Picking an item sets _selected and
 * _selectedType, and SetSlider, subscribed to that watchable, reinitialises the slider to the
 * maximum for the type's unit. Slider moves reach OnChanged through a timer keyed per controller,
 * while user picks in the popup raise it at once. Value() pairs the current item with the slider's
 * range.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.MonoBehaviours.UI.Dockables.PanelComponents;
using Dorvorio.Pres.MonoBehaviours.UI.Utility;
using Dorvorio.Pres.MonoBehaviours.UI.Utility.PeriodicTableUtils;
using Dorvorio.Pres.MonoBehaviours.UI.Views.WellpathView;
using Dorvorio.Pres.MonoBehaviours.UI.Views.WellpathView.Plotting;
using Dorvorio.Pres.Utils;
using Dorvorio.Pres.Theme;
using Dorvorio.Core.Filters;
using Dorvorio.Models.WellLogs;
using Dorvorio.Core.Watchables;
using Dorvorio.Pres.Input;
using Dorvorio.Core.Managers.AppManagers;
using TMPro;

namespace Dorvorio.Pres.MonoBehaviours.UI.Panels.FiltersPanel.FilterControllers
{
    public class CuttingsFilterController : FilterController<CuttingsFilterValue, CuttingsFilterValue>
    {
        /// <summary>
        /// Type of the selected item; SetSlider is subscribed in InitController, so the slider
        /// scale follows this value.
        /// </summary>
        private SWatchable<PlotItemType> _selectedType = new(PlotItemType.None);

        private string _noSelectionText = "None selected";

        private IPlotItem _selected;
        private XrfPopup _xrfPopup;
        
        protected override Action OnChanged { get; set; }

        [Space]
        [SerializeField] private Button _selectionButton;
        [SerializeField] private PeriodicTypeIcon _icon;
        [SerializeField] private TMP_Text _label;
        [SerializeField] private RangeSlider _rangeSlider;
        [SerializeField] private FadeableElement _rangeSliderFader;

        /// <summary>
        /// Looks the popup up from the main canvas popups container on first use and caches it in
        /// _xrfPopup.
        /// </summary>
        private XrfPopup XrfPopup =>
            _xrfPopup ??= UiManager.Instance.Canvases.MainCanvas.PopupsContainer.GetPopup<XrfPopup>();

        protected override void InitController()
        {
            _icon.gameObject.SetActive(false);
            _label.text = _noSelectionText;

            // FloatRange.One is the slider scale while nothing is selected.
            _rangeSlider.Init(FloatRange.One);
            _rangeSlider.SetHandleValueHidden(true);
            _rangeSlider.OnValueChange += (range) =>
            {
                // A range equal to FloatRange.One is ignored, so a slider sitting at that exact
                // range never raises a change.
                if (range.Equals(FloatRange.One))
                    return;

                if (_rangeSlider.HasValidRange && Model.IsActive)
                {
                    // The timer id includes this controller's Id, so separate controllers use
                    // separate timers; OnChanged is raised when the 0.5 s timer fires.
                    InputHandler.Instance.CallTimerId($"xrf-filter-slider_{Id}", 0.5f, () =>
                    {
                        OnChanged?.Invoke();
                    });
                }
            };
            
            // Without a selection the slider is faded to half alpha rather than hidden.
            _rangeSliderFader.HiddenAlpha = 0.5f;

            // Opening the popup from the selection button first pushes the current item into it; a
            // pick in the popup comes back through SetSelected(IPlotItem), which raises OnChanged.
            XrfPopup.AddTrigger(_selectionButton.GetComponent<EventTrigger>(), OnXrfPopupOpen);
            XrfPopup.OnValueChanged += SetSelected;

            // When the model's options change, its current value is reapplied, which rereads
            // OptionRange for the slider.
            FilterModel.OnOptionsChanged += () => SetControllerValue(FilterModel.CurrentValue);
            _selectedType.OnChanged += SetSlider;

            // Starts with no selection: the icon is hidden, the slider disabled and faded, and
            // OnChanged raised if anything is subscribed.
            SetSelected(null);
        }

        protected override void SetThemeInherited(IUiStyle style)
        {
            _selectionButton.StyleSelectable(style);
            _rangeSlider.StyleRangeSlider(style);
        }

        protected override void SetControllerValue(CuttingsFilterValue value)
        {
            _selected = value.Selected;
            // The item goes first: a type change reinits the slider, which would drop the range
            // set below.
            SetSelected(value.Selected, false);

            // An OptionRange whose ValueRange equals FloatRange.Zero means no range is available,
            // so the slider keeps the scale set by SetSlider.
            var currentRange = FilterModel.OptionRange;

            if (!currentRange.ValueRange.Equals(FloatRange.Zero))
            {
                if (_rangeSlider.HasValidRange)
                {
                    _rangeSlider.SetCurrentValue(value.ValueRange);
                }
            }
        }

        protected override CuttingsFilterValue Value()
        {
            return new(_selected, _rangeSlider.Value);
        }

        private void OnXrfPopupOpen()
        {
            // Syncs the popup's selection with this controller's item before the popup shows.
            XrfPopup.SetSelected(_selected);
        }

        private void SetSelected(IPlotItem item)
        {
            SetSelected(item, true);
        }

        /// <summary>
        /// invokeChanges is false when the value comes from the model through SetControllerValue
        /// and true for picks from the popup, so model-driven updates do not raise OnChanged.
        /// </summary>
        private void SetSelected(IPlotItem item, bool invokeChanges)
        {
            bool hasSelection = item != null;
            
            _selected = item;
            
            // Assigning the watchable hands the type to SetSlider through its OnChanged
            // subscription.
            _selectedType.Value = hasSelection ? item.ItemType : PlotItemType.None;

            _icon.gameObject.SetActive(hasSelection);
            _label.text = hasSelection ? item.Name : _noSelectionText;

            if (hasSelection)
            {
                _icon.SetIcon(item.ItemType);
                // The icon takes the item's own colour in place of its default.
                _icon.SetOverrideColor(_selected.Color);
            }

            _rangeSlider.Interactible = hasSelection;
            _rangeSliderFader.SetVisible(hasSelection);
            
            if (!hasSelection)
            {
                if(invokeChanges)
                    OnChanged?.Invoke();
                
                return;
            }

            _label.text = item.Name;
            
            if(invokeChanges)
                OnChanged?.Invoke();
        }

        /// <summary>
        /// None disables and fades the slider and resets its scale to FloatRange.One; any other
        /// type enables it.
        /// </summary>
        private void SetSlider(PlotItemType itemType)
        {
            bool hasSelection = itemType != PlotItemType.None;
            
            _rangeSlider.Interactible = hasSelection;
            _rangeSliderFader.SetVisible(hasSelection);

            if (itemType == PlotItemType.None)
            {
                _rangeSlider.Init(FloatRange.One);
                return;
            }

            // The scale is FloatRange.One multiplied by PlotUtility's maximum for the type's unit;
            // for example, a TraceElement is scaled by the Ppm maximum.
            _rangeSlider.Init(FloatRange.One * PlotUtility.UnitMaxValue(GetUnit(itemType)));
        }

        /// <summary>
        /// Maps plot item types to measurement units; any other type, None included, throws
        /// NotSupportedException, which is why SetSlider returns before calling this for None.
        /// </summary>
        private UnitType GetUnit(PlotItemType itemType) => itemType switch
        {
            PlotItemType.TraceElement => UnitType.Ppm,
            PlotItemType.RatioElement => UnitType.Ratio,
            PlotItemType.MajorElement or PlotItemType.Mineral or PlotItemType.Lithotype or PlotItemType.Organic => UnitType.Percentage,
            PlotItemType.Gamma => UnitType.Gapi,
            _ => throw new NotSupportedException()
        };
    }
}
