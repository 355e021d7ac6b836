namespace Dorvorio.Models.NPD.Welltops
{
    /// <summary>
    /// A lithostratigraphic top picked in a wellbore. Level is GROUP, SUBGROUP, FORMATION or MEMBER
    /// (empty when the name carries no level) and is never null.
    /// </summary>
    public interface IWelltop
    {
        string Name { get; }
        string Well { get; }
        string NpdId { get; }
        string Level { get; }
        double Top { get; }
        double TvdTop { get; }
        double MdThickness { get; }
    }
}
