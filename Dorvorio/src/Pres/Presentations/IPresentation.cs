/*
 * Presentation that is both a content model and a permission object, with audit info, a name, a
 * Texture2D thumbnail and an enumerable of slides.
 */
using System.Collections.Generic;
using Dorvorio.Core.PermissionHandling;
using Dorvorio.Shared.Models.Generic.AuditInfo;
using Dorvorio.Shared.Models.Internal.DataManagement;
using UnityEngine;

namespace Dorvorio.Pres.Presentations
{
    public interface IPresentation : IContentModel, IPermissionObject
    {
        AuditInfo AuditInfo { get; }
        string Name { get; }
        Texture2D Thumbnail { get; }
        IEnumerable<Slide> Slides { get; }
    }
}
