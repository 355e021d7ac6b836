using System;
using Dorvorio.Core.PermissionHandling;
using Dorvorio.Pres.MonoBehaviours.UI.Panels.Portfolio.Settings;
using Dorvorio.Shared.Models.Generic.AuditInfo;

namespace Dorvorio.Core.Portfolio
{
    using AuditInfo = Dorvorio.Shared.Models.Generic.AuditInfo.AuditInfo;

    /// <summary>
    /// A saved portfolio view: the assets, the hierarchy state and the ownership choice, under a
    /// name and description. OnEdited fires when the name, description or deleting state changes.
    /// </summary>
    public class Scenario : IPermissionObject
    {
        public string Name { get; private set; }
        public string Description { get; private set; }
        public Guid ContentId { get; }
        public AuditInfo AuditInfo { get; }
        public PortfolioViewSettings Settings { get; }
        public PermissionLoader PermissionLoader { get; }

        /// <summary>
        /// Set while a delete is in progress, so the scenario can be hidden before it is gone.
        /// </summary>
        public bool IsDeleting { get; private set; }

        public Action OnEdited;

        public Scenario(string name, string description, Guid contentId, AuditInfo auditInfo, PortfolioViewSettings settings)
        {
            Name = name;
            Description = description;
            ContentId = contentId;
            AuditInfo = auditInfo;
            Settings = settings;
            PermissionLoader = new PermissionLoader(contentId, name);
            PermissionLoader.Refresh();
        }

        public void MarkIsDeleting(bool isDeleting)
        {
            IsDeleting = isDeleting;
            OnEdited?.Invoke();
        }

        public void UpdateName(string name)
        {
            Name = name;
            AuditInfo?.MarkModified();
            OnEdited?.Invoke();
        }

        public void UpdateDescription(string description)
        {
            Description = description;
            AuditInfo?.MarkModified();
            OnEdited?.Invoke();
        }

        public override string ToString() => Name;
    }
}
