/*
 * Declares queries over welltops loaded from a file or a string stream, keyed by welltop name and
 * wellbore name. Results are mostly arrays of names, with depths and formation thicknesses as
 * doubles and repetition counts as a dictionary. Group, formation and member listings are
 * overloaded to cover all wells, one well, or a given set of wells.
 */
using System.Collections;
using System.Collections.Generic;
using Dorvorio.Models.NPD.Welltops;
using UnityEngine;
using Dorvorio.Core.Common;
using GeoJSON.Net.Feature;
using Dorvorio.Models.NPD.Wells;
using Dorvorio.Pres.MapObjects;

/*
Interface for managing welltops (data relating to geologic structure).
*/

namespace Dorvorio.Core.Managers.ContentManagers
{
    public interface IWelltopsManager
    {   
        void LoadWelltopsFromFile(string source);
        void LoadWelltopsFromStream(string source);
        IList<IWelltop> GetAllWelltops();
        List<IWelltop> GetWelltops( string welltopName, string wellboreName);
        /// <summary>
        /// Shares its name with the overload below but returns something different: this one
        /// returns IWelltop objects for one welltop name, while the other returns a string array
        /// per well for many wells.
        /// </summary>
        IList<IWelltop> GetWelltopsForWells(string welltopName, string[] wellboreNames);
        string[] GetAllWellsWithWelltops();
        string[] GetAllWellsWithWelltop(string welltopName);
        string[] GetWelltopsInWell(string wellboreName);
        List<string[]> GetWelltopsForWells(string[] wellboreNames);
        double[] GetWelltopTopDepths(string welltop, string[] wellboreNames);
        double[] GetWelltopBaseDepths(string welltop, string[] wellboreNames);
        string[] GetWellsWithRepeatedWelltops();
        string[] GetRepeatedWelltops(string wellboreName);
        string[] GetWellsWithPossiblyRepeatedWelltop(string welltopName);
        string[] GetAllRepeatedWelltops();
        Dictionary<string, int> GetWelltopsRepetitionsFrequencyDistribution();
        string[] GetWellsWithFormationNotThinnerThan(string welltopName, double minThickness);
        string[] GetWellsWithFormationNotThickerThan(string welltopName, double maxThickness);
        double GetFormationAverageThickness(string welltopName);
        double GetFormationAverageThickness(string welltopName, string[] wellboreNames);
        double[] GetFormationThicknesses(string formationName, string[] wellboreNames);
        string[] GetWellsWithFormationSortedByThicknessDescending(string formationName);
        string GetWellWithMostCompleteGroupDescription(string groupName);
        string[] GetAllGroups();
        string[] GetAllGroups(string[] wellboreNames);
        string[] GetAllFormations();
        string[] GetAllFormations(string wellboreName);
        string[] GetAllFormations(string[] wellboreNames);
        string[] GetAllMembers();
        string[] GetAllMembers(string[] wellboreNames);
        string[] GetAllWellsWithMembers();
        string[] GetAllFormationsInGroup(string groupName, bool withWellEntries);

    }
}
