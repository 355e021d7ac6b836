/*
 * Internal record of one attribute change on a content item, holding the old and new values as
 * strings, when the change happened and who made it.
 */
using System;

namespace Dorvorio.Shared.Models.Internal.DataManagement
{
    internal interface IDataUpdateLogEntry
    {
        Guid ContentId { get; }
        string ContentType { get; }
        string NameOfAttribute { get; }
        string ChangeFrom { get; }
        string ChangeTo { get; }
        DateTime DateOfChange { get; }
        string Author { get; }
    }
}
