/*
 * Holds the editable state of one share row as watchable values that a row view can bind to:
 * whether the user is added, which share level is chosen, and whether the level dropdown shows.
 * The constructor derives the starting state from the stored permission. OnAdd and OnRemove move
 * the added state, and each change of that state shows or hides the dropdown. HasChanges, CanWrite
 * and IsAdmin are what the apply step reads to decide which request to send.
 */
using System;
using Dorvorio.Core.PermissionHandling;
using Dorvorio.Core.Watchables;

namespace Dorvorio.Pres.MonoBehaviours.UI.Popups.Permissions
{
    /// <summary>
    /// One row of the share list: who it is, the permission they hold (null when none yet) and the
    /// changes chosen but not yet applied.
    /// </summary>
    public class PermissionItemUiModel
    {
        public IPermissionInfo PermissionTemplate { get; }
        /// <summary>
        /// Null means the user holds no stored permission; OnRemove and HasChanges compare the
        /// row's state against it.
        /// </summary>
        public IPermission Permission { get; set; }
        public bool AllowInteraction { get; }

        public readonly SWatchable<AddedState> AddedState = new SWatchable<AddedState>();
        public readonly BoolWatchable ShowShareDropdown = new BoolWatchable();
        public readonly SWatchable<ShareLevel> ShareLevel = new SWatchable<ShareLevel>();

        public Action OnAdd;
        public Action OnRemove;
        public Action OnDataUpdated;

        public PermissionItemUiModel(IPermissionInfo template, IPermission permission, bool allowInteraction)
        {
            PermissionTemplate = template;
            Permission = permission;
            AllowInteraction = allowInteraction;
            AddedState.Value = permission != null ? Popups.Permissions.AddedState.Added : Popups.Permissions.AddedState.Idle;
            // With no permission the level starts at View. Admin is checked before write, so a
            // permission with both flags maps to Admin.
            ShareLevel.Value = permission == null ? Popups.Permissions.ShareLevel.View
                : permission.IsAdmin ? Popups.Permissions.ShareLevel.Admin
                : permission.CanWrite ? Popups.Permissions.ShareLevel.Edit : Popups.Permissions.ShareLevel.View;
            ShowShareDropdown.Value = permission != null;

            OnAdd = () => AddedState.Value = Popups.Permissions.AddedState.Added;
            // Removing a user who had a stored permission marks the row PendingRemoved, so apply
            // deletes it; a row that was never stored simply returns to Idle.
            OnRemove = () => AddedState.Value = Permission != null
                ? Popups.Permissions.AddedState.PendingRemoved
                : Popups.Permissions.AddedState.Idle;
            // The dropdown shows only in the Added state; Idle and PendingRemoved hide it.
            AddedState.OnValueChanged += () => ShowShareDropdown.Value = AddedState.Value == Popups.Permissions.AddedState.Added;
        }

        /// <summary>
        /// Whether applying must create, change or delete the permission.
        /// </summary>
        public bool HasChanges =>
            AddedState.Value == Popups.Permissions.AddedState.Added
                ? Permission == null || Permission.CanWrite != CanWrite || Permission.IsAdmin != IsAdmin
                : AddedState.Value == Popups.Permissions.AddedState.PendingRemoved && Permission != null;

        /// <summary>
        /// Any level whose enum value is at or above Edit grants write. HasChanges compares this
        /// with the stored flag, so a stored view-only permission moved to Edit counts as a change.
        /// </summary>
        public bool CanWrite => ShareLevel.Value >= Popups.Permissions.ShareLevel.Edit;
        public bool IsAdmin => ShareLevel.Value == Popups.Permissions.ShareLevel.Admin;
    }
}
