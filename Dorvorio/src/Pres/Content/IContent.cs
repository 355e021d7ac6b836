/*
 * Content identified by name and Guid and tied to a main layer, which loads and unloads sublayer
 * data, reports its state and yields its editable data source.
 */
using System;
using System.Collections.Generic;
using Dorvorio.Core.DataLayer;
using Dorvorio.Pres.Layers;
using Dorvorio.Shared.Models.Internal.DataManagement;

namespace Dorvorio.Pres.Content
{
    public interface IContent
    {
        string ContentName { get; }
        Guid ContentId { get; }
        MainLayer Layer { get; }
        IEnumerable<IEditableSublayer> LoadedLayers { get; }
        ContentState State { get; }
        void LoadData(IEnumerable<IEditableSublayer> layers);
        void UnloadData();
        IEditableDataSource GetDataSource();
    }
}
