using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Core.Util;
using Dorvorio.Core.Watchables;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.MonoBehaviours.UI.Popups;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using TMPro;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.UI.Panels.Taskbars
{
    /// <summary>
    /// One group of the menu bar ("File", "Edit" …): a label that opens, or closes, a dropdown of
    /// its rows below it. The object is named after the group so the bar can find it by title.
    /// </summary>
    public class MenuBarButtonPrefab : MonoBehaviour
    {
        [SerializeField] private ClickHandler _clickHandler;
        [SerializeField] private TMP_Text _label;

        public readonly BoolWatchable GroupIsOpen = new BoolWatchable();

        private OptionsPopup _popup;

        public void Init(string text, IMenuRow[] rows)
        {
            gameObject.name = text;
            _label.text = text;

            _popup = UiManager.Instance.Canvases.MainCanvas.PopupsContainer.GetPooledOptionsPopup();
            _popup.AddTrigger(_clickHandler, () => _popup.Init(rows, Alignment.Bottom));
            _popup.WIsVisible.OnChanged += visible => GroupIsOpen.Value = visible && _popup.CurrentUser == gameObject;
        }

        public void SetTheme(IUiStyle style)
        {
            _label.StyleText(TextType.Menu);
        }
    }
}
