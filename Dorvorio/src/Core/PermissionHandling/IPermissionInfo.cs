using Dorvorio.Models.Permissions;
using UnityEngine;

/*
Interface for containing information about what audiences (users, companies...) are allowed to see some Dorvorio content.
*/

namespace Dorvorio.Core.PermissionHandling
{
    /// <summary>
    /// Display data for one audience a piece of content can be shared with.
    /// </summary>
    public interface IPermissionInfo
    {
         int OwnerId { get; }
         string Name { get; }
         string SecondaryInfo { get; }
         ContentPermissionType Type { get; }
         Sprite Image { get; }
    }
}
