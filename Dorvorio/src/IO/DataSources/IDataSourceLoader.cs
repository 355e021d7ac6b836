using System;
using System.Collections.Generic;
using Dorvorio.Core.DataLayer;
using Dorvorio.Core.Watchables;
using GeoJSON.Net.Feature;

namespace Dorvorio.IO.DataSources
{
    /// <summary>
    /// Downloads the drawing data of a data source's sub-layers and hands it on as features.
    /// </summary>
    public interface IDataSourceLoader
    {
        IEditableDataSource DataSource { get; }
        /// <summary>
        /// The layers passed to LoadData since the last UnloadAll.
        /// </summary>
        IEnumerable<IEditableSublayer> LoadedLayers { get; }
        SWatchable<ContentLoadingState> Loading { get; }
        Action<IEnumerable<Feature>, IEditableSublayer> OnDataAdded { get; set; }
        Action<LoadingProgress> OnLoadProgress { get; set; }
        void CallOnSourceInitialized(Action action);
        void LoadData(IEnumerable<IEditableSublayer> layers);
        void UnloadAll();
    }
}
