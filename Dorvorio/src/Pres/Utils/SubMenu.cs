using System;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using UnityEngine;

namespace Dorvorio.Pres.Utils
{
    /// <summary>
    /// A menu row that opens a popup beside it. The popup is fetched through the getter when the
    /// row is set up, and onShow fills it each time the row opens it.
    /// </summary>
    public class SubMenu : IMenuRow
    {
        private readonly Func<PopupPanel> _getPopup;
        private readonly Action<PopupPanel> _onShow;

        public MenuRowType RowType => MenuRowType.SubMenu;
        public string Label { get; }
        public Sprite Icon { get; }

        public SubMenu(string name, Sprite icon, Func<PopupPanel> getPopup, Action<PopupPanel> onShow)
        {
            Label = name;
            Icon = icon;
            _getPopup = getPopup;
            _onShow = onShow;
        }

        /// <summary>
        /// A sub menu that shows the given rows in an options popup of its own, taken from the
        /// popups container's pool the first time it is needed.
        /// </summary>
        public static SubMenu OptionsPopup(string name, params IMenuRow[] rows)
        {
            MonoBehaviours.UI.Popups.OptionsPopup popup = null;
            return new SubMenu(name, null,
                () => popup ??= UiManager.Instance.Canvases.MainCanvas.PopupsContainer.GetPooledOptionsPopup(),
                p => ((MonoBehaviours.UI.Popups.OptionsPopup) p).Init(rows, p.PreferredAlignment));
        }

        public PopupPanel GetSubMenuPopupPanel() => _getPopup();

        public void OnShowSubMenu(PopupPanel popup) => _onShow?.Invoke(popup);
    }
}
