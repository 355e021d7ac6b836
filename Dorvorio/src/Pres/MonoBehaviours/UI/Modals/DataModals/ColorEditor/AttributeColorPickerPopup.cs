/*
 * Puts two colour sources behind tab buttons: a free colour picker, and a library picker whose
 * picks arrive as colour ids. InitBase sets up only once: it wires each tab to show its own panel
 * and selection marker, subscribes to library picks and applies the theme. Both sources end in
 * ColorPicked, which updates the preview image and raises OnColorSelected. SetColor seeds the free
 * picker and the preview, and the free picker reports changes only after SetColor has run.
 * SetUseAlpha shows or hides the alpha slider, and when alpha is off it forces the current colour
 * to full opacity.
 */
using System;
using System.Collections.Generic;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;
using AppManagers = Dorvorio.Core.Managers.AppManagers;

namespace Dorvorio.Pres.MonoBehaviours.UI.Modals.DataModals.ColorEditor
{
    public class AttributeColorPickerPopup : PopupPanel
    {
        [SerializeField] List<Button> _tabButton;
        [SerializeField] private LibraryColorPicker _libraryColorPicker;

        [Space, SerializeField] private Image _colorPreview;
        [SerializeField] private ColorPicker _colorPicker;
        public Action<Color> OnColorSelected;

        private bool _baseInited;

        [UsedImplicitly]
        public AttributeColorPickerPopup InitBase()
        {
            if (_baseInited) return this;
            _baseInited = true;


            RectTr.SetDeltaHeight(200);

            foreach (Button button in _tabButton)
            {
                // Each listener captures the button of its own iteration, so clicking a tab passes
                // that tab's button.
                button.onClick.AddListener(() => { SetTabButtonState(button); });
            }

            _libraryColorPicker.Init();
            _libraryColorPicker.ColorPicked += LibraryColorPicked;
            SetThemeInherited(Startup.ApplicationSettings.Theme.UiStyle);
            return this;
        }

        private void LibraryColorPicked(Guid mappedColorId)
        {
            // The library gives only an id; ColorManager resolves it to an RGB, and the colour
            // then takes the same path as a manual pick.
            Shared.Models.Internal.Colors.RGB temp =
                AppManagers.Singleton<ColorManager>.Instance.GetSectionElementColorFromId(mappedColorId);
            ColorPicked(temp.ToUnityColor());
        }

        private void ColorPicked(Color color)
        {
            _colorPreview.color = color;
            OnColorSelected?.Invoke(color);
        }

        // ReSharper disable once MemberCanBePrivate.Global
        public void SetColor(Color color)
        {
            // The listener is detached while CurrentColor is assigned, so any change notice from
            // that assignment never reaches ColorPicked or OnColorSelected. RemoveAllListeners
            // also drops every other listener on the picker.
            _colorPicker.onValueChanged.RemoveAllListeners();
            _colorPreview.color = color;
            _colorPicker.CurrentColor = color;
            _colorPicker.onValueChanged.AddListener(ColorPicked);
        }

        public void SetUseAlpha(bool useAlpha)
        {
            // With useAlpha off, a colour with alpha 0.5 becomes alpha 1. With it on, the existing
            // alpha is kept.
            _colorPicker.CurrentColor = _colorPicker.CurrentColor.Alpha(useAlpha ? _colorPicker.CurrentColor.a : 1f);
            _colorPicker.AlphaSlider.gameObject.SetActive(useAlpha);
        }

        private void SetTabButtonState(Button button)
        {
            // Markers are updated for any button name. A name that matches neither case below
            // leaves both panels as they were.
            ToggleColorPickerVisibility(button.name);
            switch (button.name)
            {
                case var name when name == "Case1TabButton":
                    _colorPicker.transform.gameObject.SetActive(true);
                    _libraryColorPicker.transform.gameObject.SetActive(false);
                    break;
                case var name when name == "Case2TabButton":
                    _libraryColorPicker.transform.gameObject.SetActive(true);
                    _colorPicker.transform.gameObject.SetActive(false);
                    break;
                default:
                    break;
            }
        }

        private void ToggleColorPickerVisibility(string buttonName)
        {
            foreach (Button button in _tabButton)
            {
                // The first child of each tab acts as its selection marker, so only the clicked
                // tab's marker stays visible.
                button.transform.GetChild(0).gameObject.SetActive(button.name == buttonName);
            }
        }

        protected override void SetThemeInherited(IUiStyle style)
        {
            foreach (Button button in _tabButton)
            {
                button.StyleButton(style, SelectableStyle.Standard);
                // Marker images take the theme's active colour, so they depend on the child layout
                // used at 180.
                button.transform.GetChild(0).gameObject.GetComponent<Image>().color = style.UiActivePrimary;
            }
        }
    }
}
