/*
 * Creates comments on map objects and loads comments from the cloud through the session's web
 * client. An upload is two chained requests: the content item is created first, then the comment's
 * JSON is written as Comment.json under the same id. When that second call answers, a reload
 * follows. A load fetches every item of type Comment and hands the whole list to OnGotComments
 * subscribers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using BestHTTP;
using Dorvorio.Core.AuditInfo;
using Dorvorio.Core.Comments;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Models.API.Content;
using Dorvorio.Models.Comments;
using Dorvorio.Pres.MapObjects;
using Newtonsoft.Json;
using ILogger = Dorvorio.Core.Logger.ILogger;

namespace Dorvorio.Core.Managers.ContentManagers
{
    public class CommentManager : AbstractManager
    {
        private const string ContentType = "Comment";
        public event Action<List<Comment>> OnGotComments;

        private const string FileName = "Comment.json";

        /// <summary>
        /// Returns a new array, so callers cannot change the internal list through it.
        /// </summary>
        public Comment[] GetAll() => _all.ToArray();


        public static CommentManager Instance => GetInstance(ref _instance);
        private static CommentManager _instance;

        private readonly List<Comment> _all = new List<Comment>();

        protected override void Init()
        {
        }

        public void CreateAndUploadComment(MapObject mapObject, string text)
        {
            // The comment gets a new random id, is linked to the map object's ContentId, and is
            // stamped with the current audit info.
            var comment = new Comment(Guid.NewGuid(), mapObject.ContentId, text, AuditInfoUtils.GetCurrent());
            UploadComment(comment);
        }

        public void UploadComment(Comment comment)
        {

            var serializedObject = JsonConvert.SerializeObject(new CommentDto(comment));
            var data = Encoding.UTF8.GetBytes(serializedObject);

            // The upload is issued from inside the create callback, so it starts only after
            // CreateContent answers; the create response itself is not checked.
            SessionManager.Instance.WebClient.CreateContent(comment.ContentId, ContentType, (req, res) =>
            {
                SessionManager.Instance.WebClient.AddToCosmos(comment.ContentId, FileName, data, (uploadReq, uploadRes) => { OnGotCommentUploaded(uploadReq, uploadRes, comment.MapObjectId); });
            });
        }

        private void OnGotCommentUploaded(HTTPRequest req, HTTPResponse res, Guid id)
        {
            // Reloads after the upload answers, whether or not it succeeded.
            LoadCommentsWithId(id);
        }

        public void LoadCommentsForMapObject(MapObject mapObject)
        {
            LoadCommentsWithId(mapObject.ContentId);
        }

        /// <summary>
        /// The id argument does not narrow the request; every Comment item comes back.
        /// </summary>
        private void LoadCommentsWithId(Guid id)
        {
            SessionManager.Instance.WebClient.GetAllCosmosItemsOfType(ContentType, (req,res) =>
            {
                // Failure is silent: no event fires and nothing is stored.
                if (res.IsSuccess)
                {
                    var getComments = JsonConvert.DeserializeObject<GetCosmosItemsAsStringModel>(res.DataAsText);
                    // The result field's text is parsed a second time as a CommentDto list, and
                    // each entry is converted to a Comment.
                    List<Comment> comments = JsonConvert.DeserializeObject<List<CommentDto>>(getComments.result.ToString()).Select(x => new Comment(x)).ToList();
                    OnGotComments?.Invoke(comments);
                }
            });
        }
    }
}
