/*
 * Tracks which uploaded image a slide uses as its background and how that image is fitted.
 * ImageReference turns a content id into a URL by searching document references, holds an optional
 * UrlSprite for that URL and reports its loading state. It can also upload new image bytes and
 * adopt the resulting id. SlideGraphicsOverlay owns one ImageReference and a watched fit setting,
 * copies both from an ISlideGraphicsOverlay state, and raises OnAnyChange when either one changes
 * after construction.
 */
using System;
using System.Linq;
using Dorvorio.Pres.MonoBehaviours.UI.Modals;
using Dorvorio.Pres.MonoBehaviours.UI.Popups;
using Dorvorio.Pres.Utils;
using UnityEngine;
using UnityEngine.UI;
using Resolution = Dorvorio.Pres.MonoBehaviours.UI.Popups.Resolution;

namespace Dorvorio.Pres.Presentations
{
    public class ImageReference : IDisposable
    {
        public Guid Id { get; private set; }
        /// <summary>
        /// Invoked with the new id whenever AssignId or ClearImage runs, including when that id is
        /// Guid.Empty.
        /// </summary>
        public Action<Guid> OnReferenceChanged;

        public string Url => _urlSprite?.Url; 
        
        private UrlSprite _urlSprite;
        public Action<Sprite> OnSpriteUpdated;
        public readonly Core.Watchables.BoolWatchable IsLoading = new();
        readonly Core.Watchables.BoolWatchable _hasPendingDataUpload = new();
        bool _keepLoaded;

        void RefreshIsLoading()
        {
            // The reference counts as loading while an upload is pending or while the current
            // UrlSprite reports loading; with no UrlSprite, only the upload flag counts.
            IsLoading.Value = _hasPendingDataUpload || (_urlSprite?.IsLoading ?? false);
        }

        public bool HasValidId  => Id != Guid.Empty;
        
        public ImageReference(Guid contentId)
        {
            _hasPendingDataUpload.OnValueChanged += RefreshIsLoading;
            AssignId(contentId);
        }
        
        public void SetKeepSpriteLoaded(bool keepLoaded)
        {
            // Turning this on requests a sprite at Medium with OnSpriteUpdated as the callback.
            // Turning it off disposes the UrlSprite but, unlike ClearImage, keeps the field and
            // the id.
            _keepLoaded = keepLoaded;
            if (_keepLoaded)
                _urlSprite?.GetSprite(OnSpriteUpdated, Resolution.Medium);
            else
                _urlSprite?.Dispose();
        }
        
        internal void AssignId(Guid id)
        {
            Id = id;
            OnReferenceChanged?.Invoke(id);
            // The URL lookup is asynchronous and runs only for a non-empty id. An empty id still
            // notifies listeners but leaves any existing UrlSprite in place.
            if(HasValidId) GetImageUrl(id, AssignImageUrl);
        }

        public void SetOldSlideImageFix(Texture2D tex) //old slides have textures directly saved in the background image
        {
            _urlSprite?.Dispose();
            _urlSprite = new UrlSprite("");
            _urlSprite.DownloadType = UrlSprite.LoadType.Content;
            _urlSprite.UpdateSprite(tex.GetSprite());
        }
        
        public Sprite GetImage()
        {
            // A UrlSprite must exist when this is called; after ClearImage, or before the first
            // URL has been resolved, the field is null.
            return _urlSprite.Sprite;
        }

        void AssignImageUrl(string url)
        {
            // The old sprite's listeners and highest requested resolution carry over to the
            // replacement, with Medium as the default when there was no old sprite, so subscribers
            // keep getting updates across URL changes.
            var onUpdated = _urlSprite?.OnUpdated;
            var currentMaxRes = _urlSprite?.CurrentMaxResolution ?? Resolution.Medium;
            _urlSprite?.Dispose();
            _urlSprite = new UrlSprite(url);
            _urlSprite.DownloadType = UrlSprite.LoadType.Content;
            
            _urlSprite.OnUpdated = onUpdated + OnSpriteUpdated;
            _urlSprite.OnUpdated += _ => RefreshIsLoading();
            if(_keepLoaded) _urlSprite.GetSprite(null, currentMaxRes);
        }

        public void UploadNewImage(string fileName, byte[] imageData, Guid presentationId)
        {
             // This raises IsLoading at once. Every exit path of the upload and search callbacks
             // below lowers it again.
             _hasPendingDataUpload.Value = true;

             Guid contentId = Guid.NewGuid();
             
             Core.Managers.AppManagers.DataManager.Instance.UploadDocumentAndCreateImageMapping(
                contentId,
                presentationId,
                Shared.Models.Internal.ContentTypeConstants.Presentation,
                string.Empty,
                string.Empty,
                imageData,
                fileName,
                string.Empty,
                Core.Managers.AppManagers.SessionManager.Instance.CurrentUserInfo.EmailAddress,
                (bool success) =>
                {
                    if(!success)
                    {
                        _hasPendingDataUpload.Value = false;
                        Debug.LogError($"{nameof(ImageReference)}.{nameof(UploadNewImage)} was unsuccessful");
                        return;
                    }
                    
                    Debug.Log("UploadNewImage.ImageUploadFinished");
                    // AssignId starts its own lookup through GetImageUrl. The search below runs
                    // separately and is the one that clears the pending flag once an image
                    // reference is found.
                    AssignId(contentId);
                    var search = new Models.API.Filter.SearchFilterDto(
                            new Shared.Models.API.Content.QueryParameterDto("and", "ContentType", "=", Shared.Models.Internal.ContentTypeConstants.DocRef),
                            new Shared.Models.API.Content.QueryParameterDto("and", "ContentId", "=", contentId)
                        );
                    Core.Managers.AppManagers.SessionManager.Instance.WebClient.Search(search, (req, res) =>
                    {
                        if (res.IsSuccess)
                        {
                            Debug.Log("UploadNewImage.ImageUploadFinished: SessionManager.Instance.WebClient.Search");
                            var resultModel = Newtonsoft.Json.JsonConvert.DeserializeObject<Models.API.Content.GetDocumentReferenceModel>(res.DataAsText);
                            var references = resultModel.result.Select(x=>new Models.Media.DocumentReferenceFull(x)).ToList();
                            // The first reference with an image extension is used. Returning here
                            // skips the reset below, which handles a failed search or a search
                            // with no image match.
                            foreach (var reference in references)
                            {
                                if (SlideGraphicsOverlay.HasImageExtension(reference.Extension))
                                {
                                    var url = reference.Url;
                                    AssignImageUrl(url);
                                    _hasPendingDataUpload.Value = false;
                                    Debug.Log("UploadNewImage.ImageUploadFinished: found image");
                                    return;
                                }
                            }
                        }
                        _hasPendingDataUpload.Value = false;
                    });
                });
        }

        public void ClearImage()
        {
            _urlSprite?.Dispose();
            _urlSprite = null;
            // Listeners are notified with Guid.Empty, but the upload flag and IsLoading stay as
            // they are.
            Id = Guid.Empty;
            OnReferenceChanged?.Invoke(Id);
        }

        public void RemoveAllListeners()
        {
            // Only the IsLoading listeners are removed; the OnReferenceChanged and OnSpriteUpdated
            // delegates stay attached.
            IsLoading.RemoveAllListeners();
        }

        public void Dispose()
        {
            SetKeepSpriteLoaded(false);
        }


        /// <summary>
        /// Calls onGotUrl at most once, with the URL of the first result whose extension looks like
        /// an image. If the request fails or no result is an image, the callback is never called.
        /// </summary>
        public static void GetImageUrl(Guid contentId, Action<string> onGotUrl)
        {
            var search = new Models.API.Filter.SearchFilterDto(
                new Shared.Models.API.Content.QueryParameterDto("and", "ContentType", "=", Shared.Models.Internal.ContentTypeConstants.DocRef),
                new Shared.Models.API.Content.QueryParameterDto("and", "ContentId", "=", contentId)
            );
            Core.Managers.AppManagers.SessionManager.Instance.WebClient.Search(search, (req, res) =>
            {
                if (res.IsSuccess)
                {
                    var resultModel = Newtonsoft.Json.JsonConvert.DeserializeObject<Models.API.Content.GetDocumentReferenceModel>(res.DataAsText);
                    var references = resultModel.result.Select(x=>new Models.Media.DocumentReferenceFull(x)).ToList();
                    foreach (var reference in references)
                    {
                        if (SlideGraphicsOverlay.HasImageExtension(reference.Extension))
                        {
                            var url = reference.Url;
                            onGotUrl?.Invoke(url);
                            return;
                        }
                    }
                }
            });
        }
    }


    public class SlideGraphicsOverlay : ISlideGraphicsOverlay
    {
        public readonly ImageReference BackgroundImage;
        public Guid BackgroundImageReferenceId { get; private set; }
        public readonly Core.Watchables.SWatchable<ImageFitSetting> WBackgroundImageFit = new Core.Watchables.SWatchable<ImageFitSetting>();
        public ImageFitSetting BackgroundImageFit
        {
            get => WBackgroundImageFit.Value;
            set => WBackgroundImageFit.Value = value;
        }

        public bool HasOverlayGraphics => BackgroundImage.HasValidId;

        public Action OnAnyChange;

        public SlideGraphicsOverlay() : this(new State()) { }
        
        public SlideGraphicsOverlay(ISlideGraphicsOverlay state)
        {
            // This runs before BackgroundImage exists, so the null-conditional AssignId in
            // ChangeTo is skipped and the fit is set before its change handler is attached.
            // Neither step raises OnAnyChange during construction.
            ChangeTo(state);
            
            BackgroundImage = new ImageReference(state.BackgroundImageReferenceId);
            // Keeps BackgroundImageReferenceId equal to the reference's id on later changes,
            // including clears and completed uploads.
            BackgroundImage.OnReferenceChanged += id =>
            {
                BackgroundImageReferenceId = id;
                OnAnyChange?.Invoke();
            };
            WBackgroundImageFit.OnValueChanged += () =>
            {
                OnAnyChange?.Invoke();
            };
        }

        public void ChangeTo(ISlideGraphicsOverlay state)
        {
            BackgroundImageReferenceId = state?.BackgroundImageReferenceId ?? Guid.Empty;
            // AssignId triggers the OnReferenceChanged handler, which writes the same id back and
            // raises OnAnyChange.
            BackgroundImage?.AssignId(BackgroundImageReferenceId);
            // A null state falls back to Original.
            BackgroundImageFit = state?.BackgroundImageFit ?? ImageFitSetting.Original;
        }
        
        public static bool HasImageExtension(string extension)
        {
            var toLower = extension.ToLower();
            // A substring test on the lowercased text, so ".JPEG" and "image/png" both match while
            // "gif" does not.
            return toLower.Contains("png") || toLower.Contains("jpg") || toLower.Contains("jpeg");
        }

        public void ClearOverlay()
        {
            // A default State is not null, so the fit becomes the enum's default value rather than
            // the Original fallback, and the id becomes Guid.Empty.
            ChangeTo(new State());
        }

        public struct State : ISlideGraphicsOverlay
        {
            public Guid BackgroundImageReferenceId { get; set; }
            public ImageFitSetting BackgroundImageFit { get; set; }
        }
    }
}
