/*
 * Shows and manages a map object's attachments in an information panel: documents, data files,
 * production profiles, images and comments. InitBase sets up the section drawers, layouts and add
 * buttons, and obtains the shared attachment popup. InitMapObject then moves all event
 * subscriptions from the previous map object to the new one, starts loading attachments and
 * comments, and stores the object. Results come back through events: document and data lists go
 * straight to their layouts, images and comments are rebuilt from pooled items, and each upload
 * flag turning false triggers a reload. Clear passes null to InitMapObject to detach everything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Core.Comments;
using Dorvorio.Core.Managers;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Core.Managers.ContentManagers;
using Dorvorio.Models.Media;
using Dorvorio.Pres.MapObjects;
using Dorvorio.Pres.MonoBehaviours.Map.Content;
using Dorvorio.Pres.MonoBehaviours.UI.Modals.Import;
using Dorvorio.Pres.MonoBehaviours.UI.Popups;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Pres.Utils.Collections;
using Dorvorio.Shared.Models.Internal.DataManagement;
using JetBrains.Annotations;
using Sirenix.Utilities;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using AppManagers = Dorvorio.Core.Managers.AppManagers;
using Resolution = Dorvorio.Pres.MonoBehaviours.UI.Popups.Resolution;

namespace Dorvorio.Pres.MonoBehaviours.UI.Panels.InformationPanel.Attachments
{
    public class MapObjectAttachmentsUi : MonoBehaviour
    {
        [SerializeField]
        private Image _bg = null;

        [SerializeField]
        private ScrollRect _scrollRect = null;

        [SerializeField]
        private TMP_Text _errorText = null;

        [Header("Files/Documents")]
        [SerializeField]
        private AttachmentSectionDrawer _filesDrawer = null;

        [SerializeField]
        private AttachmentsFilesLayout _documentsLayout = null;

        [SerializeField]
        private EventTrigger _fileAttachmentTrigger = null;

        [Header("Data")]
        [SerializeField]
        private AttachmentSectionDrawer _dataDrawer = null;

        [SerializeField]
        private AttachmentsFilesLayout _dataLayout = null;

        [Header("Production profiles")]
        [SerializeField]
        private AttachmentSectionDrawer _prodProfileDrawer = null;

        [SerializeField]
        private AttachmentProductionLayout _prodProfileLayout = null;

        [Header("Images")]
        [SerializeField]
        private AttachmentSectionDrawer _imagesDrawer = null;

        [Header("Comments")]
        [SerializeField]
        private AttachmentSectionDrawer _commentsDrawer = null;

        [SerializeField]
        private RectTransform _commentInputContainer = null;

        [SerializeField]
        private TMP_InputField _commentInputField = null;

        [Header("Prefabs")]
        public InfoPanelImageItem _imageItemPrefab = null;

        public InfoPanelCommentItem _commentItemPrefab = null;

        [Header("Stylables")]
        [SerializeField]
        private TMP_Text[] _textElements = null;

        [SerializeField]
        private Image[] _icons = null;

        /// <summary>
        /// Image items are keyed by image URL; the dictionary is used to return items to the pool
        /// on rebuild and to list the shown file names for the image popup.
        /// </summary>
        private readonly Dictionary<string, InfoPanelImageItem> _imageItems = new Dictionary<string, InfoPanelImageItem>();

        /// <summary>
        /// Keyed by comment ContentId, so a comment id that appears twice in one delivery gets only
        /// one item.
        /// </summary>
        private readonly Dictionary<Guid, InfoPanelCommentItem> _commentItems = new Dictionary<Guid, InfoPanelCommentItem>();

        /// <summary>
        /// Loader for the current image set; each InitImages call disposes it and replaces it, and
        /// OnDestroy disposes it too.
        /// </summary>
        private ImageCollectionLoader _imagesLoader = null;

        private Pool<InfoPanelImageItem> _imageItemPool = null;

        private Pool<InfoPanelCommentItem> _commentItemPool = null;

        private InfoPanelAttachmentPopup _attachmentPopup = null;

        private MapObject _mapObject = null;

        /// <summary>
        /// Raised with the loader once every image of the current set has loaded.
        /// </summary>
        public Action<ImageCollectionLoader> OnImagesLoaded;

        /// <summary>
        /// Set in OnDestroy so that comment deliveries from CommentManager arriving afterwards are
        /// ignored by InitComments.
        /// </summary>
        private bool _isDestroying;

        /// <summary>
        /// The pool is created lazily on first use; new items are instantiated under the images
        /// drawer content, activated when taken and deactivated when returned.
        /// </summary>
        private Pool<InfoPanelImageItem> ImageItemPool =>
            _imageItemPool ?? (_imageItemPool = new Pool<InfoPanelImageItem>(() => Instantiate(_imageItemPrefab, _imagesDrawer.Content), t => t.gameObject.SetActive(true), t => t.gameObject.SetActive(false)));

        /// <summary>
        /// Same pattern as the image pool, with items parented under the comments drawer content.
        /// </summary>
        private Pool<InfoPanelCommentItem> CommentItemPool =>
            _commentItemPool ?? (_commentItemPool = new Pool<InfoPanelCommentItem>(() => Instantiate(_commentItemPrefab, _commentsDrawer.Content), t => t.gameObject.SetActive(true), t => t.gameObject.SetActive(false)));

        /// <summary>
        /// Must run before the add buttons are used, because the popup handlers rely on
        /// _attachmentPopup assigned here.
        /// </summary>
        public void InitBase(DataType dataType)
        {
            _filesDrawer.InitBase();
            _dataDrawer.InitBase();
            _imagesDrawer.InitBase();
            _commentsDrawer.InitBase();
            _documentsLayout.InitBase(_filesDrawer);
            _dataLayout.InitBase(_dataDrawer);

            // The production profile section is wired only for these data types; for others it
            // starts hidden, and InitMapObject can show it again for an object that has a
            // production profile.
            if (dataType is DataType.ProductionProfiles or DataType.CompletionData or DataType.ModelData)
            {
                _prodProfileDrawer.InitBase();
                _prodProfileLayout.InitBase(_prodProfileDrawer, ProdLayoutType.InfoPanel);
                _prodProfileDrawer.AddFileButton.onClick.AddListener(InitProductionProfileAttachmentPopup);
            }
            else
            {
                _prodProfileDrawer.gameObject.SetActive(false);
                _prodProfileLayout.gameObject.SetActive(false);
            }
            
            _attachmentPopup = AppManagers.UiManager.Instance.Canvases.MainCanvas.PopupsContainer.GetPopup<InfoPanelAttachmentPopup>();
            // The documents, data and images add buttons are registered with the one shared popup,
            // each with the method that fills the popup for its own section.
            _attachmentPopup.AddTrigger(_filesDrawer.AddFileButton.EnsureComponent<EventTrigger>(), InitDocumentAttachmentPopup);
            _attachmentPopup.AddTrigger(_dataDrawer.AddFileButton.EnsureComponent<EventTrigger>(), InitDataAttachmentPopup);
            _attachmentPopup.AddTrigger(_imagesDrawer.AddFileButton.EnsureComponent<EventTrigger>(), InitImageAttachmentPopup);
            _commentsDrawer.AddFileButton.onClick.AddListener(TryUploadComment);

            // Starts in normal mode, with the scroll view shown and the error text hidden.
            SetHasErrors(false);
        }

        public void SetTheme(IUiStyle style)
        {
            _bg.color = style.UiMediumDark;
            _scrollRect.StyleScrollRect(style);
            _errorText.StyleText(TextType.Regular);
            _filesDrawer.SetTheme(style);
            _dataDrawer.SetTheme(style);
            _prodProfileDrawer.SetTheme(style);
            _imagesDrawer.SetTheme(style);
            _commentsDrawer.SetTheme(style);
            _documentsLayout.SetTheme(style);
            _dataLayout.SetTheme(style);
            _prodProfileLayout.SetTheme(style);
            _commentInputField.StyleInputField(style);
        }

        public void InitMapObject(MapObject mapObject)
        {
            _documentsLayout.InitMapObject(mapObject);
            _dataLayout.InitMapObject(mapObject);

            // This only switches the section on; nothing here hides it again for an object without
            // a production profile.
            if (mapObject is { HasProductionProfile: true })
            {
                _prodProfileDrawer.gameObject.SetActive(true);
                _prodProfileLayout.gameObject.SetActive(true);
            }

            // _mapObject still holds the previous object here, because it is reassigned only at
            // the end, so these removals target the old subscriptions.
            if (_mapObject != null)
            {
                _mapObject.OnGotDocuments -= _documentsLayout.InitFiles;
                _mapObject.OnGotDataFiles -= _dataLayout.InitFiles;
                _mapObject.OnGotImages -= InitImages;

                // The portfolio manager subscription is made only for objects with a production
                // profile, so its removal mirrors that condition.
                if (_mapObject.HasProductionProfile)
                {
                    var portfolioManager = DataManagerFactory.GetPortfolioManager();
                    portfolioManager.OnProfileAndSetLoading -= InitProductionLayout;
                }
                
                _mapObject.IsLoadingAttachments.OnChanged -= SetIsLoadingAttachments;
                _mapObject.PermissionLoader.OnPermissionLoadingFailed -= SetHasErrorsActive;
                _mapObject.IsUploadingProductionProfile.OnFalse -= TryRefreshAttachments;
                _mapObject.IsUploadingDocument.OnFalse -= TryRefreshAttachments;
                _mapObject.IsUploadingData.OnFalse -= TryRefreshAttachments;
                _mapObject.IsUploadingImage.OnFalse -= TryRefreshAttachments;
            }

            if (mapObject != null)
            {
                mapObject.OnGotDocuments += _documentsLayout.InitFiles;
                mapObject.OnGotDataFiles += _dataLayout.InitFiles;
                mapObject.OnGotImages += InitImages;
                
                if (mapObject.HasProductionProfile)
                {
                    var portfolioManager = DataManagerFactory.GetPortfolioManager();
                    portfolioManager.OnProfileAndSetLoading += InitProductionLayout;
                    // Called with true, which puts the drawer into its loading state until the
                    // portfolio manager reports false and the layout gets filled.
                    InitProductionLayout(true);
                }

                mapObject.IsLoadingAttachments.OnChanged += SetIsLoadingAttachments;
                mapObject.PermissionLoader.OnPermissionLoadingFailed += SetHasErrorsActive;
                mapObject.IsUploadingProductionProfile.OnFalse += TryRefreshAttachments;
                mapObject.IsUploadingDocument.OnFalse += TryRefreshAttachments;
                mapObject.IsUploadingData.OnFalse += TryRefreshAttachments;
                mapObject.IsUploadingImage.OnFalse += TryRefreshAttachments;

                // After loading starts, the current loading and permission-failure states are
                // applied directly, not left until the next change event.
                mapObject.TryLoadAllAttachments();
                SetIsLoadingAttachments(mapObject.IsLoadingAttachments);
                SetHasErrors(mapObject.PermissionLoader.PermissionLoadingFailed);

                // CommentManager delivers comment lists that InitComments filters down to the
                // current object's ContentId; the drawer shows loading until they arrive.
                CommentManager.Instance.OnGotComments += InitComments;
                _commentsDrawer.SetIsLoading(true);
                CommentManager.Instance.LoadCommentsForMapObject(mapObject);
            }

            _mapObject = mapObject;
        }

        [UsedImplicitly]
        private void OnEnable()
        {
            // Re-enabling the panel reloads the current object's attachments; with no object set,
            // this does nothing.
            TryRefreshAttachments();
        }

        private void TryRefreshAttachments()
        {
            _mapObject?.TryLoadAllAttachments();
        }

        /// <summary>
        /// Rebuilds the image section from scratch. Old items are cleared and pooled, a new
        /// thumbnail loader is made for the URLs in array order, and each new item gets its index
        /// into that loader. For example, images [a, b] give items with indexes 0 and 1, and
        /// FileCount 2.
        /// </summary>
        private void InitImages(DocumentReferenceFull[] images)
        {
            _imagesDrawer.SetIsUploading(false);
            
            foreach (var item in _imageItems.Values)
            {
                ImageItemPool.Return(item.Clear());
            }
            _imageItems.Clear();
            
            _imagesLoader?.Dispose();
            _imagesLoader = new ImageCollectionLoader(images.Select(i => i.Url).ToArray(), UrlSprite.LoadType.Thumbnail);
            _imagesLoader.OnImageLoaded += OnImageLoaded;
            _imagesLoader.LoadAll(Resolution.Medium);
            
            for (var i = 0; i < images.Length; i++)
            {
                var img = images[i];
                var index = i;
                var item = ImageItemPool.Get().Init(_imagesLoader, index, new ImageWithFileName(null, img));
                // Deleting an image reloads all attachments, which comes back here through
                // OnGotImages.
                item.OnDeletedImage = _mapObject.TryLoadAllAttachments;
                
                if (!_imageItems.ContainsKey(img.Url))
                {
                    _imageItems.Add(img.Url, item);
                }
                else
                {
                    // The duplicate URL is not added to the dictionary, so the first item stays
                    // the one tracked under that URL.
                    Debug.LogError("Trying to add duplicate image urls");
                }
            }
            
            _imagesDrawer.FileCount = images.Length;
        }

        /// <summary>
        /// Rebuilds the comment section from a CommentManager delivery. For example, a delivery of
        /// 3 comments of which 2 belong to this object sets FileCount to 2 and creates their items
        /// oldest first.
        /// </summary>
        private void InitComments(List<Comment> comments)
        {
            if (_isDestroying) return;
            
            _commentsDrawer.SetIsLoading(false);
            _commentItems.Values.ReturnToPool(CommentItemPool);
            _commentItems.Clear();

            // Sorting by creation date ascending puts the oldest comment at the top of the drawer.
            var commentsForObject = comments.Where(c => c.MapObjectId.Equals(_mapObject.ContentId)).OrderBy(x => x.AuditInfo.DateCreated).ToArray();

            _commentsDrawer.SetIsUploading(false);
            _commentsDrawer.FileCount = commentsForObject.Length;

            foreach (var comment in commentsForObject)
            {
                if (!_commentItems.ContainsKey(comment.ContentId))
                {
                    var item = CommentItemPool.Get().Init(comment);
                    _commentItems.Add(comment.ContentId, item);
                }
            }

            // The input is emptied on every refresh, including the one that follows the user's own
            // upload, and its container is moved to the end so it stays below the comment items.
            _commentInputField.text = string.Empty;
            _commentInputContainer.SetAsLastSibling();
            // Forces the layout to be recalculated now, so the drawer is sized to the new items in
            // this frame.
            LayoutRebuilder.ForceRebuildLayoutImmediate(_commentsDrawer.Content);
        }

        private void InitDocumentAttachmentPopup()
        {
            // The popup gets the object, the target section and the file names already shown in
            // that section.
            _attachmentPopup.InitMapObject(_mapObject, FileSection.Document, _documentsLayout.ExistingFileNames);
        }

        private void InitDataAttachmentPopup()
        {
            _attachmentPopup.InitMapObject(_mapObject, FileSection.DataFile, _dataLayout.ExistingFileNames);
        }

        private void InitProductionProfileAttachmentPopup()
        {
            // Production profiles are added through the import modal rather than the shared popup,
            // set to production-profile import for the current object.
            var modal = AppManagers.UiManager.Instance.Canvases.MainCanvas.ModalsContainer.Open<ImportModal>();
            modal.SetImport(ImportModal.ImportType.ProductionProfile, true, _mapObject);
        }

        private void InitImageAttachmentPopup()
        {
            // The image file names come from the items now shown, not from the map object.
            var images = _imageItems.Values.Select(i => i.FileName).ToArray();
            _attachmentPopup.InitMapObject(_mapObject, FileSection.Image, images);
        }

        private void TryUploadComment()
        {
            // Nothing is uploaded with no object set or with empty or whitespace-only text.
            if (_mapObject == null) return;

            var commentText = _commentInputField.text;
            if (commentText.IsNullOrWhitespace()) return;

            CommentManager.Instance.CreateAndUploadComment(_mapObject, commentText);
            // The uploading state stays on until the next InitComments delivery clears it.
            _commentsDrawer.SetIsUploading(true);
        }

        private void OnImageLoaded(string url, Sprite image, int index)
        {
            // Per-image callbacks are ignored until the loader reports that all images have
            // loaded, so OnImagesLoaded fires once per completed set.
            if (!_imagesLoader.AllLoaded) return;
            OnImagesLoaded?.Invoke(_imagesLoader);
        }

        /// <summary>
        /// The production profile drawer is not included, because its loading state is driven
        /// separately by InitProductionLayout.
        /// </summary>
        private void SetIsLoadingAttachments(bool isLoading)
        {
            _filesDrawer.SetIsLoading(isLoading);
            _dataDrawer.SetIsLoading(isLoading);
            _imagesDrawer.SetIsLoading(isLoading);
        }

        private void SetIsLoadingProductionAttachment(bool isLoading)
        {
            _prodProfileDrawer.SetIsLoading(isLoading);
        }

        /// <summary>
        /// With true, shows the loading state and stops following the layout's permission loading.
        /// With false, follows it again and fills the layout with the profiles and sets the
        /// portfolio manager holds for the current object's ContentId.
        /// </summary>
        private void InitProductionLayout(bool isLoading)
        {
            if (isLoading)
            {
                SetIsLoadingProductionAttachment(true);
                _prodProfileLayout.OnLoadingPermissions -= SetIsLoadingProductionAttachment;
                return;
            }

            _prodProfileLayout.OnLoadingPermissions += SetIsLoadingProductionAttachment;
            var (profiles, sets) = DataManagerFactory.GetPortfolioManager().GetProductionProfileAndSetForMapObject(_mapObject.ContentId);
            _prodProfileLayout.InitProductionLayout(profiles, sets, _mapObject, ProdLayoutType.InfoPanel);
        }

        /// <summary>
        /// Parameterless form, so it can be subscribed to OnPermissionLoadingFailed.
        /// </summary>
        public void SetHasErrorsActive()
        {
            SetHasErrors(true);
        }

        /// <summary>
        /// The two modes are mutually exclusive: in error mode the scroll view is hidden and the
        /// error text shown, and the reverse otherwise.
        /// </summary>
        public void SetHasErrors(bool hasErrors)
        {
            _scrollRect.gameObject.SetActive(!hasErrors);
            _errorText.gameObject.SetActive(hasErrors);
        }

        public void Clear()
        {
            // Passing null removes every subscription from the current object and sets _mapObject
            // to null; the comment subscription is removed separately after that.
            InitMapObject(null);
            CommentManager.Instance.OnGotComments -= InitComments;
        }

        [UsedImplicitly]
        private void OnDestroy()
        {
            // The flag is set before the loader is disposed, so a comment delivery that arrives
            // late is dropped.
            _isDestroying = true;
            _imagesLoader?.Dispose();
        }
    }
}
