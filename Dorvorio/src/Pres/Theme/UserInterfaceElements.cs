using Dorvorio.Core.Util;
using UnityEngine;

namespace Dorvorio.Pres.Theme
{
    /// <summary>
    /// Theme asset holding the shapes the interface is built from: button and input fills, window
    /// fills and outlines, the tooltip arrow, and a fill for each side and corner a widget can
    /// stick to.
    /// </summary>
    [CreateAssetMenu(menuName = "Dorrevia/Theme/Assets/User Interface Elements")]
    public class UserInterfaceElements : ScriptableObject
    {
        [SerializeField] private Sprite _buttonFill;
        [SerializeField] private Sprite _inputElementFill;
        [SerializeField] private Sprite _tooltipArrow;

        [SerializeField] private Sprite _freeWindowFill;
        [SerializeField] private Sprite _freeWindowOutline;
        [SerializeField] private Sprite _freeWindowHeaderFill;
        [SerializeField] private Sprite _dockedWindowFill;
        [SerializeField] private Sprite _dockedWindowOutline;
        [SerializeField] private Sprite _dockedWindowHeaderFill;

        /// <summary>
        /// Fills with the named side or corner left square, for a widget stuck there.
        /// </summary>
        [SerializeField] private Sprite _topFill;
        [SerializeField] private Sprite _leftFill;
        [SerializeField] private Sprite _rightFill;
        [SerializeField] private Sprite _bottomFill;
        [SerializeField] private Sprite _topLeftFill;
        [SerializeField] private Sprite _topRightFill;
        [SerializeField] private Sprite _bottomLeftFill;
        [SerializeField] private Sprite _bottomRightFill;

        public Sprite ButtonFill => _buttonFill;
        public Sprite InputElementFill => _inputElementFill;
        public Sprite TooltipArrow => _tooltipArrow;
        public Sprite FreeWindowFill => _freeWindowFill;
        public Sprite FreeWindowOutline => _freeWindowOutline;
        public Sprite FreeWindowHeaderFill => _freeWindowHeaderFill;
        public Sprite DockedWindowFill => _dockedWindowFill;
        public Sprite DockedWindowOutline => _dockedWindowOutline;
        public Sprite DockedWindowHeaderFill => _dockedWindowHeaderFill;

        /// <summary>
        /// The fill squared at the given side or corner; None gives the plain button fill.
        /// </summary>
        public Sprite GetSpriteFromAlignment(CornerAlignment alignment)
        {
            switch (alignment)
            {
                case CornerAlignment.Top:
                    return _topFill;
                case CornerAlignment.Left:
                    return _leftFill;
                case CornerAlignment.Right:
                    return _rightFill;
                case CornerAlignment.Bottom:
                    return _bottomFill;
                case CornerAlignment.TopLeft:
                    return _topLeftFill;
                case CornerAlignment.TopRight:
                    return _topRightFill;
                case CornerAlignment.BottomLeft:
                    return _bottomLeftFill;
                case CornerAlignment.BottomRight:
                    return _bottomRightFill;
                default:
                    return _buttonFill;
            }
        }
    }
}
