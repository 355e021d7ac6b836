/*
 * Fills and styles a periodic-table cell for one element and reports clicks through OnClicked. The
 * palette can be set before or after Init: SetColor stores it and paints only once an element is
 * assigned, and both Init and SetTheme reapply the stored palette. The text colours come from
 * whichever background colour the palette gives, so they are recomputed with it.
 */
using System;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.MonoBehaviours.UI.Components.ListSelectionInput;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Utility.PeriodicTableUtils
{
    /// <summary>
    /// One cell of the periodic table: the element's symbol on a background coloured by the chosen
    /// palette, its number shown when the table is enlarged, an outline when selected. Inactive
    /// cells are dimmed and cannot be clicked.
    /// </summary>
    public class ElementInput : HoverHandler, IListItemSelectable
    {
        [SerializeField] private Button _button;
        [SerializeField] private Image _background;
        [SerializeField] private Image _selectedOutline;
        [SerializeField] private TMP_Text _symbol;
        [SerializeField] private TMP_Text _number;

        public RectTransform RectTr => (RectTransform) transform;
        public Action OnClicked { get; set; }
        public TraceElement Element { get; private set; }

        private PeriodicTableSelectionInput.TableColorPalette _palette;
        private bool _isSelected;
        private bool _baseInited;

        /// <param name="instantiated">True when the cell was made from the prefab rather than
        /// placed in the scene; it is then named after its element.</param>
        public ElementInput Init(TraceElement element, bool instantiated)
        {
            // The click listener is added on the first Init only, so a cell reinitialised with
            // another element does not fire OnClicked twice per click. The lambda reads OnClicked
            // when clicked, so the action can be reassigned later.
            if (!_baseInited)
            {
                _baseInited = true;
                _button.onClick.AddListener(() => OnClicked?.Invoke());
            }

            Element = element;
            if (instantiated)
                gameObject.name = element.Name;
            _symbol.text = element.Symbol;
            // A number of zero or less leaves the number text empty.
            _number.text = element.Number > 0 ? element.Number.ToString() : string.Empty;
            SetColor(_palette);
            return this;
        }

        public void SetTheme(IUiStyle style)
        {
            _symbol.StyleTextKeepSize();
            _number.StyleTextKeepSize();
            _selectedOutline.color = style.UiBlue;
            SetColor(_palette);
        }

        public void SetColor(PeriodicTableSelectionInput.TableColorPalette palette)
        {
            _palette = palette;
            // Before Init there is no element to colour, but the palette is still kept for Init to
            // apply.
            if (Element == null)
                return;

            // Any palette other than Category or Block falls back to the element's own colour.
            _background.color = palette switch
            {
                PeriodicTableSelectionInput.TableColorPalette.Category => PeriodicTable.GetCategoryColor(Element.Category),
                PeriodicTableSelectionInput.TableColorPalette.Block => PeriodicTable.GetBlockColor(Element.Block),
                _ => Element.Color
            };
            var textColor = _background.color.GetTintedContrastColor();
            _symbol.color = textColor;
            _number.color = textColor;
        }

        public void SetInteractive(bool interactive)
        {
            _button.interactable = interactive;
            // Only the background alpha changes; the symbol and number text keep their colours.
            _background.SetAlpha(interactive ? 1f : 0.3f);
        }

        public void SetLargeVisuals(bool large)
        {
            _number.gameObject.SetActive(large);
        }

        public void SetSelectedVisuals(bool isSelected)
        {
            // The pop tween plays only when the state changes, so repeated calls with the same
            // value do not animate again.
            if (isSelected != _isSelected)
                _button.RectTr().TweenTogglePop(isSelected);
            _isSelected = isSelected;
            _selectedOutline.gameObject.SetActive(isSelected);
        }
    }
}
