/*
 * Switches between tabs set up in the inspector, each pairing a Button with an optional content
 * RectTransform. Start wires each button to call SetTab one frame after a click, then applies the
 * current index. SetTab shows only the selected tab's content, restyles the buttons as selected or
 * default through SetTheme with the last stored style, and raises OnTabChanged with the new index.
 */
using System;
using System.Linq;
using Dorvorio.Core.Util;
using Dorvorio.Pres.Input;
using Dorvorio.Pres.MonoBehaviours.UI.Components.Styling;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Pres.Utils.Collections;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Components
{
    public class TabsController : MonoBehaviour
    {
        [SerializeField] private Tab[] _tabs;

        /// <summary>
        /// Defaults to 0, so Start shows the first tab unless SetTab ran earlier.
        /// </summary>
        private int _tabIndex;
        
        public Action<int> OnTabChanged;
        [SerializeField] private Image _border;

        public Tab[] Tabs => _tabs;

        [UsedImplicitly]
        private void Start()
        {
            for (var i = 0; i < _tabs.Length; i++)
            {
                Tab tab = _tabs[i];
                // Copied on each iteration so that each listener captures its own index instead of
                // the shared loop variable.
                int index = i;
                tab.Button.onClick.AddListener(() =>
                {
                    InputHandler.Instance.CallNextFrame(() => SetTab(index));
                });
            }

            SetTab(_tabIndex);
        }

        public void InitTabs(string[] tabs)
        {
            InitTabs(tabs.Select(t => new IconLabelPair(t, null)).ToArray());
        }

        public void InitTabs(IconLabelPair[] tabs)
        {
        }

        private IUiStyle _style;
        
        public void SetTheme(IUiStyle style)
        {
            _style = style;
            for (var i = 0; i < _tabs.Length; i++)
            {
                bool isSelected = _tabIndex == i;
                Button button = _tabs[i].Button;
                button.SetSelectableColors(isSelected ? SelectableStyle.Selected : SelectableStyle.Default);
                // Expects every tab button to carry a MultiGraphicsColorTintSelectable component.
                button.GetComponent<MultiGraphicsColorTintSelectable>().ForceRefreshColors(tryTween: true);
            }
            _border.StyleBorder(style);
        }

        public void SetTab(int index)
        {
            // The index is not range-checked; a value outside 0..Length-1 hides every content and
            // marks no button as selected.
            _tabIndex = index;

            if (_tabs.Length == 0)
            {
                return;
            }
            
            // Toggle active mainly for performance
            for (var i = 0; i < _tabs.Length; i++)
            {
                Tab tab = _tabs[i];
                if (tab.Content != null)
                {
                    tab.Content.gameObject.SetActive(index == i);
                }
            }
            
            // Reapplies the last style given to SetTheme so that the button colours follow the new
            // selection.
            SetTheme(_style);
            OnTabChanged?.Invoke(index);
        }

        public void SetTabInteractible(int tabIndex, bool interactible)
        {
            _tabs[tabIndex].Button.interactable = interactible;
        }

        [Serializable]
        public struct Tab
        {
            public Button Button;
            public RectTransform Content;
        }
    }
}
