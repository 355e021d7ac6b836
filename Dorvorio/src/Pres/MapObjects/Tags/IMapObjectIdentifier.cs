/*
 * Identifies a map object by content Guid, type and name, acts as both comparable and comparer of
 * its own kind, and holds a refreshable reference to the object.
 */
using System;
using System.Collections.Generic;
using Dorvorio.Shared.Models.Internal.DataManagement;
using UnityEngine;

namespace Dorvorio.Pres.MapObjects.Tags
{
    public interface IMapObjectIdentifier : IContentReference, IComparer<IMapObjectIdentifier>, IComparable<IMapObjectIdentifier>
    {
        Guid ContentId { get; }
        string ContentType { get; }
        DataType DataType { get; }
        string NameRef { get; }
        Sprite Sprite { get; }

        MapObject Reference { get; }

        bool TryRefreshReference();
    }
}
