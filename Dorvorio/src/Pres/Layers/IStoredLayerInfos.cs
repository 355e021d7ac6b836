/*
 * Contract for stored layer information that can be persisted through Save.
 */
namespace Dorvorio.Pres.Layers
{
    public interface IStoredLayerInfos
    {
        void Save();
    }
}
