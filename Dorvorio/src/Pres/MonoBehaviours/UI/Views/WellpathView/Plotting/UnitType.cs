namespace Dorvorio.Pres.MonoBehaviours.UI.Views.WellpathView.Plotting
{
    /// <summary>
    /// Units for the plotted values, grouped by the measurement they belong to.
    /// </summary>
    public enum UnitType
    {
        //General
        Percentage,
        Ppm,
        Ratio,

        //Gamma Ray
        Gapi,

        //Hardness
        Micron,

        //Bulk Density
        Inch,

        //CEC
        Foot,
        SqrM,
        GSqrCm,

        //Log Resistivity
        Ohm,
        Md,  // milliDarcy

        // No units defined.
        None
    }
}
