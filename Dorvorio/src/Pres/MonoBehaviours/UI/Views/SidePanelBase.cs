/*
 * Side panel that a view opens and closes. The toggle button only raises OnVisibleToggled, and the
 * owner then calls SetVisibleVisuals. That call fades the panel content, slides the button, turns
 * its arrow icon and passes control to the subclass through ToggleVisibleObjects. Subclasses
 * supply the open width and any extra theming.
 */
using System;
using DG.Tweening;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Views
{
    public abstract class SidePanelBase : MonoBehaviour
    {
        [SerializeField] protected Button _toggleVisibleButton;
        [SerializeField] protected Image _toggleVisibleIcon;
        [SerializeField] protected Image _bg;
        [SerializeField] private FadeableElement _fader;
        
        [Space]
        private RectTransform _rectTr;
        
        /// <summary>
        /// Raised by the toggle button once SetListener has run; in this class the button changes
        /// nothing by itself.
        /// </summary>
        public Action OnVisibleToggled;
        protected bool IsOpen;

        public RectTransform RectTr => _rectTr ??= gameObject.GetComponent<RectTransform>();
        public abstract float OpenWidth { get; }
        
        public void SetListener()
        {
            // Clearing first means repeated calls still leave exactly one forwarding listener.
            _toggleVisibleButton.onClick.RemoveAllListeners();
            _toggleVisibleButton.onClick.AddListener(() => OnVisibleToggled?.Invoke());
        }
        
        public void SetTheme(IUiStyle style)
        {
            _bg.color = style.UiDark;
            _toggleVisibleButton.GetComponent<Image>().color = style.UiMedium;
            _toggleVisibleButton.SetSelectableColors(SelectableStyle.Icon);
            _toggleVisibleIcon.color = style.IconColor;
            // Runs after the base colors are set, so a subclass can override them.
            SetThemeInherited(style);
        }
        public abstract void SetThemeInherited(IUiStyle style);

        public void SetVisibleVisuals(bool visible, bool tween = true)
        {
            IsOpen = visible;
            _fader.SetVisible(visible);
            // Passing tween false gives zero-length tweens, so the end state is reached without
            // animation.
            var time = tween ? .2f : 0;
            var toggleRectTr = _toggleVisibleButton.RectTr();
            DOTween.To(
                () => toggleRectTr.offsetMax.x,
                x => toggleRectTr.offsetMax = Vector2.right * x,
                visible ? 0 : 20,
                time);
            
            // The icon turns to -90 degrees around z when open and to 90 when closed.
            _toggleVisibleIcon.rectTransform.DOLocalRotate(Vector3.forward * (visible ? -90 : 90), time);
            ToggleVisibleObjects();
        }

        protected abstract void ToggleVisibleObjects();

    }
}
