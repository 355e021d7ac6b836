using Dorvorio.Models.Media;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.UI.Panels.InformationPanel.Attachments
{
    /// <summary>
    /// An attached image: its document reference and, once loaded, its sprite.
    /// </summary>
    public class ImageWithFileName
    {
        public Sprite Image { get; }
        public DocumentReferenceFull Reference { get; }
        public string FileName => Reference?.Name;

        public ImageWithFileName(Sprite image, DocumentReferenceFull reference)
        {
            Image = image;
            Reference = reference;
        }
    }
}
