using System;
using Dorvorio.Pres.MonoBehaviours.UI.Utility;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Dockables
{
    /// <summary>
    /// Title bar of a UiPanel: name, icon, options, minimize and close buttons. Clicking it focuses
    /// the panel and dragging it grabs the panel; the panel subscribes to the three events.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class UiPanelHeader : MonoBehaviour, IPointerClickHandler, IBeginDragHandler, IEndDragHandler, IDragHandler
    {
        [SerializeField] private Image _backgroundImage;
        [SerializeField] private Image _icon;
        [SerializeField] private TMP_Text _headerText;
        [SerializeField] private Button _optionsButton;
        [SerializeField] private Button _closePanelButton;
        [SerializeField] private Toggle _minimizeToggle;
        [SerializeField] private RectTransform _minimizeToggleIcon;

        public Action OnClicked;
        public Action OnGrabbed;
        public Action OnDropped;

        public Image BackgroundImage => _backgroundImage;
        public Image Icon => _icon;
        public TMP_Text HeaderText => _headerText;
        public Button OptionsButton => _optionsButton;
        public Button ClosePanelButton => _closePanelButton;
        public Toggle MinimizeToggle => _minimizeToggle;
        public RectTransform MinimizeToggleIcon => _minimizeToggleIcon;

        public RectTransform RectTransform => transform as RectTransform;
        public float Height => RectTransform.rect.height;

        /// <summary>
        /// The options button is only shown for panels that have options. The minimize toggle gets
        /// an area of its own if it has none, because the panel shows and hides the toggle's
        /// parent.
        /// </summary>
        public void Init(string panelName, bool hasOptions)
        {
            if (_minimizeToggle.transform.parent == transform)
            {
                var area = UiSetupProvider.NewRectTransformObject("MinimizeArea", RectTransform);
                _minimizeToggle.transform.SetParent(area, false);
            }

            _headerText.text = panelName;
            _optionsButton.gameObject.SetActive(hasOptions);
            _icon.gameObject.SetActive(_icon.sprite);
        }

        /// <summary>
        /// The icon before the name; panels without one hide it.
        /// </summary>
        public void SetIcon(Sprite icon)
        {
            _icon.sprite = icon;
            _icon.gameObject.SetActive(icon);
        }

        public void SetTheme(IUiStyle style)
        {
            _headerText.StyleText(TextType.Menu);
            _closePanelButton.SetSelectableColors(SelectableStyle.Icon);
            _optionsButton.SetSelectableColors(SelectableStyle.Icon);
            _minimizeToggle.SetSelectableColors(SelectableStyle.Icon);
            if (_icon) _icon.color = style.IconColor;
        }

        public void OnPointerClick(PointerEventData eventData) => OnClicked?.Invoke();

        public void OnBeginDrag(PointerEventData eventData) => OnGrabbed?.Invoke();

        /// <summary>
        /// Needed for Unity to send begin and end drag; the dragged panel follows the pointer in
        /// its own Update.
        /// </summary>
        public void OnDrag(PointerEventData eventData)
        {
        }

        public void OnEndDrag(PointerEventData eventData) => OnDropped?.Invoke();
    }
}
