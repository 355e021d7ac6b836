using System;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.MonoBehaviours.UI.Components.ListSelectionInput;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using JetBrains.Annotations;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Modals.Presentations
{
    /// <summary>
    /// One image fit choice: a screen-shaped preview of the slide image placed the way the fit
    /// places it, under the fit's name.
    /// </summary>
    public class SlideImageFitItem : MonoBehaviour, IListItemSelectable
    {
        [SerializeField] private Button _button;
        [SerializeField] private TMP_Text _label;
        [SerializeField] private Image _screenBackground;
        [SerializeField] private Image _selectedIndicator;

        /// <summary>
        /// The preview of the screen, sized to the screen's aspect ratio by the modal.
        /// </summary>
        public RectTransform Screen;

        /// <summary>
        /// Holds the image; the padding choice keeps a margin around it.
        /// </summary>
        public RectTransform MarginContainer;

        public ImageFitter Image;

        private RectTransform _rectTr;
        public RectTransform RectTr => _rectTr ?? (_rectTr = GetComponent<RectTransform>());
        public Action OnClicked { get; set; }

        [UsedImplicitly]
        private void Start()
        {
            _button.onClick.AddListener(() => OnClicked?.Invoke());
        }

        /// <summary>
        /// Fill covers the screen and may crop the image; Fit and Padding show all of it.
        /// </summary>
        public SlideImageFitItem Init(ImageFitSetting fit)
        {
            _label.text = fit.ToString();
            Image.AspectMode = fit == ImageFitSetting.Fill
                ? AspectRatioFitter.AspectMode.EnvelopeParent
                : AspectRatioFitter.AspectMode.FitInParent;
            return this;
        }

        public void SetSelectedVisuals(bool isSelected) => _selectedIndicator.enabled = isSelected;

        public void SetTheme(IUiStyle style)
        {
            _label.StyleText();
            _screenBackground.color = style.UiDark;
            _selectedIndicator.color = style.UiActivePrimary;
        }
    }
}
