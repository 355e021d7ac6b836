/*
 * Wraps a dictionary from a Guid to a list of Guids. Both the dictionary and copy constructors
 * store the given reference as it is, so the data is shared rather than copied.
 */
using System;
using System.Collections.Generic;

namespace Dorvorio.Models.ApplicationSettings
{
    public class LoadedDataSourcesSettings : ILoadedDataSourcesSettings
    {
        public Dictionary<Guid, List<Guid>> LoadedDataSources { get; }

        public LoadedDataSourcesSettings()
        {
            LoadedDataSources = new Dictionary<Guid, List<Guid>>();
        }

        public LoadedDataSourcesSettings(Dictionary<Guid, List<Guid>> loadedData)
        {
            LoadedDataSources = loadedData;
        }
        
        public LoadedDataSourcesSettings(ILoadedDataSourcesSettings sourcesSettings)
        {
            LoadedDataSources = sourcesSettings.LoadedDataSources;
        }
    }
}
