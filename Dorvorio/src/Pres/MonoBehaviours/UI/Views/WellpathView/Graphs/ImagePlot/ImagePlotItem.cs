/*
 * Shows one image in a well-path plot. The image is loaded at medium resolution from a UrlSprite
 * into an image fitter. BaseInit sets the fitter's aspect mode, Init starts the load, and Clear
 * removes SetSprite from the sprite's OnUpdated event.
 */
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.MonoBehaviours.UI.Popups;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Startup;
using UnityEngine;
using UnityEngine.UI;
using Resolution = Dorvorio.Pres.MonoBehaviours.UI.Popups.Resolution;

namespace Dorvorio.Pres.MonoBehaviours.UI.Views.WellpathView.Graphs.ImagePlot {
    public class ImagePlotItem : MonoBehaviour {

        private RectTransform _rectTr;
        [SerializeField] private ImageFitter _image;

        private UrlSprite _urlSprite;
        
        public RectTransform RectTr => _rectTr ?? (_rectTr = gameObject.GetComponent<RectTransform>());

        public ImagePlotItem BaseInit() {
            // EnvelopeParent scales the image to cover its parent fully while keeping its aspect
            // ratio, so edges may overflow.
            _image.AspectMode = AspectRatioFitter.AspectMode.EnvelopeParent;
            return this;
        }

        public void Init(UrlSprite urlSprite) {
            _urlSprite = urlSprite;
            // The loaded sprite arrives through the SetSprite callback.
            urlSprite.GetSprite(SetSprite, Resolution.Medium);
            SetTheme(ApplicationSettings.Theme.UiStyle);
        }

        

        public void SetTheme(IUiStyle style) {
        }
        
        private void SetSprite(Sprite sprite) {
            _image.Sprite = sprite;
        }

        public void Clear() {
            // This needs a prior Init, since _urlSprite is only assigned there.
            _urlSprite.OnUpdated -= SetSprite;
        }
    }
}
