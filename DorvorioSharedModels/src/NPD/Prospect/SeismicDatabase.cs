/*
 * Whether a study used 2D or 3D seismic data, with TwoDimensional as the default.
 */
namespace Dorvorio.Shared.Models.NPD.Prospect
{
    public enum SeismicDatabase
    {
        TwoDimensional,
        ThreeDimensional
    }
}
