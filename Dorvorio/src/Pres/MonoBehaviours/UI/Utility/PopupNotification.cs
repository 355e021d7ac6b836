/*
 * A reusable popup. Init wires both buttons and hides the popup, and SetTheme stores the style.
 * Each SetMessage call replaces the text and action, brings the popup to the front and fades it
 * in. Except for errors, it also schedules Hide after VisibleSeconds through Unity's Invoke.
 */
using System;
using Dorvorio.Pres.MonoBehaviours.UI.Canvases.MainCanvasUtility;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Utility
{
    /// <summary>
    /// A short message on the main canvas that hides itself after a while. An OpenFolder message
    /// has a button running the given action; an Error message shows in the error colour and stays
    /// until closed.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class PopupNotification : MonoBehaviour
    {
        private const float VisibleSeconds = 5f;

        [SerializeField] private Image _background;
        [SerializeField] private TMP_Text _message;
        [SerializeField] private Button _actionButton;
        [SerializeField] private TMP_Text _actionLabel;
        [SerializeField] private Button _closeButton;

        private FadeableElement _fader;
        private Action _action;
        private IUiStyle _style;

        private FadeableElement Fader => _fader ??= gameObject.EnsureComponent<FadeableElement>();

        public void Init()
        {
            // Runs the stored action, if there is one, then hides, so the popup closes even when
            // the action is null.
            _actionButton.onClick.AddListener(() =>
            {
                _action?.Invoke();
                Hide();
            });
            _closeButton.onClick.AddListener(Hide);
            Fader.HideImmediate();
        }

        public void SetMessage(string message, ActionType actionType = ActionType.None, Action action = null)
        {
            // Cancels a Hide still pending from an earlier message, so the new one gets its own
            // full time: a message shown 3 s after the previous one still stays 5 s.
            CancelInvoke(nameof(Hide));
            _message.text = message;
            _action = action;

            _actionButton.gameObject.SetActive(actionType == ActionType.OpenFolder && action != null);
            _actionLabel.text = "Open folder";
            // Before SetTheme has run, _style is null and the background keeps whatever colour it
            // had.
            if (_style != null) _background.color = actionType == ActionType.Error ? _style.UiRed : _style.UiMedium;

            // Becoming the last sibling draws the popup above the other children of its parent.
            transform.SetAsLastSibling();
            Fader.Show();
            if (actionType != ActionType.Error) Invoke(nameof(Hide), VisibleSeconds);
        }

        private void Hide() => Fader.Hide();

        public void SetTheme(IUiStyle style)
        {
            _style = style;
            _background.color = style.UiMedium;
            _message.StyleText();
            _actionLabel.StyleText();
            _actionButton.SetSelectableColors(SelectableStyle.Standard);
            _closeButton.SetSelectableColors(SelectableStyle.Icon);
        }
    }
}
