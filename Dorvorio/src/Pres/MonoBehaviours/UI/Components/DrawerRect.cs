/*
 * Builds a collapsible panel from a header and a content RectTransform. Init, or AutoInit for
 * drawers set up in the scene, ensures a header, wires its button to ToggleOpenManually once,
 * moves the content under the drawer and applies the current open state without animation. SetOpen
 * then updates IsOpen, the header, the content's active state and the height. SetHeight pins the
 * content under the header, rebuilds its layout, adds the padding and either tweens the size or
 * sets it at once, copying it into a LayoutElement so parent layouts follow.
 */
using System;
using DG.Tweening;
using Dorvorio.Core.Watchables;
using Dorvorio.Pres.MonoBehaviours.UI.Components.Layouts;
using Dorvorio.Pres.MonoBehaviours.UI.Utility;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Components
{
    /// <summary>
    /// A collapsible section: a header whose button opens and closes the content below it. The
    /// drawer sets its own height (and its LayoutElement's) to the header, plus the padded content
    /// while open. A drawer made in code gets a header built in code.
    /// </summary>
    public class DrawerRect : MonoBehaviour
    {
        private const float HeaderHeight = 24f;
        private const float TweenDuration = 0.2f;

        [SerializeField] protected string _drawerName;
        [SerializeField] private Sprite _drawerIcon;
        [SerializeField] private DrawerRectHeader _header;
        [SerializeField] private RectTransform _content;

        private RectTransform _rectTr;
        private LayoutElement _layoutElement;
        /// <summary>
        /// Keeps the button listener from being added again when Init runs more than once.
        /// </summary>
        private bool _toggleWired;
        /// <summary>
        /// Kept so a new height change or destruction can kill a running tween.
        /// </summary>
        private Tween _heightTween;

        public RectTransform RectTr => _rectTr ? _rectTr : _rectTr = GetComponent<RectTransform>();
        public DrawerRectHeader Header => _header;
        public RectTransform Content => _content;
        /// <summary>
        /// Space around the content: top and bottom add to the height, left and right inset it.
        /// </summary>
        public RectOffset Padding { get; set; } = new RectOffset();

        /// <summary>
        /// Drawers start open.
        /// </summary>
        public readonly BoolWatchable IsOpen = new BoolWatchable(true);

        /// <summary>
        /// Runs when the user opens the drawer with its header button.
        /// </summary>
        public Action OnOpenedManually;
        public Action OnDestroying;

        /// <summary>
        /// Sets the drawer up from the name, icon and content set on it in the scene.
        /// </summary>
        public void AutoInit() => Init(_drawerName, _content, _drawerIcon);

        public void Init(string drawerName, RectTransform content, Sprite icon = null)
        {
            // A drawer without a header from the scene gets one built in code.
            if (!_header) _header = CreateHeader();
            if (!_toggleWired)
            {
                _toggleWired = true;
                _header.ToggleButton.onClick.AddListener(ToggleOpenManually);
            }

            _drawerName = drawerName;
            _header.Init(drawerName, icon);
            _content = content;
            // worldPositionStays false keeps the content's local layout values when it moves under
            // the drawer.
            if (_content && _content.parent != RectTr) _content.SetParent(RectTr, false);
            SetOpen(IsOpen, false);
        }

        /// <summary>
        /// Gives the header an on/off toggle next to its label.
        /// </summary>
        public void SetToggle(Action<bool> onValueChanged, bool isOn) => _header.InitToggle(onValueChanged, isOn);

        public void SetTheme(IUiStyle style)
        {
            if (_header) _header.SetTheme(style);
        }

        public void ToggleOpenManually()
        {
            // The state flips first; OnOpenedManually fires only when the new state is open.
            SetOpen(!IsOpen, true);
            if (IsOpen) OnOpenedManually?.Invoke();
        }

        /// <summary>
        /// Animates closed without calling OnOpenedManually.
        /// </summary>
        public void Close() => SetOpen(false, true);

        public void SetOpen(bool open, bool tween = true)
        {
            IsOpen.Value = open;
            if (_header) _header.SetOpen(open);
            // Closed content is deactivated, so it neither shows nor receives pointer events.
            if (_content) _content.gameObject.SetActive(open);
            SetHeight(tween);
        }

        /// <summary>
        /// Measures the content again, e.g. after a section inside it has opened or closed.
        /// </summary>
        public void RefreshHeight() => SetHeight(false);

        private void SetHeight(bool tween)
        {
            // Falls back to the default header height when there is no header.
            var headerHeight = _header ? _header.RectTr.rect.height : HeaderHeight;
            var height = headerHeight;
            if (_content)
            {
                // Anchors the content to the top edge, stretched across with its pivot at its top,
                // and places it below the header and top padding: a 24 header with top padding 8
                // puts its top at -32.
                _content.anchorMin = Vector2.up;
                _content.anchorMax = Vector2.one;
                _content.pivot = new Vector2(0.5f, 1f);
                _content.offsetMin = new Vector2(Padding.left, _content.offsetMin.y);
                _content.offsetMax = new Vector2(-Padding.right, _content.offsetMax.y);
                _content.anchoredPosition = new Vector2(_content.anchoredPosition.x, -(headerHeight + Padding.top));
                if (IsOpen)
                {
                    // The layout is rebuilt first so rect.height reflects children just changed. A
                    // 24 header, padding 8 top and bottom and 100 of content give 140 open;
                    // closed, the drawer is 24.
                    LayoutRebuilder.ForceRebuildLayoutImmediate(_content);
                    height += Padding.top + _content.rect.height + Padding.bottom;
                }
            }

            // Created on first need so parent layout groups read preferredHeight.
            if (!_layoutElement) _layoutElement = gameObject.EnsureComponent<LayoutElement>();
            // Killing the previous tween keeps two tweens from fighting over the size.
            _heightTween?.Kill();
            var size = new Vector2(RectTr.sizeDelta.x, height);
            // Only an active drawer asked to tween is animated, with preferredHeight following the
            // animated height each frame; otherwise both are set at once.
            if (tween && gameObject.activeInHierarchy)
                _heightTween = RectTr.DOSizeDelta(size, TweenDuration)
                    .OnUpdate(() => _layoutElement.preferredHeight = RectTr.sizeDelta.y);
            else
            {
                RectTr.sizeDelta = size;
                _layoutElement.preferredHeight = height;
            }
        }

        private DrawerRectHeader CreateHeader()
        {
            // The header is anchored to the top, full width and HeaderHeight tall, holding the
            // icon, label, active toggle and arrow button.
            var rectTr = UiSetupProvider.NewRectTransformObject("Header", RectTr);
            rectTr.anchorMin = Vector2.up;
            rectTr.anchorMax = Vector2.one;
            rectTr.pivot = new Vector2(0.5f, 1f);
            rectTr.sizeDelta = new Vector2(0f, HeaderHeight);
            rectTr.anchoredPosition = Vector2.zero;

            var header = rectTr.gameObject.AddComponent<DrawerRectHeader>();
            header.RectTr = rectTr;
            header.Icon = UiSetupProvider.NewImageObject("Icon", rectTr);
            header.Label = UiSetupProvider.NewTextObjectTMP("Label", rectTr);
            header.IsActiveToggle = UiSetupProvider.CreateUiElement<Toggle>("IsActiveToggle", rectTr);
            header.IsActiveToggleBg = UiSetupProvider.NewImageObject("Background", header.IsActiveToggle.RectTr());
            header.ToggleButton = UiSetupProvider.NewButtonObject("ToggleButton", rectTr, null);
            header.ToggleIcon = UiSetupProvider.NewImageObject("Arrow", header.ToggleButton.RectTr()).rectTransform;
            return header;
        }

        private void OnDestroy()
        {
            // Kills a running tween so its OnUpdate stops touching this drawer once it is gone.
            _heightTween?.Kill();
            OnDestroying?.Invoke();
        }
    }
}
