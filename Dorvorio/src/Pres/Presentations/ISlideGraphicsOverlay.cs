/*
 * Slide overlay with a background image reference Guid and a settable image fit mode.
 */
using System;
using Dorvorio.Pres.MonoBehaviours.UI.Modals;

namespace Dorvorio.Pres.Presentations
{
    public interface ISlideGraphicsOverlay
    {
        public Guid BackgroundImageReferenceId { get; }
        public ImageFitSetting BackgroundImageFit { set; get; }
    }
}
