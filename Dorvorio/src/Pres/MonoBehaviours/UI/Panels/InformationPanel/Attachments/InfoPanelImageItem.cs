/*
 * Pooled row for one attached image. Init first calls Clear to drop any earlier binding, then
 * shows the given image and name and subscribes to the shared loader's OnImageLoaded. It replaces
 * its thumbnail only for images loaded at its own index. Opening hands the same loader and index
 * to the lightbox, so the slideshow starts at this image. Delete asks the web client to delete the
 * content and raises OnDeletedImage on success.
 */
using System;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Pres.MonoBehaviours.UI.Modals;
using Dorvorio.Pres.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Panels.InformationPanel.Attachments
{
    /// <summary>
    /// One attached image: its thumbnail from the shared loader and its name. Clicking opens the
    /// images in the lightbox at this one; delete removes the attachment.
    /// </summary>
    public class InfoPanelImageItem : MonoBehaviour
    {
        [SerializeField] private Image _image;
        [SerializeField] private TMP_Text _nameText;
        [SerializeField] private Button _openButton;
        [SerializeField] private Button _deleteButton;

        private ImageCollectionLoader _loader;
        /// <summary>
        /// The handler is kept so Clear can unsubscribe the same delegate instance; a new lambda
        /// would not match.
        /// </summary>
        private Action<string, Sprite, int> _onImageLoaded;
        private ImageWithFileName _imageData;
        private int _index;

        public Action OnDeletedImage;

        public string FileName => _imageData?.FileName;

        public InfoPanelImageItem Init(ImageCollectionLoader loader, int index, ImageWithFileName image)
        {
            Clear();
            _loader = loader;
            _index = index;
            _imageData = image;
            _nameText.text = image.FileName;
            _image.sprite = image.Image;
            _onImageLoaded = (_, sprite, loadedIndex) =>
            {
                // The _image check uses Unity's bool conversion, which skips the update once the
                // Image is destroyed.
                if (loadedIndex == _index && _image) _image.sprite = sprite;
            };
            _loader.OnImageLoaded += _onImageLoaded;

            _openButton.onClick.AddListener(OpenInLightbox);
            _deleteButton.onClick.AddListener(Delete);
            return this;
        }

        private void OpenInLightbox()
        {
            var lightbox = UiManager.Instance.Modals.GetModal<LightboxModal>();
            // The lightbox is opened before its slideshow is set.
            lightbox.SetOpen();
            lightbox.SetSlideshow(_loader, _index, ImageFitSetting.Fit);
        }

        private void Delete()
        {
            // Disabled while the request is out so no second delete starts; the callback enables
            // it again on either result.
            _deleteButton.interactable = false;
            SessionManager.Instance.WebClient.DeleteContent(_imageData.Reference.ContentId, (_, res) =>
            {
                _deleteButton.interactable = true;
                if (res.IsNonNullAndSuccess()) OnDeletedImage?.Invoke();
                else Debug.LogError($"Failed deleting image {FileName}. {res.FormatMessage()}");
            });
        }

        /// <summary>
        /// Unhooks the item from its loader and buttons, ready to go back to the pool.
        /// </summary>
        public InfoPanelImageItem Clear()
        {
            if (_loader != null) _loader.OnImageLoaded -= _onImageLoaded;
            _loader = null;
            _imageData = null;
            // Cleared so a pooled item no longer notifies its previous owner.
            OnDeletedImage = null;
            _openButton.onClick.RemoveAllListeners();
            _deleteButton.onClick.RemoveAllListeners();
            _image.sprite = null;
            return this;
        }
    }
}
