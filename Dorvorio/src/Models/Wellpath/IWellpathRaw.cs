namespace Dorvorio.Models.Wellpath
{
    /// <summary>
    /// Trajectory of one wellbore: measured depth with x, y, z (UTM metres, z negative below sea
    /// level) per sample.
    /// </summary>
    public interface IWellpathRaw
    {
        string Wellbore { get; set; }
        double KellyBushing { get; set; }
        double[] Md { get; }
        double[] X { get; }
        double[] Y { get; }
        double[] Z { get; }
        double TD { get; }
        string GeodeticDatum { get; }
        int UtmZone { get; }
    }
}
