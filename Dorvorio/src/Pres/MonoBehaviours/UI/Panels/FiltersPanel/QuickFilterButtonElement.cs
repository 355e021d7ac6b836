/*
 * A header and a button that asks the content manager to check filter status on each click while
 * the element is enabled. Init sets both texts and applies the current application theme, and
 * SetTheme can be called again later with another style.
 */
using Dorvorio.Pres.Utils;
using JetBrains.Annotations;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Dorvorio.Pres.Theme;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Startup;

namespace Dorvorio.Pres.MonoBehaviours.UI.Panels.FiltersPanel
{
    public class QuickFilterButtonElement : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _header;
        [SerializeField] private Button _button;

        public void Init(string headerText, string buttonText)
        {
            _header.text = headerText;
            // The button text is a legacy UI Text found among the button's children, unlike the
            // TextMeshPro header; GetComponentInChildren returns the first one found.
            _button.GetComponentInChildren<Text>().text = buttonText;

            SetTheme(ApplicationSettings.Theme.UiStyle);
        }
        
        public void SetTheme(IUiStyle style)
        {
            // The header size is fixed at 12 whatever the style; only the font and colour come
            // from it.
            _header.font = style.MediumUiFontTmp;
            _header.fontSize = 12f;
            _header.color = style.UiMainFontColor;
            
            _button.SetSelectableColors(SelectableStyle.Standard);
            _button.SetButtonSprite();
            _button.SetSelectableFontFromTheme(style);
            _button.SetSelectableFontColor(style.UiMainFontColor);
        }

        #region Unity events

        /// <summary>
        /// Adds the listener on enable; OnDisable removes it again, so each click makes one
        /// CheckFilterStatus call.
        /// </summary>
        [UsedImplicitly]
        void OnEnable()
        {
            _button.onClick.AddListener(Singleton<ContentManager>.Instance.CheckFilterStatus);
        }

        [UsedImplicitly]
        void OnDisable()
        {
            // Delegate removal matches on target and method, so this detaches the listener only if
            // the singleton instance is the same one OnEnable used.
            _button.onClick.RemoveListener(Singleton<ContentManager>.Instance.CheckFilterStatus);
        }
        #endregion
    }
}
