/*
 * Renders one legend row: two swatch images showing a color, or the first two parts of a stripped
 * color, plus a label and an optional edit button. Init must run before the other members, because
 * it fills the base colors that SetTint blends toward grey and decides editability from the shared
 * ColorManager modal state. That modal state is read again on each click, hover and indicator
 * update, so the row's behavior follows whatever mode the color modal is in at that moment. When
 * the parent has a FlexVerticalLayout, Init adds ContentSizeFitters so the row sizes to its text;
 * otherwise it removes them and gives the label a fixed width with ellipsis.
 */
using DG.Tweening;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using JetBrains.Annotations;
using Dorvorio.Core.Watchables;
using Dorvorio.Models.Colors;
using Dorvorio.Pres.Layers;
using Dorvorio.Pres.MonoBehaviours.Map;
using Dorvorio.Pres.MonoBehaviours.Map.Content;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Pres.Utils.Collections;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.MonoBehaviours.UI.Modals.DataModals.ColorEditor;
using Dorvorio.Core.Managers.AppManagers;
using UIEvent = UnityEngine.Events.UnityEvent;
using Dorvorio.Pres.Input;
using Random = System.Random;
using Dorvorio.Core;
using Dorvorio.Startup;
using AppManagers = Dorvorio.Core.Managers.AppManagers;


namespace Dorvorio.Pres.MonoBehaviours.UI.Panels.ColorLegends
{
    public class ColorLegendItem : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        private RectTransform _rectTr;
        /// <summary>
        /// The first access looks up the RectTransform and stores it; later accesses reuse the
        /// stored reference.
        /// </summary>
        public RectTransform RectTr => _rectTr ??= gameObject.GetComponent<RectTransform>();

        /// <summary>
        /// Index 0 and 1 are the two swatch halves. SetTint and UpdateColorLegendItemVisual write
        /// both, while GetColorLegendActiveColor and DisableLegendImage read only index 0.
        /// </summary>
        [SerializeField] private Image[] _image;
        [SerializeField] private TMP_Text _label;

        public Button _editColorButton;
        public EventTrigger _editColorTrigger;
        [SerializeField] private Image _editButtonOptionIcon;
        [SerializeField] private Image _legendColorChangeIndicator;

        private AttributeColorPickerPopup _customColorPickerPopupPopup;

        /// <summary>
        /// SetTint reads only the first two entries. Init either replaces the array with a clone of
        /// the stripped colors or writes the single color into both slots.
        /// </summary>
        private Color[] _baseColor = new Color[2];
        public Action<string, string, Color> CustomColorSelected;
        public Action EditButtonClicked;  // This property was added to trigger click event for NasBenchmarkDetailsPanel Legend

        /// <summary>
        /// Flipped by each edit-button click. While true, OnPointerExit leaves the hover color in
        /// place.
        /// </summary>
        public bool IsSelected;

        string _attributeName;
        public Guid ColorRgbContentId;
        public bool IsEditable;
 
        [UsedImplicitly]
        void OnEnable() => SetTheme(ApplicationSettings.Theme.UiStyle);

        /// <summary>
        /// Drops the delegate that the palette assigned, so the destroyed row no longer references
        /// it.
        /// </summary>
        private void OnDestroy() => CustomColorSelected = null;

        /// <summary>
        /// Resets a row that may be reused from a pool and returns the same instance so calls can
        /// be chained.
        /// </summary>
        public ColorLegendItem Init(NamedColor color, string attributeName, bool isEditable,
            Guid contentId)
        {
            IsSelected = false;
            // Removing the listener first keeps a reused row from stacking a second
            // OnEditButtonClicked handler when Init adds it again below.
            _editColorButton.onClick.RemoveListener(OnEditButtonClicked);
            ColorRgbContentId = contentId;

            // In MappingLayers mode the row is read-only no matter what the caller passes.
            if (AppManagers.Singleton<ColorManager>.Instance.ColorDataModalState ==
                ColorDataModalState.MappingLayers)
            {
                IsEditable = false;
            }
            else
            {
                IsEditable = isEditable;
            }

            // Two or more stripped parts are cloned into an independent array. With zero or one
            // part, the plain color fills both slots, so both halves show the same color.
            if (color.StrippedColor.Length > 1)
            {
                _baseColor = (Color[])color.StrippedColor.Clone();
            }
            else
            {
                _baseColor[0] = color.Color;
                _baseColor[1] = color.Color;
            }
            // The change indicator is shown only in AttributeMapping mode, and it starts out
            // clear.
            EnableUpdatedIndicator(true);
            // Resets the row to full saturation and opacity with a zero-length tween. The palette
            // applies its layer tint afterwards.
            SetTint(1, 1, false);

            SetLabelText(color.Name, IsEditable);
            _editColorButton.enabled = IsEditable;

            if (IsEditable)
            {
                // Only a library row with a real content id points the button's target graphic at
                // the option icon. That choice also decides which branch
                // SetColorLegendButtonActiveIndicator takes.
                if (!contentId.Equals(Guid.Empty) && AppManagers.Singleton<ColorManager>.Instance.ColorDataModalState == ColorDataModalState.ViewingLibrary)
                {
                    _editColorButton.gameObject.SetActive(true);
                    _editColorButton.targetGraphic = _editButtonOptionIcon;

                    SetColorLegendButtonActiveIndicator(false);
                }

                _editColorButton.onClick.AddListener(OnEditButtonClicked);
            }
            else
            {
                // Read-only rows get the theme's dark background.
                _editColorButton.GetComponent<Image>().color = ApplicationSettings.Theme.UiStyle.UiDark;
            }

            _attributeName = attributeName;
          
            // Adding ContentSizeFitter if parent has FlexVerticalLayout
            if (this.transform.parent.TryGetComponent<FlexVerticalLayout>(out var _))
            {
                AddComponentsForFlexLayout();
            }
            else
            {
                RemoveComponentsForFlexLayout();
            }

            // Always update hotspot active indicator after setting label
            SetColorLegendButtonActiveIndicator(IsSelected);

            return this;
        }

         // This hack is applied because flex layout can't work without component ContentSizeFitter
            // And Image component is not meant to be used on this prefab for design reasons
            // This code simply adds required component for FlexLayout correct function
        private void AddComponentsForFlexLayout()
        {
            // Each fitter is added only if it is missing, so repeated Init calls do not stack
            // components. The label's wrap and overflow settings change only when its fitter is
            // added.
            if (!this.gameObject.TryGetComponent<ContentSizeFitter>(out var _))
            {
                this.gameObject.AddComponent<ContentSizeFitter>().horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
            }

           if (!this._label.gameObject.TryGetComponent<ContentSizeFitter>(out var _))
            {
                _label.enableWordWrapping = true;
                _label.overflowMode = TextOverflowModes.Overflow;
                _label.gameObject.AddComponent<ContentSizeFitter>().horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
            }

            return;
        }

        // This code removes all the components if flex layout does not manage this UI element anymore
        private void RemoveComponentsForFlexLayout()
        {
            this.gameObject.TryRemoveComponent<ContentSizeFitter>();
            this._label.gameObject.TryRemoveComponent<ContentSizeFitter>();

            // Without its fitter the label no longer sizes itself, so its width is fixed at 90 and
            // its current height is kept.
            this._label.transform.RectTr().sizeDelta = new Vector2(90f, this._label.transform.RectTr().sizeDelta.y);

            _label.enableWordWrapping = false;
            _label.overflowMode = TextOverflowModes.Ellipsis;
        }

        /// <summary>
        /// Each click flips IsSelected. In ViewingLibrary mode the click turns the highlight on,
        /// whatever the new IsSelected value, enables the edit trigger and returns.
        /// EditButtonClicked is raised only in the other modes.
        /// </summary>
        private void OnEditButtonClicked()
        {
            IsSelected = !IsSelected;
            if (AppManagers.Singleton<ColorManager>.Instance.ColorDataModalState ==
                ColorDataModalState.ViewingLibrary)
            {
                SetColorLegendButtonActiveIndicator(true);
                _editColorTrigger.enabled = true;
                return;
            }
            EditButtonClicked?.Invoke(); // Added event invoked when custom color picker is opened, to parent PaletteBuilder aware of current Legend
        }

        public void SetTheme(IUiStyle style)
        {
            // Restyles the label as regular text and turns off the selection highlight.
            _label.StyleText(TextType.Regular);
            SetColorLegendButtonActiveIndicator(false);
        }

        private void EnableUpdatedIndicator(bool isEnable)
        {
            // The indicator shows only when isEnable is true and the mode is AttributeMapping. It
            // starts clear, so it takes up space but stays invisible until
            // ChangeEditedIndicatorColor(true) turns it yellow.
            if (AppManagers.Singleton<ColorManager>.Instance.ColorDataModalState ==
                ColorDataModalState.AttributeMapping & isEnable) 
            {
                _legendColorChangeIndicator.gameObject.SetActive(true);
                ChangeEditedIndicatorColor(false);
                return;
            }
            _legendColorChangeIndicator.gameObject.SetActive(false);
        }

        public void ChangeEditedIndicatorColor(bool legendItemValueChanged)
        {
            _legendColorChangeIndicator.color = legendItemValueChanged
                ? ApplicationSettings.Theme.UiStyle.UiYellow
                : Color.clear;
        }

        public bool IsEditedIndicatorChanged()
        {
            // Compares against the current theme's yellow, so this reports an edit only while the
            // indicator still holds that same theme color.
            return _legendColorChangeIndicator.color == ApplicationSettings.Theme.UiStyle.UiYellow;
        }

        private void SetLabelText(string inputText, bool isEditable)
        {
            // Editable labels keep their text exactly; read-only labels are passed through
            // Capitalize.
            _label.text = isEditable ? inputText : inputText.Capitalize();
        }

        public string GetLabelText()
        { 
            return _label.text; 
        }

        public Color GetColorLegendActiveColor()
        {
            // Returns gray when the first swatch is hidden, and that swatch's color otherwise.
            return !_image[0].gameObject.activeSelf ? Color.gray : _image[0].color;
        }

        public void DisableLegendImage(bool disable)
        {
            // Hides or shows the first image's parent object, and always hides the change
            // indicator.
            _image[0].transform.parent.gameObject.SetActive(!disable);
            EnableUpdatedIndicator(false);
        }

        public void UpdateColorLegendItemVisual(Color color)
        {
            // Only a color that differs after ToRgb marks the row as edited and paints both halves
            // with it. A color that compares equal changes nothing.
            if (!color.ToRgb().Equals(_image[0].color.ToRgb())) 
            {
                ChangeEditedIndicatorColor(true);
                _image[0].color = color;
                _image[1].color = color;
            } 
        }

        /// <summary>
        /// Blends each base color toward its own grey by saturation, then passes the result through
        /// Alpha with the given opacity. For example, with base red (1,0,0) the Unity grayscale is
        /// 0.299, and saturation 0.5 gives about (0.65, 0.15, 0.15). The tween runs for 0.5
        /// seconds, or 0 when tween is false.
        /// </summary>
        public void SetTint(float saturation, float opacity, bool tween = true)
        {
            var grey = _baseColor[0].grayscale;
            var grey2 = _baseColor[1].grayscale;
            var grayscale = new Color(grey, grey, grey);
            var grayscale2 = new Color(grey2, grey2, grey2);

            _image[0].DOColor(Color.Lerp(grayscale, _baseColor[0], saturation).Alpha(opacity), tween ? .5f : 0f);
            _image[1].DOColor(Color.Lerp(grayscale2, _baseColor[1], saturation).Alpha(opacity), tween ? .5f : 0f);
        }

        // this method make color legend item looks selected
        internal void SetColorLegendButtonActiveIndicator(bool active)
        {
            // Read-only rows never change their highlight.
            if (!IsEditable)
            {
                return;
            }

            // Library rows, whose target graphic Init set to the option icon, switch selectable
            // color styles. All other rows paint the row button's Image directly.
            if (_editColorButton.targetGraphic == _editButtonOptionIcon)
                GetComponent<Button>().SetSelectableColors(active ? SelectableStyle.Active : SelectableStyle.Regular);
            else
                GetComponent<Button>().GetComponent<Image>().color = active ? ApplicationSettings.Theme.UiStyle.UiActivePrimary : ApplicationSettings.Theme.UiStyle.UiDark;

        }

        // we use OnPointerEnter and OnPointerExit events instead of hover states from button
        public void OnPointerEnter(PointerEventData eventData)
        {
            // Hover coloring applies only when the modal state is the enum's default value.
            if (AppManagers.Singleton<ColorManager>.Instance.ColorDataModalState == default(ColorDataModalState))
            {
                GetComponent<Button>().GetComponent<Image>().color = ApplicationSettings.Theme.UiStyle.UiActivePrimary;
            }

        }

        public void OnPointerExit(PointerEventData eventData)
        {
            // A selected row keeps its highlight after the pointer leaves.
            if (IsSelected)
                return;

            if (AppManagers.Singleton<ColorManager>.Instance.ColorDataModalState == default(ColorDataModalState))
            {
                GetComponent<Button>().GetComponent<Image>().color = ApplicationSettings.Theme.UiStyle.UiDark;
            }

        }

    }

}
