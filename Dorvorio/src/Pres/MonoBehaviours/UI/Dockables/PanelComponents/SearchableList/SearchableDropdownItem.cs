/*
 * Provides a single clickable row for the dropdown table, plus IndexItem, a pair of text and index
 * that can initialize one. Init reads the label from the first child, stores the row index and
 * rebinds the button so that a click calls OnClicked with that index. Init also subscribes to
 * theme changes and applies the current theme, and the subscription is removed when the row is
 * destroyed.
 */
using Dorvorio.Core.Managers;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.MonoBehaviours.UI.Utility;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Startup;
using JetBrains.Annotations;
using Sirenix.OdinInspector;
using Sirenix.Utilities;
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Dockables.PanelComponents.SearchableList
{
    public class SearchableDropdownItem : TableViewRow<IndexItem>
    {
        public TextMeshProUGUI Text { get; private set; }
        private Button Button => GetComponent<Button>();
        public int Index { get; private set; }

        public Action<int> OnClicked;

        public override void Init(IndexItem item) => Init(item.Text, item.Index);

        public void Init(string text, int index)
        {
            // The label must be the first child and carry a TextMeshProUGUI.
            Text = transform.GetChild(0).GetComponent<TextMeshProUGUI>();
            Text.text = text;
            Index = index;

            // Previous listeners are removed first, so a reused row reports only its newest index.
            Button.onClick.RemoveAllListeners();
            Button.onClick.AddListener(() => OnClicked?.Invoke(Index));

            Action<Theme.ITheme> setThemeAction = theme => SetTheme(theme.UiStyle);
            ApplicationSettings.OnSetTheme += setThemeAction;
            _onDestroying += () => ApplicationSettings.OnSetTheme -= setThemeAction;

            SetTheme(ApplicationSettings.Theme.UiStyle);
        }

        public override void SetTheme(IUiStyle style)
        {
            Text.StyleText();

            // Colors the button with the theme's dark, light and medium UI colors.
            Button.SetSelectableColorsCustom(style.UiDark, style.UiLight, style.UiMedium, true);
        }

        private Action _onDestroying;

        [UsedImplicitly]
        private void OnDestroy() => _onDestroying?.Invoke();
    }

    public class IndexItem
    {
        public readonly string Text;
        public readonly int Index;

        public IndexItem(string text, int index)
        {
            Text = text;
            Index = index;
        }
    }
}
