/*
 * Shows a row of buttons that sit collapsed to a square of GroupHeight width and widen to their
 * authored width while hovered. Start records each button's authored width before collapsing them,
 * and that recorded width is used on hover and by SetAllButtonsExpanded. The group's width follows
 * its children through a content size fitter and a horizontal layout group, and it is rebuilt on
 * every tween update.
 */
using DG.Tweening;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Components
{
	public class ButtonGroup : MonoBehaviour
	{
		private RectTransform _rectTr;
		public RectTransform RectTr => _rectTr ?? (_rectTr = GetComponent<RectTransform>());

		private Image _image;
		public Image Image => _image ?? (_image = GetComponent<Image>());

		[SerializeField] private Button[] _buttons;
		[SerializeField] private Image[] _separators;
		[SerializeField] private bool _expandOnHover = true;
		private float[] _widths;

		private const float GroupHeight = 24f;

		[UsedImplicitly]
		private void Start()
		{
			Image.raycastTarget = false;

			// The mask clips buttons while they are collapsed or mid-tween.
			gameObject.EnsureComponent<Mask>();

			RectTr.SetContentSizeFitter(ContentSizeFitter.FitMode.PreferredSize, ContentSizeFitter.FitMode.Unconstrained);

			var layoutGroup = gameObject.EnsureComponent<HorizontalLayoutGroup>();
			// The layout leaves widths to the tweens but controls heights, so the zero height in
			// the tweened sizeDelta has no effect.
			layoutGroup.childControlWidth = false;
			layoutGroup.childForceExpandWidth = false;
			layoutGroup.childControlHeight = true;
			layoutGroup.childForceExpandHeight = true;

			_widths = new float[_buttons.Length];

			for (var i = 0; i < _buttons.Length; i++)
			{
				var button = _buttons[i];
				// Widths are read before the first collapse below, so they keep the authored,
				// expanded size.
				var expandedWidth = button.RectTr().Width();

				_widths[i] = expandedWidth;

				button.EnsureComponent<EventTrigger>().SetHoverEvents(
					hovered => SetButtonExpanded(button, hovered, expandedWidth, true),
					.2f
				);
			}

			SetAllButtonsExpanded(false, false);
		}

		[UsedImplicitly]
		private void OnEnable() => SetAllButtonsExpanded(false, false);

		public void SetTheme(IUiStyle style)
		{
			Image.sprite = style.UiElements.ButtonFill;
			
			foreach (var button in _buttons)
			{
				button.StyleSelectable(style, DropdownStyle.Regular);
				button.GetComponent<Image>().sprite = null;
			}

			foreach (var separator in _separators)
			{
				separator.color = style.IconColor;
			}
		}

		private void SetAllButtonsExpanded(bool expanded, bool tween)
		{
			if (_widths == null) return;

			for (var i = 0; i < _buttons.Length; i++)
			{
				var button = _buttons[i];
				var expandedWidth = _widths[i];

				SetButtonExpanded(button, expanded, expandedWidth, tween);
			}
		}

		private void SetButtonExpanded(Button button, bool expanded, float expandedWidth, bool tween)
		{
			// A zero duration is used when an instant change is wanted, as on Start and OnEnable.
			var duration = tween ? .2f : 0;
			button.RectTr().DOSizeDelta((Vector2.right * (expanded ? expandedWidth : GroupHeight)), duration)
				.OnUpdate(() => LayoutRebuilder.ForceRebuildLayoutImmediate(RectTr));
		}
	}
}
