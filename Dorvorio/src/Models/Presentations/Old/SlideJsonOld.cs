using Dorvorio.Models.ApplicationSettings.Navigation;
using Dorvorio.Models.Media;
using Dorvorio.Pres.Presentations;

namespace Dorvorio.Models.Presentations.Old
{
    /// <summary>
    /// A slide of the first presentation format: the camera state and the image shown over it.
    /// </summary>
    public class SlideJsonOld
    {
        public string Name;
        public int Number;
        public float EnterSpeed;
        public NavigationPropertiesJson Navigation;
        public ImageJson Image;

        /// <summary>
        /// The image becomes the slide's background, kept in the slide instead of the content
        /// library.
        /// </summary>
        public Slide ToSlideNew()
        {
            var slide = new Slide(new Slide.State
            {
                Name = Name,
                SlideNumber = Number,
                EnterSpeed = EnterSpeed,
                NavigationProperties = Navigation?.ToNiceObject()
            });

            if (Image != null && Image.HasData)
            {
                slide.OldSlideImageFix = true;
                slide.GraphicsOverlay.BackgroundImage.SetOldSlideImageFix(Image.ToNiceObject());
            }

            return slide;
        }
    }
}
