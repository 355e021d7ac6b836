/*
 * Fills a scroll view with one HierarchyListItem per hierarchy group and keeps the content layout
 * in step as groups expand or collapse.
 */
using System.Collections.Generic;
using Dorvorio.Pres.Input;
using Dorvorio.Pres.Managers;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Pres.Utils.Collections;
using Dorvorio.Startup;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Modals.DataModals.ColorEditor.HierarchyView {
    public class HierarchyView : MonoBehaviour {
        [SerializeField] private HierarchyListItem _listItemPrefab;
        public ScrollRect _hierarchyLayout;
        public List<HierarchyListItem> HierarchyListItems = new List<HierarchyListItem>();
        [SerializeField] private Image _hierarchyViewBg;

        /// <summary>
        /// Clears first, so each call replaces the previous groups; keys become group labels and
        /// values become their children.
        /// </summary>
        public void Init(Dictionary<string, List<string>> hierarchyElements) {
            Clear();

            foreach (var item in hierarchyElements) {
                var listItem = Instantiate(_listItemPrefab, _hierarchyLayout.content);
                listItem.Init(item.Key, item.Value);
                listItem.hierarchyLayoutUpdated += EnsureLayoutHeight;
                HierarchyListItems.Add(listItem);
            }
            
            SetTheme(ApplicationSettings.Theme.UiStyle);
        }

        public void SetTheme(IUiStyle style) {
            _hierarchyLayout.StyleScrollRect(style);
            _hierarchyViewBg.color = style.UiLight;
        }

        /// <summary>
        /// Waits one frame through InputHandler, then forces the content's layout to rebuild so the
        /// scroll height follows the shown or hidden children.
        /// </summary>
        void EnsureLayoutHeight() {
            InputHandler.Instance.CallNextFrame(() => {
                LayoutRebuilder.ForceRebuildLayoutImmediate(_hierarchyLayout.content);
            });
        }
        public void Clear() {
            // Destroys every child of the content, including any not tracked in
            // HierarchyListItems.
            foreach (Transform child in _hierarchyLayout.content) {
                Destroy(child.gameObject);
            }
            // Unity destroys the objects at the end of the frame, so they still exist while Init
            // adds new items right after.
            HierarchyListItems.Clear();
        }
        
        
    }
}
