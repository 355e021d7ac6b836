using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Core.Util;
using Dorvorio.Pres.MonoBehaviours.UI.Utility;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Dockables
{
    /// <summary>
    /// The one overlay that shows where a dragged panel would dock (the half of the hovered block
    /// on the hovered side) or where a dragged widget would stick (an edge strip or a corner of its
    /// parent). The main canvas makes it once; the static calls act on that instance.
    /// </summary>
    public class DockHighlight
    {
        private const float WidgetHighlightThickness = 10f;

        private static DockHighlight _instance;

        private Image _image;
        private RectTransform _home;
        private Color _validColor = new Color(1f, 1f, 1f, 0.3f);
        private Color _invalidColor = new Color(1f, 0f, 0f, 0.3f);

        private RectTransform RectTr => _image.rectTransform;

        /// <summary>
        /// The overlay lives in front of the canvas content and hides when a dragged panel is
        /// dropped.
        /// </summary>
        public DockHighlight Init()
        {
            var mainCanvas = UiManager.Instance.Canvases.MainCanvas;
            _home = mainCanvas.UiFront ? mainCanvas.UiFront : mainCanvas.RectTr;
            _image = UiSetupProvider.NewImageObject("DockHighlight", _home);
            _image.raycastTarget = false;
            _image.gameObject.SetActive(false);
            _instance = this;

            UiPanel.DraggedPanel.OnChanged += panel =>
            {
                if (panel == null) SetHighlightActive(false);
            };
            return this;
        }

        public void SetTheme(IUiStyle style)
        {
            _validColor = style.UiActivePrimary.Alpha(0.3f);
            _invalidColor = style.UiRed.Alpha(0.3f);
        }

        /// <summary>
        /// Hiding also takes the overlay back to its home, so it is not destroyed with a block it
        /// was shown on.
        /// </summary>
        public static void SetHighlightActive(bool active)
        {
            if (_instance == null || !_instance._image) return;
            if (!active) _instance.RectTr.SetParent(_instance._home, false);
            _instance._image.gameObject.SetActive(active);
        }

        public static void SetParent(RectTransform parent)
        {
            if (_instance == null || !_instance._image || !parent) return;
            _instance.RectTr.SetParent(parent, false);
            _instance.RectTr.SetAsLastSibling();
            _instance.RectTr.localScale = Vector3.one;
        }

        /// <summary>
        /// Covers the half of the target block on the docking side, tinted by whether the block
        /// has room for the dragged one.
        /// </summary>
        public static void SetHighlight(DockValidation validation)
        {
            if (_instance == null) return;
            if (!validation.IsActive || !validation.Section)
            {
                SetHighlightActive(false);
                return;
            }

            SetParent(validation.Section.RectTr);
            var rectTr = _instance.RectTr.Stretch();
            switch (validation.Alignment.GetAlignment())
            {
                case Alignment.Top:
                    rectTr.SetAnchorMinY(0.5f);
                    break;
                case Alignment.Bottom:
                    rectTr.SetAnchorMaxY(0.5f);
                    break;
                case Alignment.Left:
                    rectTr.SetAnchorMaxX(0.5f);
                    break;
                case Alignment.Right:
                    rectTr.SetAnchorMinX(0.5f);
                    break;
            }
            rectTr.ResetOffset();

            _instance._image.color = validation.IsValid ? _instance._validColor : _instance._invalidColor;
            SetHighlightActive(true);
        }

        /// <summary>
        /// A strip along the edge, or a square in the corner, of the current parent.
        /// </summary>
        public static void SetWidgetHighlight(CornerAlignment alignment)
        {
            if (_instance == null) return;
            if (alignment == CornerAlignment.None)
            {
                SetHighlightActive(false);
                return;
            }

            var rectTr = _instance.RectTr;
            if (AlignmentUtils.IsCorner(alignment))
            {
                var corner = (alignment.Vector() + Vector2.one) / 2f;
                rectTr.SetAnchors(corner);
                rectTr.pivot = corner;
                rectTr.anchoredPosition = Vector2.zero;
                rectTr.sizeDelta = Vector2.one * WidgetHighlightThickness * 3;
            }
            else
            {
                rectTr.sizeDelta = Vector2.one * WidgetHighlightThickness;
                rectTr.SetAnchorAlignment(alignment.GetAlignment());
            }

            _instance._image.color = _instance._validColor;
            _instance._image.gameObject.SetActive(true);
        }
    }
}
