/*
 * Shows one label/value row in the information panel, where the value may be plain text, a URL, a
 * clickable link or a JSON reference to a map object. Init resets the row, parses the content and
 * picks the interaction mode. A map-object reference connects the row to the object through
 * SubscribeMapObject, which the identifier calls again when the object is added or removed.
 * Several layout refreshes (indicator fit, fade) are deferred to the next frame through
 * InputHandler. SetTheme reads the flags that Init sets (_isUrl, _hasLink, _validLink,
 * _fadeContentText), so it gives correct results only after Init.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using DG.Tweening;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Core.Util;
using Dorvorio.Core.Watchables;
using Dorvorio.Models.Tags;
using Dorvorio.Pres.Input;
using Dorvorio.Pres.MapObjects;
using Dorvorio.Pres.MapObjects.Tags;
using Dorvorio.Pres.MonoBehaviours.Map.MapLayers;
using Dorvorio.Pres.MonoBehaviours.Navigation;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.MonoBehaviours.UI.Components.MapObjectList;
using Dorvorio.Pres.MonoBehaviours.UI.Popups;
using Dorvorio.Pres.MonoBehaviours.UI.Utility;
using Dorvorio.Pres.MonoBehaviours.UI.Utility.Tooltip;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Pres.Utils.WebGlUtils;
using Dorvorio.Startup;
using JetBrains.Annotations;
using Newtonsoft.Json;
using Sirenix.Utilities;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using AppManagers = Dorvorio.Core.Managers.AppManagers;

namespace Dorvorio.Pres.MonoBehaviours.UI.Panels.InformationPanel
{
    public class InfoPanelListItem : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] private TextMeshProUGUI _label;
        [SerializeField] private TextMeshProUGUI _content;
        [SerializeField] private Button _linkButton;
        [SerializeField] private Image _fadeIndicator;
        
        [SerializeField, Space] private Image _linkIndicator;
        [SerializeField] private RectTransform _contentArea;
        
        [SerializeField, Header("MapObject")] private Image _dataTypeIcon;
        [SerializeField] private Button _optionsButton;
        [SerializeField] private EventTrigger _optionsTrigger;
        [SerializeField] private MapObjectActionLayout _optionsLayout;

        /// <summary>
        /// _hasLink and _validLink come from the caller; _isUrl is decided in Init from the url
        /// argument or from the content text.
        /// </summary>
        private bool _hasLink;
        private bool _validLink;
        private bool _isUrl;
        
        private bool _hasMapObjectLink;
        /// <summary>
        /// Unparsed content as passed to Init; a tooltip shows it when the row is treated as having
        /// no value.
        /// </summary>
        private string _contentRaw;
        private MapObjectIdentifier _mapObjectIdentifier;

        private bool _fadeContentText;

        private Color _linkIdleColor;
        private Color _linkHoveredColor;

        private const float Spacing = 4;

        public bool HasValue { get; private set; }

        /// <summary>
        /// Pointer enter and exit drive this value, and its IsOn change event shows or hides the
        /// map-object action buttons.
        /// </summary>
        private readonly DelayedBool _showOptionsLayout = new DelayedBool(0, 0.2f);

        public void Init(string label, string content, Action onClick, bool hasLink, bool validLink, string url)
        {
            _contentRaw = content;
            _hasMapObjectLink = false;
            // Must run before the identifier below is disposed: SubscribeMapObject(null) detaches
            // the previous object's hover and options handlers and uses _mapObjectIdentifier.
            if (_subscribedMapObject != null) SubscribeMapObject(null);
            _mapObjectIdentifier?.Dispose();
            _mapObjectIdentifier = null;
            
            _linkIndicator.gameObject.SetActive(false);
            _dataTypeIcon.gameObject.SetActive(false);
            _optionsLayout.gameObject.SetActive(false);
            // With the identifier cleared, this deactivates the pending-load area until a new
            // reference or an empty value needs it.
            RefreshPendingLinkVisuals();

            // Any resize of the content text schedules a refit of the link indicator;
            // SetHasInteraction enables the watcher only for interactive rows.
            _content.EnsureComponent<RectTransformDimensionChangeWatcher>().OnDimensionsChanged += DirtyFitInteractionIndicator;

            // Content containing a brace is treated as JSON: first as a map-object identifier,
            // otherwise as a dictionary whose "Label" entry becomes the display text, or empty
            // when that key is absent.
            if (content.Contains("{"))
            {
                var contentStr = content;
                try
                {
                    _mapObjectIdentifier = JsonConvert.DeserializeObject<MapObjectIdentifierJson>(contentStr).ToNiceObject();
                    // The row shows the referenced object's name instead of the raw JSON.
                    content = _mapObjectIdentifier.NameRef;
                    // The identifier is given SubscribeMapObject to call when the referenced
                    // object becomes available. On removal it calls back through
                    // ClearSubscribedMapObject.
                    _mapObjectIdentifier.CallOnReferenceAdded(SubscribeMapObject);
                    _mapObjectIdentifier.OnReferenceRemoved = ClearSubscribedMapObject;
                    
                    DirtyFitInteractionIndicator();
                    _hasMapObjectLink = true;
                }
                catch (Exception)
                {
                    content = JsonConvert.DeserializeObject<Dictionary<string, object>>(contentStr).TryGetValue("Label", out var labelObj) ? labelObj.ToString() : string.Empty;
                }
            }
            
            gameObject.name = label + " " + content;

            // A map-object reference always counts as a value, even before its object is loaded;
            // other content must pass HasData.
            HasValue = _hasMapObjectLink || HasData(content);
            RefreshFadedIndicator();
            
            _label.text = label;
            _content.text = HasValue ? content : "Not set";
            // Empty rows show "Not set", and the raw content goes into the tooltip so the original
            // value is still visible.
            if (!HasValue) SetContentTooltip(_contentRaw);
            
            // Rows can be initialised again, so earlier click handlers are removed first to stop
            // them from stacking.
            _linkButton.GetComponent<EventTrigger>()?.RemoveAllTriggerEvents();
            _linkButton.onClick.RemoveAllListeners();

            // Content that looks like a web address replaces the url argument, so the value itself
            // becomes the link.
            if (HasValue && (content.Contains("www") || content.Contains("http"))) url = content;
            
            // A non-empty url makes the button open it; otherwise a click calls onClick.
            _isUrl = url != string.Empty;
            if (_isUrl) _linkButton.OpenURLOnClick(url);
            else _linkButton.onClick.AddListener(() =>
            {
                onClick.Invoke();
            });

            _hasLink = hasLink;
            _validLink = validLink;
            _linkButton.enabled = _hasLink;
            SetHasInteraction(_hasLink || _isUrl || _hasMapObjectLink);

            // In URL mode the horizontal layout is switched off and positions are set by hand: the
            // label fits its text and the content starts just after it. For example, a label 60
            // wide gives a content left offset of 60 + 4/2 = 62.
            _label.GetComponent<ContentSizeFitter>().enabled = _isUrl;
            GetComponent<HorizontalLayoutGroup>().enabled = !_isUrl;

            if (_isUrl)
            {
                var width = TextSizeMeasurer.MeasureWidth(_label, _label.text);
                _label.rectTransform.Stretch();
                _content.rectTransform.Stretch();
                _content.rectTransform.SetOffsetMinX(width + Spacing / 2);
            }
        }

        /// <summary>
        /// Decides whether a display string holds real data, as opposed to blanks, placeholder
        /// dashes, "not set" variants or sentinel dates.
        /// </summary>
        private bool HasData(string value)
        {
            // Accepts strings shaped like "NNNN/NN-...": 1–4 digits, a slash, then 1–2 digits
            // followed by at least one dash. For example, "12/3-A" splits into "12" and "3-A",
            // then "3" and "A", and passes.
            bool IsWellOrDisc()
            {
                if (!value.Contains("/") || !value.Contains("-") || value.Length < 5) return false;
                var val = value.Split('/');
                if (val.Length != 2) return false;
                if (!(val[0].Length is >= 1 and <= 4 && int.TryParse(val[0], out _))) return false;
                var related = val[1].Split('-');
                if (related.Length < 2) return false;
                if (!(related[0].Length is >= 1 and <= 2 && int.TryParse(related[0], out _))) return false;
                return true;
            }
            
            if (value.IsNullOrWhitespace()) return false;
            //numbers are all probably correct, unless it's wells (..., and disc's)
            if (!float.TryParse(value, out _) && IsWellOrDisc()) return true;
            // A string that parses as a date but fails IsValid is treated as empty.
            if (DateTime.TryParse(value, out var date))
            {
                if (!date.IsValid()) return false;
            }
            // The comparison is case-insensitive and ignores surrounding spaces, so " Not Set " is
            // also rejected.
            switch (value.ToLower().Trim(' '))
            {
                case "notset": return false;
                case "not set": return false;
                case "?": return false;
                case "-": return false;
                case "--": return false;
                case "01/01/0001": return false;
                case "12/31/9999": return false;
            }
            return true;
        }

        private void SetHasInteraction(bool hasInteraction)
        {
            _linkIndicator.gameObject.SetActive(hasInteraction);
            // The dimension watcher runs only while there is an indicator to resize.
            _content.GetComponent<RectTransformDimensionChangeWatcher>().enabled = hasInteraction;
            if (hasInteraction) DirtyFitInteractionIndicator();
        }

        private void ClearSubscribedMapObject()
        {
            SubscribeMapObject(null);
        }

        private ClickHandler _contentClickHandler;
        private MapObject _subscribedMapObject;

        private void SubscribeMapObject(MapObject mapObject)
        {
            // Handlers are detached from the previous object before switching, so one row never
            // listens to two objects.
            if (_subscribedMapObject != null)
            {
                _subscribedMapObject.IsHovered.OnValueChanged -= RefreshLinkIndicatorHovered;
                _showOptionsLayout.IsOn.OnChanged -= SetMapObjectActionButtonsVisible;
            }
            
            if (mapObject != null)
            {
                // The content click handler's hover and click are assigned with '=' and not '+=',
                // so each subscription replaces the previous object's wiring. Hovering the text
                // also hovers the map object, and a click focuses the camera on it.
                _contentClickHandler = _content.EnsureComponent<ClickHandler>();
                _contentClickHandler.IsHovered.OnChanged = mapObject.IsHovered.Set;
                _contentClickHandler.IsHovered.OnValueChanged = RefreshLinkIndicatorHovered;
                _contentClickHandler.OnClick = () => CameraManager.Instance.FocusMapObject(mapObject);

                _dataTypeIcon.sprite = mapObject.Sprite;
                mapObject.IsHovered.OnValueChanged += RefreshLinkIndicatorHovered;
                _showOptionsLayout.IsOn.OnChanged += SetMapObjectActionButtonsVisible;
                SetMapObjectActionButtonsVisible((bool)_showOptionsLayout.IsOn);
            }
            
            _subscribedMapObject = mapObject;

            var hasMapObject = mapObject != null;
            
            _dataTypeIcon.gameObject.SetActive(hasMapObject);
            _optionsButton.gameObject.SetActive(hasMapObject);
            // A 16-unit margin on each side leaves room for the data-type icon and the options
            // button, which are visible only when an object is attached.
            _content.margin = new Vector4(hasMapObject ? 16 : 0, 0, hasMapObject ? 16 : 0, 0);
            
            if (hasMapObject)
            {
                var optionsPopup = AppManagers.UiManager.Instance.Canvases.MainCanvas.PopupsContainer.GetPopup<OptionsPopup>();
                // Opening the options popup fills it at that moment with the object's current
                // AllOptions, aligned to the right.
                optionsPopup.AddTrigger(_optionsTrigger, () => optionsPopup.Init(mapObject.AllOptions, Alignment.Right));
            }
            else
            {
                // After the object is cleared, the row registers with the identifier again so a
                // later reload resubscribes it.
                _mapObjectIdentifier.CallOnReferenceAdded(SubscribeMapObject);
            }
            
            RefreshFadedIndicator();
            DirtyFitInteractionIndicator();
            RefreshPendingLinkVisuals();
        }

        private void RefreshFadedIndicator()
        {
            // The text is drawn at half opacity while it names a map object that is not currently
            // loaded.
            _fadeContentText = _hasMapObjectLink && _subscribedMapObject == null;
            _content.SetAlpha(_fadeContentText ? 0.5f : 1);
            
            _fadeIndicator.gameObject.SetActive(!HasValue);
        }
        
        private void RefreshPendingLinkVisuals()
        {
            // A row is pending while it holds a reference whose object is not attached. The
            // tooltip then gives the data type and name, for example "<type> <name> isn't loaded".
            var isPending = _mapObjectIdentifier != null && _subscribedMapObject == null;
            _contentArea.gameObject.SetActive(isPending);
            if (isPending) SetContentTooltip(_mapObjectIdentifier.DataType.Name() + " " + _content.text + " isn't loaded");
            // The fade is refreshed on the next frame, after the current subscription changes have
            // finished.
            InputHandler.Instance.CallNextFrame(RefreshFadedIndicator);
            DirtyFitInteractionIndicator();
        }

        private void RefreshLinkIndicatorHovered()
        {
            var isHovered = _subscribedMapObject != null && _subscribedMapObject.IsHovered;
            _linkIndicator.DOColor(isHovered ? _linkHoveredColor : _linkIdleColor, 0.2f);
        }

        private void DirtyFitInteractionIndicator()
        {
            // The refit is deferred to the next frame under a key built from this GameObject's
            // instance id.
            InputHandler.Instance.CallNextFrameId($"{gameObject.GetInstanceID()}FitInteractionIndicator", FitInteractionIndicator);
        }

        private void FitInteractionIndicator()
        {
            // The text is measured with zero margin, and the margins are added back explicitly.
            var props = _content.GetProperties();
            props.Margin = Vector4.zero;
            // Overflowing text uses the visible rect width. Otherwise the width is text width +
            // left and right margins + Spacing; for example, 80 + 16 + 16 + 4 = 116.
            var width = _content.HasHiddenText() ? _content.rectTransform.rect.width : TextSizeMeasurer.MeasureWidth(props, _content.text) + _content.margin.x + _content.margin.z + Spacing;
            _linkIndicator.rectTransform.SetDeltaWidth(width);
            _contentArea.SetDeltaWidth(_linkIndicator.rectTransform.Width());
        }

        private void SetContentTooltip(string text)
        {
            _contentArea.gameObject.SetActive(true);
            _contentArea.SetTooltip(TooltipState.PointToRectTransform(text, _contentArea, Alignment.Top));
        }

        private void SetMapObjectActionButtonsVisible(bool visible)
        {
        }
        
        public void OnPointerEnter(PointerEventData eventData) => _showOptionsLayout.Set(true);
        public void OnPointerExit(PointerEventData eventData) => _showOptionsLayout.Set(false);

        #region Theme

        public void SetTheme(IUiStyle style)
        {
            _label.StyleText();
            _label.color = style.UiBlue;
            _fadeIndicator.color = style.UiMedium.Alpha(0.5f);

            _content.fontStyle = _isUrl ? FontStyles.Underline : FontStyles.Normal;
            
            _dataTypeIcon.color = style.IconColor;
            _optionsLayout.SetTheme(style);

            _linkIdleColor = style.UiMediumDark;
            // The hover colour is the idle colour moved 20% toward the active primary colour.
            _linkHoveredColor = Color.Lerp(_linkIdleColor, style.UiActivePrimary, 0.2f);
            RefreshLinkIndicatorHovered();
            
            _optionsButton.StyleButton(style, SelectableStyle.Icon);
            
            if (_hasLink)
            {
                if (_validLink) _linkButton.StyleLink(_content, style);
                else _linkButton.SetSelectableColors(SelectableStyle.InvalidLink);
            }
            else
            {
                _content.StyleText();
            }

            // The fade is applied again after the text styling above, so a pending map-object row
            // stays dimmed.
            _content.SetAlpha(_fadeContentText ? 0.5f : 1);
        }
        
        #endregion
        
        
        [UsedImplicitly] private void OnDestroy()
        {
            // The identifier is disposed along with the row.
            _mapObjectIdentifier?.Dispose();
        }
    }
}
