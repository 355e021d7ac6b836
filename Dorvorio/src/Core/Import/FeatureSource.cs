/*
 * Import source that wraps an existing FeatureCollection. It is valid only when the collection is
 * non-null and holds at least one feature, and disposing it does nothing.
 */
using GeoJSON.Net.Feature;
using Dorvorio.Pres.Utils;

namespace Dorvorio.Core.Import
{
    public class FeatureSource : IImportSource
    {
        public FeatureCollection Data { get; }
        public bool DataValid => Data != null && Data.Features.Count > 0;
        public ImportType ImportType => ImportType.GenericFeature;

        public FeatureSource (FeatureCollection data) => Data = data;

        public void Dispose() { }
    }
}
