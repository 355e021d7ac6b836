/*
 * Lists the map objects under the cursor, rebuilding the rows each time the input handler reports
 * a change to the hover stack. Rows come from a pool and are parented directly under the widget,
 * next to the capped-count text, the right-click hint and the empty-state text. Each refresh
 * returns the old rows, adds up to five new ones, then reorders and toggles the hint texts from
 * the hovered total. Nothing is shown until the first hover event arrives.
 */
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Core.Util;
using Dorvorio.Models.ApplicationSettings.Layout;
using Dorvorio.Pres.Input;
using Dorvorio.Pres.MonoBehaviours.Map.Content;
using Dorvorio.Pres.MonoBehaviours.UI.Canvases;
using Dorvorio.Pres.MonoBehaviours.UI.Dockables;
using Dorvorio.Pres.MonoBehaviours.UI.Utility;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Pres.Utils.Collections;
using Dorvorio.Startup;
using MapObject = Dorvorio.Pres.MapObjects.MapObject;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Widgets.HoverInfoWidget
{
    public class HoverInfoWidget : UiWidget
    {
        [SerializeField] private Image _backgroundImage;
        [SerializeField] private TMP_Text _rightClickHint;
        [SerializeField] private Image _rightClickHintIcon;
        [SerializeField] private TMP_Text _cappedDisplayText;
        [SerializeField] private TMP_Text _noHoverIndicator;
        
        [Header("Prefabs")]
        [SerializeField] private LabeledSymbol _itemPrefab;
        
        private Pool<LabeledSymbol> _itemPool;
        /// <summary>
        /// Rows on screen in hover order; emptied at the start of every refresh.
        /// </summary>
        private readonly List<LabeledSymbol> _activeItems = new List<LabeledSymbol>();

        /// <inheritdoc />
        protected override RectTransform ClosingTarget => MainCanvas.MainTaskbar.MenuBar.GetMenuButton("Widgets");

        /// <inheritdoc />
        protected override UiWidget InitWidget()
        {
            // The handler passes the full hovered set each time, so the widget keeps no hover
            // state of its own.
            InputHandler.OnMapObjectHoverStackChanged += RefreshHoveredMapObjects;
            
            // No refresh runs here, so the placeholder stays visible until the first hover-stack
            // event.
            _cappedDisplayText.gameObject.SetActive(false);
            _rightClickHint.gameObject.SetActive(false);
            _noHoverIndicator.gameObject.SetActive(true);
            // Rows are created under the widget's own RectTransform, as siblings of the hint
            // texts, which is why those texts are moved last after each rebuild.
            _itemPool = new Pool<LabeledSymbol>(
                () => Instantiate(_itemPrefab, RectTr),
                _ => { },
                i => i.gameObject.SetActive(false));
            SetThemeInherited(ApplicationSettings.Theme.UiStyle);
            return this;
        }

        /// <inheritdoc />
        protected override void SetThemeInherited(IUiStyle style)
        {
            _backgroundImage.color = style.WidgetBackgroundColor;
            _backgroundImage.sprite = style.UiElements.ButtonFill;
            _backgroundImage.type = Image.Type.Sliced;
            _cappedDisplayText.StyleText(TextType.Regular);
            _rightClickHint.StyleText(TextType.Regular);
            _rightClickHintIcon.StyleIcon(style);
            _noHoverIndicator.StyleText(TextType.Regular);
            _noHoverIndicator.SetAlpha(.5f);

            foreach (LabeledSymbol item in _activeItems)
            {
                item.SetTheme(style);
            }
        }

        private void RefreshHoveredMapObjects(IEnumerable<MapObject> mapObjects)
        {
            ClearItems();

            // Materialises the sequence once so it is not enumerated twice; an array passes
            // through without a copy.
            MapObject[] objects = mapObjects as MapObject[] ?? mapObjects.ToArray();
            int total = objects.Length;
            // Cap on rows; any further objects are only counted in the capped text.
            int maxDisplayCount = 5;
            foreach (MapObject mapObject in objects)
            {
                var iconLabelPair = new IconLabelPair(mapObject.Name, mapObject.Sprite);
                LabeledSymbol activeObject = _itemPool.Get().Init(iconLabelPair);
                activeObject.gameObject.SetActive(true);

                _activeItems.Add(activeObject);

                // Checked after adding, so the fifth row is added before the loop stops.
                if (_activeItems.Count == maxDisplayCount)
                {
                    break;
                }
            }

            // Example: 7 hovered objects give 5 rows and "And 2 more"; 5 or fewer hide the line.
            bool isDisplayCapped = total > maxDisplayCount;
            _cappedDisplayText.gameObject.SetActive(isDisplayCapped);
            if (isDisplayCapped)
            {
                _cappedDisplayText.text = $"And {total - maxDisplayCount} more";
                _cappedDisplayText.rectTransform.SetAsLastSibling();
            }

            // Hint shows only when two or more objects overlap; it is moved last after the capped
            // text, so it sits below it.
            _rightClickHint.gameObject.SetActive(total > 1);
            _rightClickHint.rectTransform.SetAsLastSibling();
            // The placeholder appears only when no row was added, that is when nothing is hovered.
            _noHoverIndicator.gameObject.SetActive(!_activeItems.HasContent());
            // Forces the layout now so the widget resizes to the new row count in this frame.
            LayoutRebuilder.ForceRebuildLayoutImmediate(RectTr);
        }

        private void ClearItems()
        {
            _activeItems.ReturnToPoolAndClear(_itemPool);
        }

        /// <inheritdoc />
        public override WidgetPrefs GetDefaultPrefs()
        {
            return new WidgetPrefs(true, false, Vector2.zero);
        }
    }
}
