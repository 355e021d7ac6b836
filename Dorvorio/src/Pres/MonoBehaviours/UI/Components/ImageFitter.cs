using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Components
{
    /// <summary>
    /// Shows a sprite in an image whose AspectRatioFitter keeps the sprite's aspect ratio.
    /// </summary>
    public class ImageFitter : MonoBehaviour
    {
        [SerializeField] private Image _image;
        [SerializeField] private AspectRatioFitter _fitter;

        private RectTransform _rectTr;
        private RectTransform RectTr => _rectTr ? _rectTr : _rectTr = GetComponent<RectTransform>();

        public Image Image => _image;

        public Sprite Sprite
        {
            get => _image.sprite;
            set
            {
                _image.sprite = value;
                _fitter.aspectRatio = AspectRatio;
            }
        }

        public AspectRatioFitter.AspectMode AspectMode
        {
            get => _fitter.aspectMode;
            set => _fitter.aspectMode = value;
        }

        /// <summary>
        /// Width over height of the sprite; 1 without a sprite.
        /// </summary>
        private float AspectRatio => Sprite && Sprite.rect.height > 0 ? Sprite.rect.width / Sprite.rect.height : 1f;

        /// <summary>
        /// The size for a width of 1, e.g. (1, 0.5) for a sprite twice as wide as it is high.
        /// </summary>
        public Vector2 AspectByWidth => new Vector2(1f, 1f / AspectRatio);

        /// <summary>
        /// Sets the width and the height that keeps the aspect ratio.
        /// </summary>
        public float Width
        {
            get => RectTr.sizeDelta.x;
            set => RectTr.sizeDelta = AspectByWidth * value;
        }
    }
}
