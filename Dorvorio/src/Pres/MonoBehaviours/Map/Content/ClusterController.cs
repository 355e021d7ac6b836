/*
 * Shows a floating panel at a map cluster's world position with a child counter, zoom, scatter and
 * search controls, and a searchable list of the cluster's map objects. Init must run once first,
 * since it creates the filtered list that SetUser and Clear write to and wires every event.
 * SetUser stores the cluster, fills the counter and scales the panel in. Map clicks, entering edit
 * mode or a half-second pointer-exit timer call Hide, which scales the panel out and then
 * deactivates it. The search list opens when the pointer enters the search button, and it
 * collapses through the hover controller's callback, which empties the list and the input field.
 */
using DG.Tweening;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Pres.Input;
using Dorvorio.Pres.MapObjects;
using Dorvorio.Pres.MapObjects.Tags;
using Dorvorio.Pres.MonoBehaviours.Navigation;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.MonoBehaviours.UI.Components.MapObjectList;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Pres.Utils.Collections;
using Dorvorio.Startup;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening.Core;
using Dorvorio.Pres.MonoBehaviours.Map.Content.Clusters;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.Map.Content
{
    /// <summary>	  
    /// Lets ui objects, which stay on screen, contract the associated cluster point
    /// </summary>	  
    public class ClusterController : WorldBasedUi, IPointerEnterHandler, IPointerExitHandler
    {
        [Header("Main buttons")]
        [SerializeField] private Button _zoomButton;
        [SerializeField] private Button _scatterButton;
        [SerializeField] private Button _searchButton;

        [Space]
        [SerializeField] private RectTransform _counter;
        [SerializeField] private Image _counterBackgroundImage;
        [SerializeField] private Image _counterOutlineImage;
        [SerializeField] private TMP_Text _counterText;

        [Space]
        [SerializeField] private RectTransform _controller;
        [SerializeField] private RectTransform _search;
        [SerializeField] private TMP_InputField _inputField;

        [Space]
        [SerializeField] private HoverActionController _listHoverController;
        [SerializeField] private RectTransform _mapObjectListMask;
        [SerializeField] private MapObjectList _mapObjectList;

        private CanvasGroup _canvasGroup;

        /// <summary>
        /// Assigned by SetUser and read by the zoom, scatter and list-refresh actions; the controls
        /// only become interactable through SetUser, which sets this first.
        /// </summary>
        public ClusterElement CurrentCluster;

        private CanvasGroup CanvasGroup => _canvasGroup ??= GetComponent<CanvasGroup>();

        /// <summary>
        /// Layout sizes in UI units; the collapsed search box is SearchListWidth by
        /// SearchFieldHeight, 140 by 24.
        /// </summary>
        private float TopPadding => 9;
        private float SearchFieldHeight => 24;
        private float SearchListWidth => 140;

        /// <summary>
        /// Caps how many 20-unit rows count toward the list and search box heights.
        /// </summary>
        public float MaxInitialVisibleItems => 9;

        /// <summary>
        /// Built anew on every access, so all three buttons get the same hover, offset and theme
        /// treatment.
        /// </summary>
        private Button[] Buttons => new[] { _zoomButton, _scatterButton, _searchButton };

        private float Transition => .2f;

        private IEnumerable<IMapObjectIdentifier> _allMapObjects;
        private WatchableList<IMapObjectIdentifier> _filteredMapObjects;
        /// <summary>
        /// Kept so a running show or hide tween can be killed before the next one starts.
        /// </summary>
        private Tween _showTween;

        public ClusterController Init()
        {
            _zoomButton.onClick.AddListener(ZoomToBounds);
            _scatterButton.onClick.AddListener(Scatter);

            foreach (var button in Buttons)
            {
                button.GetComponent<EventTrigger>().SetHoverEvents(hovered => SetHoveredVisuals(button, hovered));
            }

            // Only the collapse callback is given here; opening is wired separately to the search
            // button's pointer-enter trigger on the next line.
            _listHoverController.Init(null, 0, () => ShowSearchList(false), 1);
            _searchButton.GetComponent<EventTrigger>().SetTriggerEvent(EventTriggerType.PointerEnter, () => ShowSearchList(true));

            _search.sizeDelta = new Vector2(SearchListWidth, SearchFieldHeight);

            // A zero x delta leaves the input field's width to its anchors and fixes only its
            // height.
            _inputField.RectTr().sizeDelta = Vector2.up * SearchFieldHeight;
            _search.gameObject.SetActive(true);

            _filteredMapObjects = new WatchableList<IMapObjectIdentifier>();

            _mapObjectList.Init(_filteredMapObjects, MapObjectList.Settings.Simple, inputField: _inputField);
            _mapObjectList.OnRefreshed += () =>
            {
                // List height is min(9, items) × 20, so 4 items give 80 and 15 items give 180.
                var fullHeight = Mathf.Min(MaxInitialVisibleItems, _mapObjectList.FullListItemCount) * 20f;
                _mapObjectList.RectTr.SetDeltaHeight(fullHeight);
            };

            Clear();

            ToolsManager.Instance.IsInEditMode.OnChanged += isEditing =>
            {
                if (isEditing)
                    Hide();
            };

            // tap on map
            InputHandler.OnMapClick += Hide;

            // Hides with no tween, so the panel starts out ignoring raycasts and non-interactable.
            SetVisible(false, false);


            ApplicationSettings.OnSetTheme += SetTheme;
            SetTheme(ApplicationSettings.Theme);
            return this;
        }

        private void SetTheme(ITheme theme)
        {
            var style = theme.UiStyle;

            // Recurses into every descendant, so icon Images nested at any depth under a button
            // take the active font color; the button's own Image is left to SetSelectableColors.
            void StyleSubIcons(Transform tr)
            {
                foreach (Transform child in tr)
                {
                    var img = child.GetComponent<Image>();

                    if (img)
                    {
                        img.color = style.UiActiveFontColor;
                    }

                    StyleSubIcons(child);
                }
            }

            _counterBackgroundImage.color = style.UiActivePrimary;
            _counterText.color = style.UiActiveFontColor;
            // The outline uses the font color at 30% opacity.
            _counterOutlineImage.color = new Color(style.UiActiveFontColor.r, style.UiActiveFontColor.g, style.UiActiveFontColor.b, .3f);
            _counterText.StyleText(TextType.Menu);

            foreach (var button in Buttons)
            {
                button.SetSelectableColors(SelectableStyle.Active);
                StyleSubIcons(button.transform);
            }

            _mapObjectList.SetTheme(style);

            _search.GetComponent<Image>().color = style.UiMedium;
            _inputField.StyleInputField(style);
        }

        public void SetUser(ClusterElement cluster)
        {
            // In edit mode the panel is hidden and CurrentCluster stays unchanged.
            if (ToolsManager.Instance.IsInEditMode.Value)
            {
                Hide();
                return;
            }

            CurrentCluster = cluster;

            var count = cluster.GetChildren().Count();
            // Caps the displayed count, so 12000 children show "9999+" and 42 show "42".
            _counterText.text = count > 9999 ? "9999+" : count.ToString();

            // set position
            WorldPosition = cluster.WorldPosition;

            // Both panels start at zero scale, so the controller grows in from nothing and the
            // search box stays hidden until the pointer enters the search button.
            _controller.localScale = Vector3.zero;
            _search.localScale = Vector3.zero;

            _allMapObjects = cluster.GetChildren().Select(c => c.MapObject);
            _filteredMapObjects.ReplaceAllWith(_allMapObjects);

            // Hiding here also runs ShowSearchList(false), which clears the list and the input
            // field; Show then kills that hide tween before its deactivate callback can run, and
            // SetList refills the list when the search opens.
            SetVisible(false, false);
            Show();
        }

        private void Show()
        {
            SetVisible(true);
        }

        private void Hide()
        {
            SetVisible(false);
        }

        /// <summary>
        /// Raycast blocking and interactivity switch at once while the scale animates; showing
        /// activates the object before the tween so it can be seen, and hiding deactivates it only
        /// when the scale-out completes.
        /// </summary>
        private void SetVisible(bool show, bool tween = true)
        {
            foreach (var button in Buttons)
            {
                button.RectTr().SetOffset(6);
            }

            var transition = tween ? Transition : 0;

            CanvasGroup.blocksRaycasts = show;
            CanvasGroup.interactable = show;

            // Killing the previous tween drops its OnComplete, so a pending deactivation from a
            // hide can't fire after a later show.
            _showTween?.Kill();
            _showTween = _controller.DOScale(Vector3.one * (show ? 1 : 0), transition)
                .SetEase(Ease.OutBack);

            if (show)
            {
                gameObject.SetActive(true);
                return;
            }

            ShowSearchList(false);
            _showTween.OnComplete(() => gameObject.SetActive(false));
        }

        /// <summary>
        /// Opening grows the search box in two steps, first width from 0 to 140 at
        /// padding-plus-field height, then height to fit the list; closing clears the list and
        /// shrinks it back to 140 × 24 at zero scale.
        /// </summary>
        private void ShowSearchList(bool show, bool tween = true)
        {
            var transition = tween ? Transition : 0;

            // localize function for use in conditional logic
            Vector2 CalcSearchSize()
            {
                // For 4 items the open size is 140 × (9 + 24 + 80) = 140 × 113, and for 15 items
                // it is 140 × 213; it is evaluated when the width tween ends, after SetList has
                // refilled the list.
                return !show
                    ? new Vector2(SearchListWidth, SearchFieldHeight)
                    : new Vector2(SearchListWidth, TopPadding + SearchFieldHeight + Mathf.Min(MaxInitialVisibleItems, _mapObjectList.FullListItemCount) * 20f);
            }

            if (show)
            {
                // set search list
                SetList();
                _search.localScale = Vector3.one;

                // set size of search
                var toHeight = TopPadding + SearchFieldHeight;
                // The x delta of zero is the start of the width tween below.
                _search.sizeDelta = Vector2.up * toHeight;

                _search.DOSizeDelta(new Vector2(SearchListWidth, toHeight), transition)
                    .OnComplete(() => _search.DOSizeDelta(CalcSearchSize(), transition)
                        .SetEase(Ease.OutBack))
                    .SetEase(Ease.OutBack);

                return;
            }

            // clear map object items list
            Clear();

            // Without a tween the collapsed size and zero scale apply immediately.
            if (tween)
            {
                _search.DOScale(Vector3.zero, transition);
                _search.DOSizeDelta(CalcSearchSize(), transition);
            }
            else
            {
                _search.sizeDelta = CalcSearchSize();
                _search.localScale = Vector3.zero;
            }
        }

        private void Clear()
        {
            _allMapObjects = MapObject.EmptyCollection;
            _filteredMapObjects.ReplaceAllWith(_allMapObjects);

            _inputField.text = "";
        }


        /// <summary>
        /// Reloads the current cluster's objects, draws this panel above its siblings and cancels
        /// any pending auto-hide.
        /// </summary>
        private void SetList()
        {
            _allMapObjects = CurrentCluster.GetChildren().Select(c => c.MapObject);
            _filteredMapObjects.ReplaceAllWith(_allMapObjects);

            gameObject.SetActive(true);
            transform.SetAsLastSibling();

            StopHideTimer();
        }

        /// <summary>
        /// Both button actions depend on CurrentCluster having been set by SetUser.
        /// </summary>
        private void Scatter()
        {
            CurrentCluster.ToggleScattered();
        }

        private void ZoomToBounds()
        {
            CameraManager.Instance.MoveToRect(CurrentCluster.Bounds);
        }

        private void SetHoveredVisuals(Button button, bool hovered)
        {
            // Hovered buttons grow to 1.075 scale over 0.2 seconds and shrink back to 1 when the
            // pointer leaves.
            var toScale = hovered ? 1.075f : 1f;
            button.transform.DOScale(Vector3.one * toScale, Transition)
                .SetEase(Ease.InOutBack);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            StopHideTimer();
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            // Leaving the panel starts the half-second auto-hide, and re-entering within that time
            // cancels it.
            StartHideTimer();
        }

        private Coroutine _hideTimer;

        public void StartHideTimer()
        {
            // Any earlier timer is stopped first, so only one hide countdown runs.
            StopHideTimer();

            // Unity refuses to start coroutines on inactive objects, so an inactive panel gets no
            // timer.
            if (isActiveAndEnabled)
            {
                _hideTimer = StartCoroutine(HideTimer());
            }
        }

        public void StopHideTimer()
        {
            if (_hideTimer != null)
            {
                StopCoroutine(_hideTimer);
            }

            // The counter is reactivated whether or not a timer was running.
            _counter.gameObject.SetActive(true);
        }

        private IEnumerator HideTimer()
        {
            yield return new WaitForSeconds(.5f);
            Hide();
        }
    }
}
