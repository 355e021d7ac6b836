using System;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Startup;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Panels.SettingsPanels
{
    /// <summary>
    /// One attribute a layer can be coloured by, shown with the first and last colour of its colour
    /// section. One item at a time is the active (highlighted) one; the licensee item also opens
    /// the parameter choice.
    /// </summary>
    public class AttributeItem : MonoBehaviour
    {
        [SerializeField] private Button _button;
        [SerializeField] private TMP_Text _label;
        [SerializeField] private Image _fromColor;
        [SerializeField] private Image _toColor;
        [SerializeField] private Image _activeIndicator;
        [SerializeField] private ClickHandler _paramTrigger;

        private static AttributeItem _activeItem;

        /// <summary>
        /// The highlighted item; setting it moves the highlight.
        /// </summary>
        public static AttributeItem ActiveItem
        {
            get => _activeItem;
            set
            {
                if (_activeItem != null) _activeItem._activeIndicator.gameObject.SetActive(false);
                _activeItem = value;
                if (_activeItem != null) _activeItem._activeIndicator.gameObject.SetActive(true);
            }
        }

        public Action OnClick;
        public ClickHandler ParamTrigger => _paramTrigger;

        private bool _baseInited;

        public AttributeItem Init(string attributeName, Color from, Color to, bool isActive, bool hasParams)
        {
            if (!_baseInited)
            {
                _baseInited = true;
                _button.onClick.AddListener(() =>
                {
                    ActiveItem = this;
                    OnClick?.Invoke();
                });
            }

            gameObject.SetActive(true);
            OnClick = null;
            _label.text = attributeName;
            _fromColor.color = from;
            _toColor.color = to;
            _paramTrigger.gameObject.SetActive(hasParams);
            _activeIndicator.gameObject.SetActive(false);
            if (isActive) ActiveItem = this;
            SetTheme(ApplicationSettings.Theme.UiStyle);
            return this;
        }

        public void SetTheme(IUiStyle style)
        {
            _label.StyleText();
            _activeIndicator.color = style.UiActivePrimary;
        }
    }
}
