/*
 * Switches the app between two themes with a toggle and slides a highlight behind the chosen
 * label. Init reads the current theme index, sets the toggle, subscribes SwitchTheme, and applies
 * the theme once. SwitchTheme builds a theme from MainSceneInit's Themes array, with slot 0 for
 * dark and slot 1 for light, and activates it. SetTheme colours the labels so the selected mode's
 * label gets the active font colour.
 */
using DG.Tweening;
using Dorvorio.Pres.Theme;
using Dorvorio.Startup;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Panels.Taskbars
{
    public class ThemeTogglePrefab : MonoBehaviour
    {
        [SerializeField] private Toggle _switchThemeButton;
        [SerializeField] private TMP_Text _lightLabel;
        [SerializeField] private TMP_Text _darkLabel;
        [SerializeField] private TMP_Text _slashLabel;
        [SerializeField] private Image _selectedBg;

        private bool _isDarkMode;

        public void Init()
        {
            // Index 0 means dark and 1 means light; any other index leaves _isDarkMode unchanged.
            if (ApplicationSettings.Theme.Index == 0)
            {
                _isDarkMode = true;
            }
            else if (ApplicationSettings.Theme.Index == 1)
            {
                _isDarkMode = false;
            }

            // isOn is set before the listener is added, so this assignment does not call
            // SwitchTheme; the explicit call below applies the theme and places the highlight
            // whether or not the toggle changed.
            _switchThemeButton.isOn = _isDarkMode;
            _switchThemeButton.onValueChanged.AddListener(SwitchTheme);
            SwitchTheme(_isDarkMode);
        }

         public void SetTheme(IUiStyle style)
        {
            // In dark mode the dark label is highlighted with the active colour and the light
            // label uses the main colour; in light mode the roles swap.
            if (_isDarkMode)
            {
                _lightLabel.color = style.UiMainFontColor;
                _darkLabel.color = style.UiActiveFontColor;
            }
            else
            {
                _lightLabel.color = style.UiActiveFontColor;
                _darkLabel.color = style.UiMainFontColor;
            }

            _slashLabel.color = style.UiMainFontColor;
            _selectedBg.color = style.UiActivePrimary;
        }

        private void SwitchTheme(bool dark)
        {
            _isDarkMode = dark;

            if (dark)
            {
                // The highlight slides to x -23.6 for dark and +23.6 for light over 0.2s.
                _selectedBg.rectTransform.DOAnchorPosX(-23.6f, 0.2f);
                // MainSceneInit is looked up on every switch; the index passed matches the Themes
                // slot used.
                ApplicationSettings.ActivateTheme(new ThemeFromScriptableObject(FindObjectOfType<MainSceneInit>().Themes[0], 0));
            }
            else
            {
                _selectedBg.rectTransform.DOAnchorPosX(23.6f, 0.2f);
                ApplicationSettings.ActivateTheme(new ThemeFromScriptableObject(FindObjectOfType<MainSceneInit>().Themes[1], 1));
            }
        }
    }
}
