using System.Collections.Generic;
using Dorvorio.Models.NPD.Welltops;

namespace Dorvorio.Core.NPD.Welltops
{
    /// <summary>
    /// Queries formation tops, which are grouped as groups, formations and members, across
    /// wellbores.
    /// </summary>
    public interface IWelltopsManager
    {
        #region Loading 

        /// <summary>
        /// Loads welltops from a file path, while LoadWelltopsFromStream takes the source content
        /// itself.
        /// </summary>
        void LoadWelltopsFromFile(string source);

        void LoadWelltopsFromStream(string source);
        #endregion
        
        #region Retrieval
        
        IList<IWelltop> GetAllWelltops();
        /// <summary>
        /// A wellbore may hold the same welltop more than once, so this returns a list.
        /// </summary>
        List<IWelltop> GetWelltops(string welltopName, string wellboreName);
        IList<IWelltop> GetWelltopsForWells(string welltopName, string[] wellboreNames);
        
        string[] GetAllWellsWithWelltops();
        
        string[] GetAllWellsWithWelltop(string welltopName);

        string[] GetWelltopsInWell(string wellboreName);

        /// <summary>
        /// Returns one array of welltop names for each entry in wellboreNames.
        /// </summary>
        List<string[]> GetWelltopsForWells(string[] wellboreNames);

        /// <summary>
        /// Returns top depths for the named welltop in the given wellbores.
        /// </summary>
        double[] GetWelltopTopDepths(string welltop, string[] wellboreNames);

        double[] GetWelltopBaseDepths(string welltop, string[] wellboreNames);
        #endregion
        
        #region Repetitions Check
        
        /// <summary>
        /// Returns a list of all wells that have repeated welltops
        /// </summary>
        string[] GetWellsWithRepeatedWelltops();

        /// <summary>
        /// Welltop names that occur more than once in the given wellbore.
        /// </summary>
        string[] GetRepeatedWelltops(string wellboreName);

        /// <summary>
        /// Wells where the named welltop may occur more than once.
        /// </summary>
        string[] GetWellsWithPossiblyRepeatedWelltop(string welltopName);

        string[] GetAllRepeatedWelltops();
        
        /// <summary>
        /// Maps each welltop name to how often it is repeated.
        /// </summary>
        Dictionary<string, int> GetWelltopsRepetitionsFrequencyDistribution();
        #endregion

        #region Play Comparison

        /// <summary>
        /// Returns the wells whose formation thickness is at least minThickness.
        /// </summary>
        string[] GetWellsWithFormationNotThinnerThan(string welltopName, double minThickness);

        /// <summary>
        /// Find all wells that does not show a thickness greater than that specified.
        /// </summary>
        string[] GetWellsWithFormationNotThickerThan(string welltopName, double maxThickness);

        /// <summary>
        /// Averages the formation's thickness over every well that has it.
        /// </summary>
        double GetFormationAverageThickness(string welltopName);
        
        /// <summary>
        /// Averages only over the wells in wellboreNames.
        /// </summary>
        double GetFormationAverageThickness(string welltopName, string[] wellboreNames);

        double[] GetFormationThicknesses(string formationName, string[] wellboreNames);

        /// <summary>
        /// The thickest occurrences of the formation come first.
        /// </summary>
        string[] GetWellsWithFormationSortedByThicknessDescending(string formationName);

        /// <summary>
        /// Get the welltop in the specified group for the wellbore with that group that exhibit the highest
        /// average thickness. Other parameters are very much informational, telling how complete the group
        /// is across wells in general.
        /// </summary>
        /// <param name="groupName">Group name you want to measure</param>
        /// <returns>E.g. 'Norland Group (5+ formations, 6000 average thickness, available in 23 wellbores)'</returns>
        string GetWellWithMostCompleteGroupDescription(string groupName);

        #endregion
        
        #region General

        string[] GetAllGroups();

        string[] GetAllGroups(string[] wellboreNames);

        string[] GetAllFormations();

        string[] GetAllFormations(string wellboreName);

        string[] GetAllFormations(string[] wellboreNames);

        string[] GetAllMembers();

        string[] GetAllMembers(string[] wellboreNames);

        string[] GetAllWellsWithMembers();

        #endregion

        #region Stratigraphical Context

        /// <summary>
        /// withWellEntries decides whether the well entries for each formation are included.
        /// </summary>
        string[] GetAllFormationsInGroup(string groupName, bool withWellEntries);

        #endregion
    }
}
