/*
 * Shows a change log entry's version as a header-styled label and restyles it whenever the app
 * theme changes. Init subscribes to theme changes and styles the label at once, and OnDestroy
 * removes the handler.
 */
using System;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Startup;
using TormeNia.Updater.Scripts.Core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Modals
{
    public class ChangeLogVersionButtonPrefab : MonoBehaviour
    {
        [SerializeField] private TMP_Text _changeLogVersionText;

        [SerializeField] private Button _jumpToVersionButton;

        public void Init(ChangeLogItem item)
        {
            // Only the version is shown here; the date and comment go to the matching
            // ChangeLogItemPrefab.
            _changeLogVersionText.text = $"{item.Version}";

            // Restyles on every theme change. Each button holds at most one theme handler, removed
            // again in OnDestroy.
            ApplicationSettings.OnSetTheme -= OnThemeSet;
            ApplicationSettings.OnSetTheme += OnThemeSet;
            SetTheme();
        }

        private void OnThemeSet(ITheme theme) => SetTheme();

        private void OnDestroy()
        {
            ApplicationSettings.OnSetTheme -= OnThemeSet;
        }

        public void SetTheme()
        {
            _changeLogVersionText.StyleText(TextType.Header3);
            // Set after StyleText so the theme's main font color wins over any color StyleText
            // applied.
            _changeLogVersionText.color = ApplicationSettings.Theme.UiStyle.UiMainFontColor;
        }
    }
}
