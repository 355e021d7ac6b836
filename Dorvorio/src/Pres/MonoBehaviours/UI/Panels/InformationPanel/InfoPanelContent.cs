/*
 * Fills an info panel for one map object or one standalone view, and keeps each tab button paired
 * with its content in _tabs. For a map object, Init first shows "Loading..." with the tag sidebar
 * and only an attachments tab. SetView then inserts the view's tabs before that tab, or SetFailed
 * changes the message. ShowTab shows one content and disables that content's button. Clear
 * disposes the view and the attachments so the panel can be reused.
 */
using System.Collections.Generic;
using Dorvorio.Pres.MapObjects;
using Dorvorio.Pres.MonoBehaviours.UI.Panels.InformationPanel.Attachments;
using Dorvorio.Pres.MonoBehaviours.UI.Panels.InformationPanel.Views;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Panels.InformationPanel
{
    /// <summary>
    /// What an info panel shows of one map object: its name, one tab per tab of its stored info
    /// panel view, an attachments tab last, and the side strip with its tags.
    /// </summary>
    public class InfoPanelContent : MonoBehaviour
    {
        [SerializeField] private TMP_Text _nameText;
        [SerializeField] private TMP_Text _messageText;
        [SerializeField] private RectTransform _tabButtonsContainer;
        [SerializeField] private Button _tabButtonPrefab;
        [SerializeField] private RectTransform _tabContainer;
        [SerializeField] private MapObjectAttachmentsUi _attachments;
        [SerializeField] private InfoPanelSidebarUi _sidebar;

        /// <summary>
        /// The list order is the order of the buttons. After a map object Init, the attachments tab
        /// is always the last entry, and SetView depends on that.
        /// </summary>
        private readonly List<(Button Button, RectTransform Content)> _tabs = new List<(Button, RectTransform)>();
        private IInfoPanelView _view;
        /// <summary>
        /// The index is remembered so that SetTheme can restore the same tab.
        /// </summary>
        private int _activeTab;

        public void Init(MapObject mapObject)
        {
            _nameText.text = mapObject.Name;
            _messageText.text = "Loading...";
            _sidebar.Init().RefreshTags(mapObject);
            _attachments.InitBase(mapObject.DataType);
            _attachments.InitMapObject(mapObject);
            // Until SetView runs, attachments is the only tab, so ShowTab(0) shows it.
            AddTab("Attachments", _attachments.RectTr());
            ShowTab(0);
        }

        /// <summary>
        /// A view that belongs to no map object (a custom pin's): its tabs only, without tags and
        /// attachments.
        /// </summary>
        public void Init(IInfoPanelView view)
        {
            _nameText.text = view.Name;
            _sidebar.gameObject.SetActive(false);
            _attachments.gameObject.SetActive(false);
            _view = view;
            // The view is already available, so the loading message is never needed here.
            _messageText.gameObject.SetActive(false);
            AddViewTabs(view);
            ShowTab(0);
        }

        /// <summary>
        /// The view's tabs go before the attachments tab, and the first of them is shown.
        /// </summary>
        public void SetView(IInfoPanelView view)
        {
            _view = view;
            _messageText.gameObject.SetActive(false);
            // This expects Init(MapObject) to have run, which leaves the attachments tab as the
            // last entry. That tab is taken out so the view's tabs are added ahead of it.
            var attachmentsTab = _tabs[_tabs.Count - 1];
            _tabs.RemoveAt(_tabs.Count - 1);
            AddViewTabs(view);
            _tabs.Add(attachmentsTab);
            // New buttons are instantiated at the end of the container, so the attachments button
            // is moved after them to match the order in _tabs.
            attachmentsTab.Button.transform.SetAsLastSibling();
            // Index 0 is now the view's first tab. If the view has no tabs, index 0 is still the
            // attachments tab.
            ShowTab(0);
        }

        public void SetFailed()
        {
            // Only the message changes; the attachments tab stays usable.
            _messageText.text = "No information found";
        }

        private void AddViewTabs(IInfoPanelView view)
        {
            foreach (var tab in view.Tabs)
            {
                var content = tab.GetContent();
                // Passing false makes the content keep its local layout values under the new
                // parent instead of its world position. Stretch then fills the container.
                content.SetParent(_tabContainer, false);
                content.Stretch();
                AddTab(tab.Name, content);
            }
        }

        private void AddTab(string tabName, RectTransform content)
        {
            var button = Instantiate(_tabButtonPrefab, _tabButtonsContainer);
            button.GetComponentInChildren<TMP_Text>().text = tabName;
            // The index is looked up when the button is clicked, not captured when it is created,
            // because SetView reorders _tabs. The attachments button starts at index 0 and later
            // moves to the end.
            button.onClick.AddListener(() => ShowTab(_tabs.FindIndex(t => t.Button == button)));
            _tabs.Add((button, content));
        }

        private void ShowTab(int index)
        {
            _activeTab = index;
            for (var i = 0; i < _tabs.Count; i++)
            {
                _tabs[i].Content.gameObject.SetActive(i == index);
                // Disabling the active tab's button marks it as the current tab and makes clicking
                // it again do nothing.
                _tabs[i].Button.interactable = i != index;
            }
        }

        public void SetTheme(IUiStyle style)
        {
            _nameText.StyleText(TextType.Menu);
            _messageText.StyleText();
            _sidebar.SetTheme(style);
            _attachments.SetTheme(style);
            foreach (var tab in _tabs)
            {
                tab.Button.StyleButton(style);
            }

            // This reapplies the active and inactive state to the buttons that were just restyled.
            ShowTab(_activeTab);
        }

        public void Clear()
        {
            _attachments.Clear();
            // _view stays null after Init(MapObject) until SetView runs, so it is disposed only if
            // present.
            _view?.Dispose();
            _view = null;
        }
    }
}
