using Dorvorio.Pres.MapObjects.Tags;

namespace Dorvorio.IO.ApplicationSettings
{
    /// <summary>
    /// Settings the user keeps about the data itself.
    /// </summary>
    public interface IDataSettings
    {
        MapObjectTag[] MapObjectTags { get; set; }
    }
}
