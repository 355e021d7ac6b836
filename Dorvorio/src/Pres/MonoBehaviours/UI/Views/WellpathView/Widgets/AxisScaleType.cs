namespace Dorvorio.Pres.MonoBehaviours.UI.Views.WellpathView.Widgets
{
    /// <summary>
    /// Scale modes for an axis. With LogMaxValue, a maxValue of 3 gives a maximum of 10^3, which is
    /// 1000.
    /// </summary>
    public enum AxisScaleType
    {
        RelativeFit,        // Relative scale to max value 
        LogMaxValue,        // Max scale is 10^n where n is the VALUE of maxValue property
        FullScale,          // Absolute scale:  1
        Custom              // Custom scale from removed custom class.. ! Stays in code!
    }
}
