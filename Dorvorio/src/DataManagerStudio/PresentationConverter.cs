/*
 * Migrates presentations kept as JSON content files into the cosmos store. Convert resets the list
 * of known presentations and requests all cosmos presentation items. Their callback fills that
 * list, skipping repeated ContentIds, and only on success asks for all presentation content. Every
 * .json file not named PresentationFileName is then downloaded and parsed, first as
 * PresentationJson and, if that throws, as PresentationJsonOld. A result whose ContentId is not
 * already known is saved to cosmos, and after a successful save the content's other files are
 * deleted. Old-format presentations also get any missing slide images uploaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BestHTTP;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Models.API.Content;
using Dorvorio.Models.API.Filter;
using Dorvorio.Models.Media;
using Dorvorio.Models.Presentations;
using Dorvorio.Models.Presentations.Old;
using Dorvorio.Pres.Presentations;
using Dorvorio.Shared.Models.Internal;
using Dorvorio.Shared.Models.API.Content;
using Newtonsoft.Json;
using UnityEngine;

namespace Dorvorio.DataManagerStudio
{
    public class PresentationConverter
    {
        /// <summary>
        /// Presentations already present in cosmos, used to skip content files whose ContentId is
        /// already stored. Set by Convert and filled by the first callback.
        /// </summary>
        private List<Presentation> _cosmosPresentations;
        public void Convert()
        {
            // Reset before the request so a repeated Convert starts from an empty known set.
            _cosmosPresentations = new List<Presentation>();
            SessionManager.Instance.WebClient.GetAllCosmosItemsOfType(ContentTypeConstants.Presentation, GotPresentationsAsCosmosItems);
        }   
        private void GotPresentationsAsCosmosItems(HTTPRequest req, HTTPResponse res)
        {
            if (res.IsSuccess)
            { 
                // The response wraps the items in a result field, which is turned back into a
                // string and deserialized a second time as a PresentationJson array.
                var resultObject = JsonConvert.DeserializeObject<GetCosmosItemsAsStringModel>(res.DataAsText);
                var cosmos = JsonConvert.DeserializeObject<PresentationJson[]>(resultObject.result.ToString());
                foreach (var jp in cosmos)
                {
                    var importedPresentation = jp.ToNiceObject();
                    // When two cosmos items share a ContentId, only the first one is kept.
                    if (!_cosmosPresentations.Any(x => x.ContentId.Equals(importedPresentation.ContentId)))
                    {
                        _cosmosPresentations.Add(importedPresentation);
                    }
                }
                // Content is requested only after the known list is filled, so the ContentId
                // checks made on downloaded files see every cosmos item.
                SessionManager.Instance.WebClient.GetAllContentOfType(ContentTypeConstants.Presentation, GotPresentationsAsContent);
            }
        }
        private void GotPresentationsAsContent(HTTPRequest req, HTTPResponse res)
        {
            if (res.IsSuccess)
            { 
                var results = JsonConvert.DeserializeObject<GetMultipleContentModel>(res.DataAsText).result;
                foreach (var r in results)
                {
                    if (r.files.Any())
                    {
                        foreach (var f in r.files)
                        {
                            // Only files ending in .json are downloaded, and the file named
                            // PresentationFileName is skipped. For example, slides.json is fetched
                            // but slides.png is not.
                            if(!f.fileName.Equals(FileNameConstants.PresentationFileName) && f.fileName.EndsWith(".json"))
                            {
                                var uri = f.url;
                                // Each download completes on its own; a failed download is dropped
                                // without a log entry.
                                SessionManager.Instance.WebClient.GetContentFromUrl(uri, (rq, rs) =>
                                {
                                    if (rs.IsSuccess)
                                    { 
                                        string textData = rs.DataAsText;
                                        ParseAndAddPresentation(textData);                            
                                    }
                                }); 
                            }
                        }
                    }
                }
            }
        }
        private void ParseAndAddPresentation(string textData)
        {
            try
            {
                // Any exception from deserializing or converting in the current format sends the
                // text to the old-format path below.
                var oldObject = JsonConvert.DeserializeObject<PresentationJson>(textData);
                var importedPresentation = oldObject.ToNiceObject();
                if (!_cosmosPresentations.Any(x => x.ContentId.Equals(importedPresentation.ContentId)))
                {
                    SavePresentationToCloud(importedPresentation);
                }
            }
            catch (Exception)
            {
                // Exceptions thrown by the old-format conversion are not caught here and leave
                // this method.
                ConvertOldPresentation(textData);
            }
        }
        private void ConvertOldPresentation(string textData)
        {
            var oldObject = JsonConvert.DeserializeObject<PresentationJsonOld>(textData);
            var importedPresentation = oldObject.ToPresentationNew();
            if (!_cosmosPresentations.Any(x => x.ContentId.Equals(importedPresentation.ContentId)))
            {
                SavePresentationToCloud(importedPresentation);
                // Only old-format slides are checked for images, because SlideJsonOld carries the
                // image bytes (Image.ImageBytes) that are uploaded.
                CheckIfSlideImagesIsUploaded(importedPresentation, oldObject.Slides);
            }
        }
        public void SavePresentationToCloud(Presentation presentation)
        {
            // The presentation is wrapped in PresentationJson, serialized, and stored as UTF-8
            // bytes under PresentationFileName for its ContentId.
            var presentationJson = new PresentationJson(presentation);
            string jsonString = JsonConvert.SerializeObject(presentationJson);
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(jsonString);
            // The id is copied into a local so the save callback knows which content to clean up.
            var pid = presentation.ContentId;
            SessionManager.Instance.WebClient.AddToCosmos(pid, FileNameConstants.PresentationFileName, bytes,
                (req, res)=> PresentationSaved(req, res, pid));
        }
        private void PresentationSaved(HTTPRequest req, HTTPResponse res, Guid contentId)
        {
            // Logged whatever the outcome; cleanup below runs only on success.
            Debug.Log($"Presentation Uploaded with a result of {res.StatusCode} {res.Message}.");
            if (res.IsSuccess)
            { 
                // The content's file list is fetched without checking the response status. Every
                // file except PresentationFileName is deleted, leaving only that file on the item.
                SessionManager.Instance.WebClient.GetContent(contentId, (request, response) =>
                {
                    var result = JsonConvert.DeserializeObject<GetSingleContentModel>(response.DataAsText);
                    // A null or empty file list means there is nothing to delete.
                    if (result.result.files != null && result.result.files.Any())
                    {
                        foreach (var file in result.result.files)
                        {
                            if(!file.fileName.Equals(FileNameConstants.PresentationFileName))
                            SessionManager.Instance.WebClient.DeleteFile(contentId, file.fileName, (delFileReq, delFileRes) =>
                            {
                                Debug.Log(
                                    $"File {file.fileName} deleted with a result of {delFileRes.StatusCode} {delFileRes.Message}.");
                            });
                        }
                    }
                });
            }
        }
        /// <summary>
        /// Looks up DocRef items whose ReferenceContentId is this presentation, then uploads each
        /// old slide image that has no reference with a matching name. The old slide at index i is
        /// paired with the new slide at the same index, so both arrays must keep the same order and
        /// length.
        /// </summary>
        private void CheckIfSlideImagesIsUploaded(Presentation presentation, SlideJsonOld[] slides)
        {
            var filter = new SearchFilterDto(new[]
            {
                new QueryParameterDto("and", "ContentType", "=", ContentTypeConstants.DocRef),
                new QueryParameterDto("and", "ReferenceContentId", "=",
                    presentation.ContentId)
            });
            SessionManager.Instance.WebClient.Search(filter,
                (req, res) =>
                {
                    if (res.IsSuccess)
                    {
                        var docRefs = JsonConvert.DeserializeObject<GetDocumentReferenceModel>(res.DataAsText)
                            .result
                            .Select(x => new DocumentReferenceFull(x)).ToList();
                        for (var i = 0; i < slides.Length; i++)
                        {
                            var slide = slides[i];
                            if (slide.Image != null && slide.Image.HasData)
                            {
                                // A slide named Intro gives the image name Intro_media.png, which
                                // is matched against existing reference names.
                                var imagName = slide.Name + "_media.png";
                                if (!docRefs.Any(x => x.Name.Equals(imagName)))
                                {
                                    // The upload goes through the matching new slide's background
                                    // image, using the old slide's raw bytes and the
                                    // presentation's ContentId.
                                    presentation.Slides.ToArray()[i].GraphicsOverlay.BackgroundImage
                                        .UploadNewImage(imagName,
                                            slide.Image.ImageBytes, presentation.ContentId);
                                }
                            }
                        }
                    }
                });
        }
    }
}
