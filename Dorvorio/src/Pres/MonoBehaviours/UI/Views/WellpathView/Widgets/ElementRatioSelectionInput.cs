/*
 * Builds a categorised picker of element-ratio tiles and a hover panel that shows a ratio's name,
 * colour and glossary text. SetLayout returns all earlier tiles to a pool and hides every
 * category. It then takes a tile for each ratio, re-initialises it, moves it into its category's
 * layout and reveals that category, so only categories containing a ratio stay visible. After that
 * it calls the base class's InitLayout and previews the first ratio. Hovering a tile fills the
 * panel. Leaving a tile falls back to the first selected ratio when there is a selection. The name
 * function given to SetLayout is kept and used for all panel names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Dorvorio.Models.WellLogs;
using Dorvorio.Pres.MonoBehaviours.Map.Content;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.MonoBehaviours.UI.Utility;
using Dorvorio.Pres.MonoBehaviours.UI.Utility.Elements;
using Dorvorio.Pres.MonoBehaviours.UI.Views.WellpathView.Plotting;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Pres.Utils.Collections;
using Sirenix.Utilities;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using ListSelectionInput = Dorvorio.Pres.MonoBehaviours.UI.Components.ListSelectionInput;

namespace Dorvorio.Pres.MonoBehaviours.UI.Views.WellpathView.Widgets
{
    public class ElementRatioSelectionInput : ListSelectionInput.AbstractListSelectionInput<
        ElementRatio,
        ElementRatioInput
    >
    {
        [Serializable]
        public struct Category
        {
            public RatioCategory RatioCategory;
            public RectTransform RectTr;
            public TMP_Text Header;
            public RectTransform Layout;
        }

        [Header("Hover info")]
        [SerializeField] private FadeableElement _specsFader;
        [SerializeField] private Image _specColorIndicator;
        [SerializeField] private TMP_Text _specName;
        [SerializeField] private TMP_Text _specDescription;
        [SerializeField] private ScrollRect _specsDescriptionScrollRect;
        [SerializeField] private Image[] _specsScrollIndicators;
            
        [Header("Categories")]
        [SerializeField] private Category _sand;
        [SerializeField] private Category _shaleCarb;
        [SerializeField] private Category _bioProd;
        [SerializeField] private Category _orgPres;
        [SerializeField] private Category _provDepos;
        [SerializeField] private Category _none;
        
        [SerializeField, Space] private Image[] _borders;
        [SerializeField] private ElementRatioInput _inputPrefab;

        /// <summary>
        /// A new array is built on each access. Category is a struct, so these are copies, but the
        /// RectTransforms and texts inside them are the same scene objects, so changing their text
        /// or active state still works.
        /// </summary>
        private Category[] Categories => new[]
        {
            _sand,
            _shaleCarb,
            _bioProd,
            _orgPres,
            _provDepos,
            _none,
        };

        private Pool<ElementRatioInput> _uiPool;
        /// <summary>
        /// The pool is created on first use. New tiles are instantiated under the None category's
        /// layout, and returned tiles are only deactivated.
        /// </summary>
        private Pool<ElementRatioInput> UiPool => _uiPool ??= new Pool<ElementRatioInput>(
            () => Instantiate(_inputPrefab, _none.Layout),
            _ => { },
            i => i.gameObject.SetActive(false)
        );

        public void SetTheme(IUiStyle style)
        {
            _specName.StyleTextKeepSize();
            _specDescription.StyleTextKeepSize();
            _specsDescriptionScrollRect.StyleScrollRect(style);
            _specsScrollIndicators.ForEach(i => i.color = style.UiMedium);
            _borders.ForEach(i => i.color = style.IconColor.Alpha(0.5f));
            Categories.ForEach(i =>
            {
                if (i.Header != null) i.Header.StyleTextKeepSize();
            });
            LayoutUiItems.ForEach(i => i.SetTheme(style));
        }

        private Func<IPlotItem, string> _getDisplayName;
        
        public void SetLayout(ElementRatio[] elements, Func<IPlotItem, string> getDisplayName)
        {
            _getDisplayName = getDisplayName;
            // Earlier tiles are released and the map cleared before refilling. This keeps repeated
            // SetLayout calls from keeping old tiles and from making Dictionary.Add throw on a
            // ratio seen before. A ratio listed twice in elements would still throw.
            _layout.Values.ReturnToPool(UiPool);
            _layout.Clear();
            
            foreach (var c in Categories)
            {
                if (c.Header != null) c.Header.text = PlotUtility.Name(c.RatioCategory);
                c.RectTr.gameObject.SetActive(false);
            }

            foreach (var item in elements)
            {
                var ui = UiPool.Get().Init(item);
                // Each ratio's category must match one of the six serialized categories. Otherwise
                // FirstOrDefault returns a default Category whose RectTransform fields are null.
                var category = GetUi(item.Category);
                ui.RectTr.SetParent(category.Layout);
                ui.RectTr.SetAsLastSibling();
                ui.gameObject.SetActive(true);
                category.RectTr.gameObject.SetActive(true);
                _layout.Add(item, ui);
                // The foreach variable is fresh on each iteration, so each tile's hover callback
                // previews its own ratio.
                ui.IsHovered.OnChanged = isHovered => SetHovered(isHovered, item);
            }

            InitLayout(elements);
            SetHovered(true, elements.GetFirst());
        }

        /// <summary>
        /// Re-initialises the tile that SetLayout created for this ratio. A ratio not passed to the
        /// latest SetLayout is not in the dictionary and makes the lookup throw.
        /// </summary>
        protected override ElementRatioInput GetAndInitUiItem(ElementRatio item) => _layout[item].Init(item);
        
        private readonly Dictionary<ElementRatio, ElementRatioInput> _layout = new Dictionary<ElementRatio, ElementRatioInput>();

        private Category GetUi(RatioCategory category) => Categories.FirstOrDefault(c => c.RatioCategory == category);

        private void SetHovered(bool isHovered, ElementRatio ratio)
        {
            // A None ratio shows only Element1's name. A formula ratio shows "Symbol: name1
            // operator name2", with names from the function given to SetLayout.
            string GetNamePreview() =>
                ratio.Formula switch
                {
                    RatioFormula.None => _getDisplayName(ratio.Element1),
                    RatioFormula.Fraction or RatioFormula.Difference =>
                        $"{ratio.Symbol}: {_getDisplayName(ratio.Element1)} {PlotUtility.GetSymbol(ratio.Formula)} {_getDisplayName(ratio.Element2)}",
                    _ => throw new ArgumentOutOfRangeException()
                };

            string GetDescription()
            {
                // A failing glossary lookup is logged and replaced with fallback text, so the
                // panel still updates.
                try
                {
                    return ElementRatios.GetGlossaryDescription(ratio);
                }
                catch (Exception ex)
                {
                    Debug.LogError(ex);
                    return "No references available";
                }
            }

            // On hover exit with a selection, the panel reverts to the first selected ratio.
            // Without a selection, it keeps showing the ratio just left.
            if (!isHovered && HasSelection) ratio = Selection.First();
            _specColorIndicator.color = ratio.Color;
            _specName.text = GetNamePreview();
            _specDescription.text = GetDescription();
        }
    }
}
