using System;
using System.Collections.Generic;

namespace Dorvorio.Models.ApplicationSettings
{
    /// <summary>
    /// Which sublayers of which data sources are loaded: data source id to sublayer ids.
    /// </summary>
    public interface ILoadedDataSourcesSettings
    {
        Dictionary<Guid, List<Guid>> LoadedDataSources { get; }
    }
}
