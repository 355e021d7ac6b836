namespace Dorvorio.Models.NPD.Welltops
{
    /// <summary>
    /// Column positions of the welltops CSV (strat_litho_wellbore.csv), which is read by position.
    /// </summary>
    public enum WelltopsCsvIndex
    {
        WELLBORE_NAME,
        NPDID_WELLBORE,
        STRAT_UNIT_NAME,
        WELLBORE_MD_TOP_DEPTH,
        WELLBORE_TVD_TOP_DEPTH
    }
}
