namespace Dorvorio.Pres.Utils
{
    /// <summary>
    /// How coordinates are written: decimal degrees, degrees and decimal minutes, degrees minutes
    /// and seconds, or UTM. Stored by name in the preferences.
    /// </summary>
    public enum CoordinateFormatting
    {
        DD,
        DDM,
        DMS,
        UTM
    }
}
