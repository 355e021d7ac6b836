using Dorvorio.Core.Comments;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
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

        public InfoPanelCommentItem Init(Comment comment)
        {
            _authorText.text = $"{comment.AuditInfo.Author}, {comment.AuditInfo.DateCreated:g}";
            _commentText.text = comment.CommentText;
            return this;
        }

        public void SetTheme(IUiStyle style)
        {
            _authorText.StyleText();
            _authorText.SetAlpha(0.6f);
            _commentText.StyleText();
        }
    }
}
