/*
 * A list row with an optional icon, a label, a background and an active indicator; selection is
 * shown only by toggling the indicator. Init sets the icon and text, hides the icon and narrows
 * the label margin when no sprite is given, clears the indicator and applies the theme. Button
 * clicks are forwarded through OnClicked, which the owning list assigns and clears.
 */
using System;
using Dorvorio.Core.Util;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Startup;
using JetBrains.Annotations;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Components.ListSelectionInput
{
    public class IconTextItem : MonoBehaviour, IListItemSelectable
    {
        [SerializeField] private Image _icon;

        [SerializeField] private TMP_Text _label;
        [SerializeField] private Image _bg;

        [SerializeField, Space] private Button _button;

        [SerializeField] private Image _activeIndicator;


        private RectTransform _rectTr;
        public RectTransform RectTr => _rectTr ?? (_rectTr = gameObject.GetComponent<RectTransform>());


        public Action OnClicked { get; set; }

        /// <summary>
        /// Write-only: disabling the button also hides the indicator, but enabling does not restore
        /// it, and a later SetSelectedVisuals call can show it again.
        /// </summary>
        public bool Interactible
        {
            set
            {
                _button.enabled = value;
                if (!value)
                {
                    _activeIndicator.gameObject.SetActive(false);
                }
            }
        }

        [UsedImplicitly]
        private void Start()
        {
            // The listener is added once and calls whatever OnClicked holds at click time.
            _button.onClick.AddListener(() => { OnClicked?.Invoke(); });
        }

        public IconTextItem Init(IconLabelPair content)
        {
            return Init(content.Icon, content.Label);
        }

        public IconTextItem Init(Sprite icon, string label)
        {
            _icon.sprite = icon;
            _label.text = label;

            var iconExists = icon != null;
            _icon.gameObject.SetActive(iconExists);
            // TextMeshPro margins are left, top, right and bottom, so the left margin is 16 with
            // an icon and 4 without one.
            _label.margin = new Vector4(iconExists ? 16 : 4, 0, 4, 0);

            // Clears any indicator left over from an earlier use of a pooled row.
            SetSelectedVisuals(false);
            SetTheme(ApplicationSettings.Theme.UiStyle);
            return this;
        }

        public string GetLabelText() => _label.text;

        public void SetTheme(IUiStyle style)
        {
            _icon.color = style.IconColor;
            ComponentStyling.StyleText(_label, TextType.SmallLabel);
            // The background and indicator colors are set to half alpha.
            _bg.color = style.Button.Alpha(0.5f);
            _activeIndicator.color = style.UiActivePrimary.Alpha(0.5f);
        }



        public void SetSelectedVisuals(bool isSelected)
        {
            // Only the indicator reflects selection; the label and background stay unchanged.
            _activeIndicator.gameObject.SetActive(isSelected);
        }
    }
}
