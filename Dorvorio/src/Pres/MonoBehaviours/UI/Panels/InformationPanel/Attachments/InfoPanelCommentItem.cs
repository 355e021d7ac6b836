/*
 * Fills one comment row from a Comment, writing the author and creation time into one text and the
 * comment body into another.
 */
using Dorvorio.Core.Comments;
using TMPro;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.UI.Panels.InformationPanel.Attachments
{
    /// <summary>
    /// One comment: who wrote it and when, over its text.
    /// </summary>
    public class InfoPanelCommentItem : MonoBehaviour
    {
        [SerializeField] private TMP_Text _authorText;
        [SerializeField] private TMP_Text _commentText;

        /// <summary>
        /// Returns the item itself, so the call can be chained right after instantiating it.
        /// </summary>
        public InfoPanelCommentItem Init(Comment comment)
        {
            // The g format prints the short date and short time of the current culture, without
            // seconds.
            _authorText.text = $"{comment.AuditInfo.Author}, {comment.AuditInfo.DateCreated:g}";
            _commentText.text = comment.CommentText;
            return this;
        }
    }
}
