/*
 * Builds a dockable users panel whose content is a vertical list of user rows, reloaded each time
 * the panel opens. InitPanel creates the content object, registers Load on open, restyles existing
 * rows on theme change, and loads once right away. Load fetches the signed-in user's info and then
 * the tenant's users, and Refresh redraws the list from both. Row objects are pooled in _rows.
 * They are only ever added or hidden, never destroyed, so a reload reuses the rows already made.
 */
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Models.ApplicationSettings;
using Dorvorio.Pres.MonoBehaviours.UI.Dockables;
using Dorvorio.Pres.Utils;
using Dorvorio.Startup;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Panels.UsersPanel
{
    /// <summary>
    /// Dockable panel of the signed-in user and the other users of the tenant, each with picture,
    /// name and e-mail address. The list is fetched again each time the panel opens.
    /// </summary>
    public class UserPanel : UiPanel
    {
        /// <summary>
        /// Pool of row instances in display order; it grows to the longest list seen so far, and
        /// surplus rows are deactivated rather than removed.
        /// </summary>
        private readonly List<UserItemPrefab> _rows = new List<UserItemPrefab>();
        private RectTransform _content;

        protected override string InitialPanelName => "Users";
        public override UiManager.UiSectionRef SectionRef => UiManager.UiSectionRef.Section;
        public override bool DestroyOnClose => false;
        protected override RectTransform ClosingTarget => UiBlock.MainCanvas.MainTaskbar.MenuBar.GetMenuButton(Taskbars.MenuBar.Windows);

        public override UiPanel InitPanel()
        {
            _content = new GameObject("Users", typeof(RectTransform), typeof(VerticalLayoutGroup)).GetComponent<RectTransform>();
            InitUiPanel(_content);

            OnOpen += Load;
            // Only rows that already exist are restyled here; rows created later style themselves
            // in their own Init.
            OnSetTheme += style => _rows.ForEach(r => r.SetTheme(style));
            Load();
            return this;
        }

        private void Load()
        {
            // The users request starts only when the user-info request calls back, so the two run
            // in sequence and Refresh runs last; the user-info result itself is discarded.
            SessionManager.Instance.GetUserInfo(_ => SessionManager.Instance.GetUsers(Refresh));
        }

        /// <summary>
        /// The signed-in user first, then the others by name.
        /// </summary>
        private void Refresh()
        {
            var me = SessionManager.Instance.CurrentUserInfo;
            // Example: me = A and Users = [C, A, B] gives [A, B, C], with A removed from the
            // others by id. When me is null, every user is kept and the final Where drops the null
            // entry.
            var users = new[] { me }.Concat(SessionManager.Instance.Users.Where(u => u.UserId != me?.UserId).OrderBy(u => u.Name))
                .Where(u => u != null).ToArray();

            for (var i = 0; i < users.Length; i++)
            {
                // A new row is instantiated only when the index reaches the pool size, so each
                // call adds only the rows that are missing.
                if (i == _rows.Count)
                    _rows.Add(Instantiate(UiManager.Instance.UiContainer.Panels.UserItemPrefab, _content));
                _rows[i].gameObject.SetActive(true);
                // Trim removes the space left by an empty or null surname, for example "Ann "
                // becomes "Ann".
                _rows[i].Init(users[i].ProfileImage != null ? users[i].ProfileImage.GetSprite() : null,
                    $"{users[i].Name} {users[i].Surname}".Trim(), users[i].EmailAddress);
            }
            // Hides rows left over from a longer earlier list; for example, with 5 pooled rows and
            // 3 users, rows 3 and 4 are hidden.
            for (var i = users.Length; i < _rows.Count; i++)
                _rows[i].gameObject.SetActive(false);
        }
    }
}
