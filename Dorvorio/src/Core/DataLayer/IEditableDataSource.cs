/*
 * Contract for a data source that owns a set of sublayers and tracks its loading state as a
 * watchable. Callers can add or remove sublayers, add content ids to one of them, rename it, and
 * load or unload sublayer data.
 */
using System;
using System.Collections.Generic;
using Dorvorio.Core.PermissionHandling;
using Dorvorio.Core.Watchables;
using Dorvorio.IO.DataSources;
using UnityEngine;

namespace Dorvorio.Core.DataLayer
{
    /// <summary>
    /// A named data source grouping sub-layers, which can be loaded, renamed and changed.
    /// </summary>
    public interface IEditableDataSource : IPermissionObject
    {
        SWatchable<ContentLoadingState> State { get; }
        Guid ContentId { get; }
        string Name { get; }
        string Description { get; }
        DateTime UpdatedOn { get; }
        Sprite Icon { get; }
        IEnumerable<IEditableSublayer> SubLayers { get; }
        IEnumerable<IEditableSublayer> LoadedSubLayers { get; }
        int SubLayerCount { get; }
        IEnumerable<DataSetInfo> UniqueDataSetInfos { get; }

        event Action<IEditableDataSource> OnUpdated;
        /// <summary>
        /// Both events pass the source itself, so one handler can serve many sources.
        /// </summary>
        event Action<IEditableDataSource> OnLoadedDataUpdated;

        void AddSubLayer(IEditableSublayer subLayer);
        void RemoveSubLayer(IEditableSublayer subLayer);
        /// <summary>
        /// Takes the same ids and newlyImported flag as IEditableSublayer.AddContent, with the
        /// target layer named explicitly.
        /// </summary>
        void AddDataToSubLayer(IEditableSublayer layer, IEnumerable<Guid> contentIds, bool newlyImported);
        void Rename(string newName);
        void LoadAndDrawData(IEnumerable<IEditableSublayer> layers);
        void UnloadAllData();
    }
}
