/*
 * Full-screen modal that shows one slideshow image at a time, taken from either a sprite array or
 * an ImageCollectionLoader, never both. Each SetSlideshow picks one source, clears the other and
 * calls Show. Show wraps the index, updates the buttons and counter, and sets the image. With a
 * loader, images arrive by callback, and a callback that arrives after the user has moved on is
 * dropped. The static IsLightboxOpen follows the modal's open state.
 */
using Dorvorio.Pres.MonoBehaviours.UI.Popups;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Resolution = Dorvorio.Pres.MonoBehaviours.UI.Popups.Resolution;

namespace Dorvorio.Pres.MonoBehaviours.UI.Modals
{
    /// <summary>
    /// Shows images over the whole view, one at a time, with previous and next buttons. The
    /// images are either given as sprites or loaded from an ImageCollectionLoader.
    /// </summary>
    public class LightboxModal : ModalBase
    {
        [SerializeField] private Image _image;
        [SerializeField] private AspectRatioFitter _aspectRatioFitter;
        [SerializeField] private Button _previousButton;
        [SerializeField] private Button _nextButton;
        [SerializeField] private TMP_Text _counterText;

        private Sprite[] _sprites;
        private ImageCollectionLoader _loader;
        private int _index;
        private ImageFitSetting _fit = ImageFitSetting.Fit;

        /// <summary>
        /// True while the lightbox is shown; slide shortcuts are not taken then.
        /// </summary>
        public static bool IsLightboxOpen { get; private set; }

        public override string ModalHeader => string.Empty;
        public override Vector2 ModalSize => new Vector2(Screen.width, Screen.height);

        /// <summary>
        /// The loader takes precedence over the sprites; with neither set the count is 0.
        /// </summary>
        private int Count => _loader?.Count ?? _sprites?.Length ?? 0;

        public override void Init()
        {
            // Updates the static flag on every change of IsOpen, so it holds only once Init has
            // run.
            IsOpen.OnValueChanged += () => IsLightboxOpen = IsOpen;
            // The buttons just pass the index plus or minus one; Show does the wrapping.
            _previousButton.onClick.AddListener(() => Show(_index - 1));
            _nextButton.onClick.AddListener(() => Show(_index + 1));
        }

        public override void SetTheme(IUiStyle style)
        {
            _previousButton.StyleButton(style, SelectableStyle.Icon);
            _nextButton.StyleButton(style, SelectableStyle.Icon);
            _counterText.StyleText();
        }

        public void SetOpen() => ModalsContainer.Open<LightboxModal>();

        public void SetSlideshow(Sprite[] sprites)
        {
            _loader = null;
            _sprites = sprites;
            // Sprite slideshows always use Fit.
            _fit = ImageFitSetting.Fit;
            Show(0);
        }

        public void SetSlideshow(ImageCollectionLoader loader, int startIndex, ImageFitSetting fit)
        {
            _sprites = null;
            _loader = loader;
            _fit = fit;
            Show(startIndex);
        }

        /// <summary>
        /// Steps wrap around, so next on the last image shows the first.
        /// </summary>
        private void Show(int index)
        {
            var count = Count;
            // Both buttons are hidden when there are fewer than two images.
            _previousButton.gameObject.SetActive(count > 1);
            _nextButton.gameObject.SetActive(count > 1);
            if (count == 0)
            {
                _image.sprite = null;
                _counterText.text = string.Empty;
                return;
            }

            // The double modulo also wraps negative indices. Example: with count 5, index -1 gives
            // (-1 % 5 + 5) % 5 = 4, and index 5 gives 0.
            _index = (index % count + count) % count;
            // The counter is 1-based and left empty for a single image.
            _counterText.text = count > 1 ? $"{_index + 1} / {count}" : string.Empty;
            if (_loader != null)
            {
                // The index is copied at request time so the callback can compare it with the
                // current one. Example: image 2 is requested, the user steps to 3, and image 2
                // then arrives and is not shown.
                var shownIndex = _index;
                _loader.Load(shownIndex, Resolution.High, sprite =>
                {
                    if (shownIndex == _index) SetImage(sprite);
                });
            }
            else
            {
                SetImage(_sprites[_index]);
            }
        }

        private void SetImage(Sprite sprite)
        {
            _image.sprite = sprite;
            // A null sprite clears the image and leaves the fitter as it was.
            if (sprite == null) return;

            var rect = sprite.rect;
            // The ratio is width over height, with 1 used for a zero height. Example: 1920 by 1080
            // gives about 1.78.
            _aspectRatioFitter.aspectRatio = rect.height > 0 ? rect.width / rect.height : 1;
            // Fill makes the image cover the parent, which may crop it. Any other setting fits the
            // whole image inside.
            _aspectRatioFitter.aspectMode = _fit == ImageFitSetting.Fill
                ? AspectRatioFitter.AspectMode.EnvelopeParent
                : AspectRatioFitter.AspectMode.FitInParent;
        }
    }
}
