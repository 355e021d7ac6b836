using System;
using GeoJSON.Net.Feature;

namespace Dorvorio.Core.Import
{
    /// <summary>
    /// Source of the features an import modal shows and uploads.
    /// </summary>
    public interface IImportSource : IDisposable
    {
        FeatureCollection Data { get; }
        bool DataValid { get; }
        ImportType ImportType { get; }
    }
}
