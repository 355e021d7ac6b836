/*
 * Collapsible section with a header (optional icon and label), a toggle button with an arrow icon,
 * and a child layout that is shown or hidden. BaseInit runs once, from either Init overload: it
 * wires the button to ToggleOpen, opens the section, and defers theme styling until SceneInitBase
 * reports initialization. SetOpen updates the layout visibility, the arrow and IsExpanded, then
 * redoes the layout. It rebuilds directly when no DrawerRect sits three parents up; otherwise it
 * closes that DrawerRect and reopens it on the next frame. SetIsLoading shows the loading bar and
 * locks the toggle button while loading.
 */
using Dorvorio.Core.Util;
using Dorvorio.Core.Watchables;
using Dorvorio.Pres.Input;
using Dorvorio.Pres.MonoBehaviours.UI.Utility;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Pres.Utils.Collections;
using Dorvorio.Startup;
using JetBrains.Annotations;
using Michsky.UI.ModernUIPack;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Components
{
    public class SubDrawerRect : MonoBehaviour
    {
        private RectTransform _rectTr;
        [SerializeField] private Image _icon;
        [SerializeField] private TMP_Text _label;
        [SerializeField] private Button _toggleOpenButton;
        [SerializeField] private RectTransform _arrowIcon;
        [SerializeField] private Image _border;
        [SerializeField] private RectTransform _layout;
        [SerializeField] private UIManagerProgressBarLoop _loadingBar;
        
        public RectTransform RectTr => _rectTr ?? (_rectTr = GetComponent<RectTransform>());
        public TMP_Text Label => _label;
        public RectTransform Layout => _layout;
        
        /// <summary>
        /// Guards BaseInit so that repeated Init calls add the click listener only once.
        /// </summary>
        private bool _baseInited;
        public readonly BoolWatchable IsExpanded = new BoolWatchable();
        
        [UsedImplicitly]
        private void BaseInit()
        {
            if (_baseInited) return;
            _baseInited = true;
            
            _toggleOpenButton.onClick.AddListener(ToggleOpen);
            // Sections start open, and this call also runs the layout handling in SetOpen.
            SetOpen(true);

            SceneInitBase.CallOnInitialized(() =>
            {
                SetTheme(ApplicationSettings.Theme.UiStyle);
            });
        }

        public SubDrawerRect Init(string label)
        {
            BaseInit();
            // BaseInit runs again inside the other overload but exits at the guard.
            return Init(null, label);
        }

        public SubDrawerRect Init(Sprite icon, string label)
        {
            BaseInit();
            _icon.sprite = icon;
            Label.text = label;

            bool hasIcon = icon != null;
            _icon.gameObject.SetActive(hasIcon);
            // The label text is shifted right by 22 units when an icon is shown; without an icon
            // the left margin is zero.
            Label.margin = new Vector4(hasIcon ? 22f : 0f, 0f, 0f, 0f);

            return this;
        }

        private bool _isOpen = true;
        
        public void SetTheme(IUiStyle style)
        {
            if (_icon != null)
            {
                _icon.color = style.IconColor;
            }
            _label.StyleText(TextType.Menu);
            _toggleOpenButton.SetSelectableColors(SelectableStyle.Icon);
            _border.color = style.IconColor.Alpha(0.5f);
            _loadingBar.StyleProgressBarMainColor(style);
        }

        public void Close()
        {
            SetOpen(false);
        }
        
        public void ToggleOpen()
        {
            SetOpen(!_isOpen);
        }
        
        public void SetOpen(bool open)
        {
            _isOpen = open;

            _layout.gameObject.SetActive(open);
            _arrowIcon.RotateArrowIcon(open);

            // Assumes a fixed hierarchy in which any DrawerRect is the great-grandparent of this
            // section. RectTr.parent.parent must exist, or this line throws a
            // NullReferenceException.
            Transform parentPanel = RectTr.parent.parent.parent;
            DrawerRect drawerRect = parentPanel.GetComponent<DrawerRect>();
            if (drawerRect == null)
            {
                LayoutRebuilder.ForceRebuildLayoutImmediate(RectTr);
                LayoutRebuilder.ForceRebuildLayoutImmediate(RectTr.parent.RectTr());
            }
            else
            {
                // Instead of rebuilding the layout here, the DrawerRect is closed now and reopened
                // a frame later, both times with false as the second argument.
                drawerRect.SetOpen(false, false);
                InputHandler.Instance.CallNextFrame(() => drawerRect.SetOpen(true, false));
            }

            IsExpanded.Value = open;
        }

        public void SetIsLoading(bool isLoading)
        {
            // Without a loading bar, the button's interactability is left unchanged.
            if (_loadingBar == null) return;
            _loadingBar.gameObject.SetActive(isLoading);
            _toggleOpenButton.interactable = !isLoading;
        }

        public void SetToggleButtonInteraction(bool isInteractable)
        {
            if (_toggleOpenButton == null) return;
            _toggleOpenButton.interactable = isInteractable;
        }
    }
}
