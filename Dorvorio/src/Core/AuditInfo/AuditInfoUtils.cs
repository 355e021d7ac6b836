using System;
using Dorvorio.Core.Managers.AppManagers;

namespace Dorvorio.Core.AuditInfo
{
    /// <summary>
    /// Audit information for objects made in this session.
    /// </summary>
    public static class AuditInfoUtils
    {
        /// <summary>
        /// The signed-in user as author, created and updated now. Before the user's profile has
        /// arrived the author is empty.
        /// </summary>
        public static Shared.Models.Generic.AuditInfo.AuditInfo GetCurrent()
        {
            var now = DateTime.Now;
            return new Shared.Models.Generic.AuditInfo.AuditInfo(SessionManager.Instance.CurrentUserInfo?.Name ?? "", now, now);
        }
    }
}
