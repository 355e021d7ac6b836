using System;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Dockables
{
    /// <summary>
    /// The small button row shown beside a hovered UiWidget: drag handle, lock toggle, settings and
    /// close. The widget places it and wires the drag and close buttons.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class UiWidgetController : MonoBehaviour
    {
        [SerializeField] private Button _dragButton;
        [SerializeField] private Toggle _lockToggle;
        [SerializeField] private Button _settingsButton;
        [SerializeField] private Button _closeButton;

        private RectTransform _rectTr;
        private FadeableElement _fader;
        private bool _isInitialized;

        public Action<bool> OnLockedChange;

        public Button DragButton => _dragButton;
        public Button CloseButton => _closeButton;
        public bool HasSettings { get; set; }
        public bool IsLocked => _lockToggle.isOn;

        public RectTransform RectTr => _rectTr ??= GetComponent<RectTransform>();
        private FadeableElement Fader => _fader ??= gameObject.EnsureComponent<FadeableElement>();

        private void Init()
        {
            if (_isInitialized) return;
            _isInitialized = true;
            _lockToggle.onValueChanged.AddListener(locked => OnLockedChange?.Invoke(locked));
        }

        public void RefreshSettingsButton()
        {
            Init();
            _settingsButton.gameObject.SetActive(HasSettings);
        }

        /// <summary>
        /// withoutNotify sets the toggle without raising OnLockedChange, as when stored preferences
        /// are applied.
        /// </summary>
        public void SetLocked(bool locked, bool withoutNotify = false)
        {
            Init();
            if (withoutNotify) _lockToggle.SetIsOnWithoutNotify(locked);
            else _lockToggle.isOn = locked;
        }

        /// <summary>
        /// Showing activates the row again, which closing its widget deactivates.
        /// </summary>
        public void SetVisible(bool visible)
        {
            if (visible) gameObject.SetActive(true);
            Fader.SetVisible(visible);
        }

        public void SetTheme(IUiStyle style)
        {
            _dragButton.SetSelectableColors(SelectableStyle.Icon);
            _lockToggle.SetSelectableColors(SelectableStyle.Icon);
            _settingsButton.SetSelectableColors(SelectableStyle.Icon);
            _closeButton.SetSelectableColors(SelectableStyle.Icon);
        }
    }
}
