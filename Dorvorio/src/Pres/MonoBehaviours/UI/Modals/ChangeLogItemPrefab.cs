/*
 * Displays one change log entry, with its version and release date on one line and its comment
 * below, and keeps both texts styled to the app theme. Init fills the texts, subscribes to theme
 * changes and styles at once; OnDestroy drops the subscription.
 */
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Startup;
using TormeNia.Updater.Scripts.Core;
using TMPro;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.UI.Modals
{
    public class ChangeLogItemPrefab : MonoBehaviour
    {
        [SerializeField] private TMP_Text _changeLogVersionText;

        [SerializeField] private TMP_Text _changeLogText;

        public void Init(ChangeLogItem item)
        {
            // ToShortDateString follows the current culture's short date pattern, so this header
            // differs by locale.
            _changeLogVersionText.text = $"{item.Version} Release date: {item.Date.ToShortDateString()}";
            _changeLogText.text = item.Comment;

            // Restyles this entry whenever the app theme changes. Each entry holds at most one
            // theme handler, removed again in OnDestroy.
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
            _changeLogText.StyleText(TextType.Menu);
            _changeLogVersionText.StyleText(TextType.Regular);

            // Colors are assigned after StyleText, so any color StyleText set is replaced by the
            // theme's main font color.
            _changeLogVersionText.color = ApplicationSettings.Theme.UiStyle.UiMainFontColor;
            _changeLogText.color = ApplicationSettings.Theme.UiStyle.UiMainFontColor;
        }
    }
}
