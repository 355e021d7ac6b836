namespace Dorvorio.Shared.Models.Internal.DataManagement
{
    /// <summary>
    /// NotSet is 0 and is the default. Append new kinds at the end, since inserting would renumber
    /// every later member in stored data.
    /// </summary>
    public enum DataType
    {
        NotSet,
        StructuralElement,
        FaultsBoundary,
        PlayOutline,
        Prospect,
        Surface,
        Licence,
        Field,
        Discovery,
        Facility,
        Wellbore,
        Pipeline,
        Company,
        PaleoGeography,
        Application,
        Block,
        Quadrant,
        SubArea,
        ApaArea,
        PowerLine,
        ConcessionArea,
        StudyArea,
        SurveyLine,
        SurveyArea,
        DeepSeaMineral,
        Baa,
        Coral
    }
}
