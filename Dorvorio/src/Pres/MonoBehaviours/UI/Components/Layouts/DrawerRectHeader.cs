/*
 * Drives the header row of a collapsible drawer: a label, an optional icon, an optional active
 * toggle and an arrow that rotates on open and close. Init sets the text and icon and sets up the
 * toggle only when a toggle action is given. Without one, SetTheme leaves the toggle component
 * disabled and the icon does not take raycasts. A toggle change dims the icon and label and
 * forwards the value to the callback. SetToggleValue does the same from code and skips values that
 * are already set. _iconColorOverridden stops SetTheme from replacing a colour set through
 * OverrideIconColor.
 */
using System;
using DG.Tweening;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Startup;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Components.Layouts
{
    public class DrawerRectHeader : MonoBehaviour
    {
        public Image Icon;
        
        public Toggle IsActiveToggle;
        public Image IsActiveToggleBg;
        public TextMeshProUGUI Label;

        [Space]
        public Button ToggleButton;
        public RectTransform ToggleIcon;
        
        public RectTransform RectTr;
        
        private bool        _iconColorOverridden;
        private Sprite      _toggleOnSprite, _toggleOffSprite;
        
        [SerializeField] private bool invertToggleIcon;
        private bool   _hasToggleAction;
        private Action<bool> _onActiveChanged;
        
        
        public DrawerRectHeader Init(string text, Sprite icon = null, Action<bool> toggleAction = null, bool defaultToggleValue = false)
        {
            Label.text = text;

            Icon.sprite = icon;
            // SetIcon runs before InitToggle, so the raycastTarget it sets is replaced when
            // InitToggle follows.
            SetIcon(icon);

            IsActiveToggleBg.enabled = false; // Don't show toggle bg initially. Only when onValueChange is set
            if (toggleAction != null)
            {
                InitToggle(toggleAction, defaultToggleValue);
            }
            
            SetTheme(ApplicationSettings.Theme.UiStyle);
            return this;
        }

        public void SetTheme(IUiStyle style)
        {
            if (!_iconColorOverridden) Icon.color = style.IconColor;
            if (_hasToggleAction)
            {
                IsActiveToggle.StyleIconToggle(style);
            }
            // Keeps the toggle disabled until InitToggle has set _hasToggleAction.
            IsActiveToggle.enabled = _hasToggleAction; // Don't turn on input if toggle action not set
            
            Label.StyleText(TextType.Menu);
            
            ToggleButton.SetSelectableColors(SelectableStyle.Icon);
            // A transparent Image lets the button take clicks without drawing a background.
            ToggleButton.EnsureComponent<Image>().color = Color.clear;
        }

        public void UpdateLabel(string text)
        {
            Label.text = text;
        }

        public void SetIcon(Sprite icon)
        {
            bool hasIcon = icon != null;
            
            Icon.gameObject.SetActive(hasIcon);
            
            Label.rectTransform.Stretch();
            // Leaves a 27-unit left inset for the icon, or 4 without one. The y offset becomes 0.
            Label.RectTr().offsetMin = Vector2.right * (hasIcon ? 27 : 4);
            
            Icon.raycastTarget = _hasToggleAction; // Don't intercept scroll input when icon not part of toggle
        }

        public void OverrideIconColor(Color color)
        {
            _iconColorOverridden = true;
            // With a toggle, the icon colour goes through the toggle's tint; without one, it is
            // set on the icon directly.
            if (_hasToggleAction)
            {
                IsActiveToggle.SetTintedSelectableColor(color);
            }
            else
            {
                Icon.color = color;
            }
        }

        public void InitToggle(Action<bool> onValueChange, bool defaultValue = true)
        {
            _hasToggleAction            = true;
            IsActiveToggle.interactable = true;
            IsActiveToggleBg.enabled    = true;
            
            Icon.raycastTarget = true;
            
            _onActiveChanged       = onValueChange;
            IsActiveToggle.isOn    = defaultValue;
            IsActiveToggle.onValueChanged.AddListener(OnActiveChanged);
            
            SetTheme(ApplicationSettings.Theme.UiStyle);
        }

        public void SetToggleValue(bool isOn)
        {
            try
            {
                // Returns early so the callback does not fire for a value that is already set.
                if (IsActiveToggle.isOn.Equals(isOn))
                {
                    return;
                }

                IsActiveToggle.isOn = isOn;
                OnActiveChanged(isOn);   
            }
            catch (Exception e)
            {
                PlatformSpecificCodeSwitcher.Log($"DrawerRectHeader.SetToggleValue({isOn}) failed: {e}", false);
                // Logs first, then rethrows so the caller still sees the failure.
                throw;
            }
        }
        
        private void OnActiveChanged(bool isOn)
        {
            // On gives alpha 1 and off gives 0.25. The icon is reset to white at that alpha, which
            // replaces any theme or overridden colour.
            float alpha = isOn ? 1 : 0.25f;
            Icon.color = Color.white.Alpha(alpha);
            Label.color = Label.color.Alpha(alpha);

            _onActiveChanged?.Invoke(isOn);
        }

        public void SetOpen(bool isOpen)
        {
            // Without inversion, open rotates the arrow to 180 degrees and closed to 0; inversion
            // swaps these. Each change tweens over 0.2 seconds.
            float deg = 0;
            if (invertToggleIcon)
            {
                deg = isOpen ? 0 : 180;
            }
            else
            {
                deg = isOpen ? 180 : 0;
            }
            ToggleIcon.DOLocalRotate(Vector3.forward * deg, 0.2f);
        }

        public void Clear()
        {
            // Only the callback is dropped; the toggle listener stays registered, so later changes
            // still dim or restore the icon and label.
            _onActiveChanged = null;
        }
    }   
}   
