/*
 * Sets up the collapsible settings area of the loading screen. Init hides the area and its faded
 * background, wires the toggle and the delete button, then applies the current theme. The toggle
 * drives only the background fade through SetVisible, while the settings object itself is shown or
 * hidden by OpenCloseSettings. Disable closes the area and locks the toggle. Deleting stored
 * settings can be done once, because the button is then made non-interactable.
 */
using DG.Tweening;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Startup;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Canvases
{
    public class LoadingSettingsUi : MonoBehaviour
    {
        [SerializeField] private Toggle OpenCloseSettingsToggle = null;
        [SerializeField] private Transform SettingsTransform = null;
        [SerializeField] private FadeableElement SettingsTransformBg = null;
        [SerializeField] private Button DeleteStoredSettingsBtn = null;
        [SerializeField] TMP_Text[] Text = null;

        public void Init()
        {
            SettingsTransform.gameObject.SetActive(false);
            // isOn is set before the listener is added, so no change event raised here reaches the
            // background. HideImmediate below then puts the background in a known hidden state.
            OpenCloseSettingsToggle.isOn = false;
            OpenCloseSettingsToggle.onValueChanged.AddListener(SettingsTransformBg.SetVisible);
            DeleteStoredSettingsBtn.onClick.AddListener(DeleteSavedDataSettings);
            
            SettingsTransformBg.HideImmediate();

            SetTheme(ApplicationSettings.Theme.UiStyle);
        }

        private void SetTheme(IUiStyle style)
        {
            OpenCloseSettingsToggle.targetGraphic.GetComponent<Image>().sprite = style.UiIcons.SettingsPrimary;
            OpenCloseSettingsToggle.targetGraphic.GetComponent<Image>().color = style.UiActivePrimary;
            SettingsTransformBg.GetComponent<Image>().color = style.UiMedium;
            
            DeleteStoredSettingsBtn.StyleSelectable(style, DropdownStyle.Regular);
            DeleteStoredSettingsBtn.SetTintedSelectableColor(style.UiRed);
            
            foreach (var t in Text)
            {
                ComponentStyling.StyleText(t, TextType.Regular);
            }
        }

        public void Disable()
        {
            OpenCloseSettings(false);
            // If the toggle was on, clearing it raises onValueChanged, which fades the background
            // out through SetVisible(false).
            OpenCloseSettingsToggle.isOn = false;
            OpenCloseSettingsToggle.interactable = false;
        }

        public void OpenCloseSettings(bool open)
        {
            SettingsTransform.gameObject.SetActive(open);
        }

        public void DeleteSavedDataSettings()
        {
            IO.ApplicationSettings.ManageSettings.DeleteAllLocallyStoredSettings();
            // The in-memory copy is cleared as well, so it no longer holds the deleted data-source
            // settings.
            ApplicationSettings.UserSettings.LoadedDataSourcesSettings = null;
            DeleteStoredSettingsBtn.interactable = false;
        }
    }
}
