/*
 * Loads well-top records from a file or from CSV text, indexes them, and answers queries about
 * which tops occur in which wells, their levels, thicknesses and depths, and which tops repeat
 * within a well. Each load replaces the record list and rebuilds three lookups: well to top names,
 * top name to wells, and a "name_well" key to positions in the list. Most per-name and per-well
 * queries read these lookups, while level-based queries scan the full list in load order. A load
 * must run before SaveWelltops, which writes with the reader/writer picked by the last load.
 * Several queries reuse shared scratch lists, so a result from one call can be overwritten by the
 * next.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Dorvorio.IO;
using Dorvorio.IO.NPD.Welltops;
using Dorvorio.Models.NPD.Welltops;
using Dorvorio.Core.Util;
using Sirenix.Utilities;

namespace Dorvorio.Core.Managers.ContentManagers
{
    /// <summary>
    /// Keeps one loaded set of well-top records in memory; every query works on the set from the
    /// most recent load.
    /// </summary>
    public class WelltopsManager : IWelltopsManager
    {
        /// <summary>
        /// Level values are compared with Equals, so a record matches only when its Level is
        /// exactly one of these upper-case strings.
        /// </summary>
        private const string GroupLevelLabel = "GROUP";
        private const string SubGroupLevelLabel = "SUBGROUP";
        private const string FormationLevelLabel = "FORMATION";
        private const string MemberLevelLabel = "MEMBER";

        // To generate file output
        private IWelltopsIO _welltopsIo;

        // Welltop objects
        private IList<IWelltop> _welltops;

        // Dictionary of the welltops (key) that are present in each well (value)
        private readonly Dictionary<string, List<string>> _dictWelltopWells;

        // Dictionary of the wells (key) and the welltops (value) that are present in each well 
        private readonly Dictionary<string, List<string>> _dictWellWelltops;

        // For every welltop/well key, there may be many matches, therefore the indexes are persisted in a List
        private readonly Dictionary<string, List<int>> _idxWelltopWellKey;

        /// <summary>
        /// Scratch list returned by GetWelltops; it is the same instance on every call and is
        /// cleared at the start of each call.
        /// </summary>
        private readonly List<IWelltop> _welltopCache = new List<IWelltop>();

        /// <summary>
        /// Scratch list shared by the formation and group queries; those return ToArray copies, so
        /// their results survive the next call even though this list is cleared.
        /// </summary>
        private readonly List<string> _cache = new List<string>();

        /// <summary>
        /// Starts with an empty record list and empty lookups, so queries made before any load
        /// return empty arrays or zero.
        /// </summary>
        public WelltopsManager()
        {
            _welltops = new List<IWelltop>();
            _dictWellWelltops = new Dictionary<string, List<string>>();
            _dictWelltopWells = new Dictionary<string, List<string>>();
            _idxWelltopWellKey = new Dictionary<string, List<int>>();
        }

        /// <summary>
        /// Reads well tops from a file path and rebuilds all lookups; positions stored in
        /// _idxWelltopWellKey are indexes into the new _welltops list.
        /// </summary>
        public void LoadWelltopsFromFile(String source)
        {
            // The reader/writer is chosen from the file extension and kept, so SaveWelltops later
            // writes in the same format.
            _welltopsIo = DataManagerIoFactory.GetWelltopsIo(DataFormatUtils.GetDataFormatFromFileExtension(source));
            // The lookups are cleared before the new records are indexed so that entries from a
            // previous load do not mix with this one.
            _dictWellWelltops.Clear();
            _dictWelltopWells.Clear();
            _idxWelltopWellKey.Clear();
            StreamReader streamReader = new StreamReader(source, System.Text.Encoding.UTF8);
            // Loading replaces the record list outright rather than appending to it.
            _welltops = _welltopsIo.LoadWelltops(streamReader);
            int count = 0;
            foreach (IWelltop welltop in _welltops)
            {
                // Tracking welltops per well
                if (_dictWellWelltops.ContainsKey(welltop.Well))
                {
                    _dictWellWelltops[welltop.Well].Add(welltop.Name);
                }
                else
                {
                    _dictWellWelltops[welltop.Well] = new List<string>();
                    _dictWellWelltops[welltop.Well].Add(welltop.Name);
                }

                // Tracking wells per welltop
                if (_dictWelltopWells.ContainsKey(welltop.Name))
                {
                    _dictWelltopWells[welltop.Name].Add(welltop.Well);
                }
                else
                {
                    _dictWelltopWells[welltop.Name] = new List<string>();
                    _dictWelltopWells[welltop.Name].Add(welltop.Well);
                }

                // The lookup key joins name and well with an underscore; GetWelltops and
                // GetWelltopTopDepths build keys the same way. For example, name "Tor" in well
                // "W1" gives "Tor_W1".
                string key = welltop.Name + "_" + welltop.Well;
                if (!_idxWelltopWellKey.ContainsKey(key))
                {
                    _idxWelltopWellKey.Add(key, new List<int>());
                }

                // A key gets one index for each occurrence, so a top listed twice in one well maps
                // to two positions, such as [3, 7].
                _idxWelltopWellKey[key].Add(count);
                count = count + 1;
            }
        }

        /// <summary>
        /// Takes the CSV text itself, not a path, and always parses it as CSV; the indexing that
        /// follows matches LoadWelltopsFromFile step for step.
        /// </summary>
        public void LoadWelltopsFromStream(String source)
        {
            _welltopsIo = new WelltopsIoCsv();
            _dictWellWelltops.Clear();
            _dictWelltopWells.Clear();
            _idxWelltopWellKey.Clear();
            // The text is encoded to UTF-8 bytes and wrapped in a memory stream so the same
            // LoadWelltops call used for files can read it.
            StreamReader streamReader = new StreamReader(new MemoryStream(Encoding.UTF8.GetBytes(source)));
            _welltops = _welltopsIo.LoadWelltops(streamReader);
            int count = 0;
            foreach (IWelltop welltop in _welltops)
            {
                // Tracking welltops per well
                if (_dictWellWelltops.ContainsKey(welltop.Well))
                {
                    _dictWellWelltops[welltop.Well].Add(welltop.Name);
                }
                else
                {
                    _dictWellWelltops[welltop.Well] = new List<string>();
                    _dictWellWelltops[welltop.Well].Add(welltop.Name);
                }

                // Tracking wells per welltop
                if (_dictWelltopWells.ContainsKey(welltop.Name))
                {
                    _dictWelltopWells[welltop.Name].Add(welltop.Well);
                }
                else
                {
                    _dictWelltopWells[welltop.Name] = new List<string>();
                    _dictWelltopWells[welltop.Name].Add(welltop.Well);
                }

                string key = welltop.Name + "_" + welltop.Well;
                if (!_idxWelltopWellKey.ContainsKey(key))
                {
                    _idxWelltopWellKey.Add(key, new List<int>());
                }

                _idxWelltopWellKey[key].Add(count);
                count = count + 1;
            }
        }

        /// <summary>
        /// Returns every record for this name in this well, in load order, or an empty list when
        /// the pair is unknown.
        /// </summary>
        public List<IWelltop> GetWelltops(string welltopName, string wellboreName)
        {
            // The returned list is the shared _welltopCache, so callers that keep a result must
            // copy it before calling again.
            _welltopCache.Clear();

            string key = welltopName + "_" + wellboreName;
            if (_idxWelltopWellKey.TryGetValue(key, out List<int> indexes))
            {
                foreach (int index in indexes)
                {
                    _welltopCache.Add(_welltops[index]);    
                }
            }

            // Returns the shared cache itself, not a copy.
            return _welltopCache;
        }
        
        /// <summary>
        /// Copies the matches for each well into its own list right away, because each GetWelltops
        /// call clears the shared cache it returned before.
        /// </summary>
        public IList<IWelltop> GetWelltopsForWells(string welltopName, string[] wellboreNames)
        {
            IList<IWelltop> welltops = new List<IWelltop>();
        
            foreach (string wellboreName in wellboreNames)
            {
                var wellWelltops = GetWelltops(welltopName, wellboreName);
                welltops.AddRange(wellWelltops);
            }
        
            return welltops;
        }

        /// <summary>
        /// Collects distinct names of FORMATION-level records across all wells, in the order they
        /// first appear.
        /// </summary>
        public string[] GetAllFormations()
        {
            _cache.Clear();
            foreach (IWelltop welltop in _welltops)
            {
                if (welltop.Level.Equals(FormationLevelLabel) && (!(_cache.Contains(welltop.Name))))
                {
                    _cache.Add(welltop.Name);
                }
            }

            return _cache.ToArray();
        }

        /// <summary>
        /// Lists FORMATION names for one well without removing duplicates, so a formation recorded
        /// twice in that well appears twice; a null name gives an empty array.
        /// </summary>
        public string[] GetAllFormations(string wellboreName)
        {
            _cache.Clear();
            if (wellboreName != null)
            {
                foreach (IWelltop welltop in _welltops)
                {
                    if (wellboreName.Equals(welltop.Well) && welltop.Level.Equals(FormationLevelLabel))
                    {
                        _cache.Add(welltop.Name);
                    }
                }
            }

            return _cache.ToArray();
        }

        /// <summary>
        /// Like the all-wells version but limited to the given wells; names are distinct and keep
        /// first-seen order, and a null array gives an empty result.
        /// </summary>
        public string[] GetAllFormations(string[] wellboreNames)
        {
            _cache.Clear();
            if (wellboreNames != null)
            {
                foreach (IWelltop welltop in _welltops)
                {
                    if (wellboreNames.Contains(welltop.Well) && welltop.Level.Equals(FormationLevelLabel) &&
                        (!_cache.Contains(welltop.Name)))
                    {
                        _cache.Add(welltop.Name);
                    }
                }
            }

            return _cache.ToArray();
        }

        public string[] GetAllFormationsInGroup(string groupName, bool withWellEntries)
        {
            _cache.Clear();
            Dictionary<string, List<string>> dictFormationsInGroupEntries = new Dictionary<string, List<string>>();

            if (withWellEntries)
            {
                for (int i = 0; i < _cache.Count; i++)
                {
                    string formationName = _cache[i];
                    var entriesInfo = dictFormationsInGroupEntries[formationName].ToArray();

                    string entries = "";
                    foreach (var infoItem in entriesInfo)
                    {
                        entries = entries + infoItem + " ";
                    }

                    _cache[i] = _cache[i] + "(in wells: " + entries + ")";
                }
            }

            return _cache.ToArray();
        }

        /// <summary>
        /// Collects distinct GROUP-level names across all wells in first-seen order.
        /// </summary>
        public string[] GetAllGroups()
        {
            _cache.Clear();
            foreach (IWelltop welltop in _welltops)
            {
                if (welltop.Level.Equals(GroupLevelLabel) && (!_cache.Contains(welltop.Name)))
                {
                    _cache.Add(welltop.Name);
                }
            }

            return _cache.ToArray();
        }

        /// <summary>
        /// Distinct GROUP names found in any of the given wells; a null array gives an empty
        /// result.
        /// </summary>
        public string[] GetAllGroups(string[] wellboreNames)
        {
            _cache.Clear();
            if (wellboreNames != null)
            {
                foreach (IWelltop welltop in _welltops)
                {
                    if (wellboreNames.Contains(welltop.Well) && welltop.Level.Equals(GroupLevelLabel) && (!_cache.Contains(welltop.Name)))
                    {
                        _cache.Add(welltop.Name);
                    }
                }
            }

            return _cache.ToArray();
        }

        /// <summary>
        /// Distinct MEMBER-level names; uses a local list instead of the shared cache.
        /// </summary>
        public string[] GetAllMembers()
        {
            List<string> cache = new List<string>();
            foreach (IWelltop welltop in _welltops)
            {
                if (welltop.Level.Equals(MemberLevelLabel) && (!cache.Contains(welltop.Name)))
                {
                    cache.Add(welltop.Name);
                }
            }

            return cache.ToArray();
        }

        /// <summary>
        /// Distinct MEMBER names limited to records whose well is in wellboreNames.
        /// </summary>
        public string[] GetAllMembers(string[] wellboreNames)
        {
            List<string> cache = new List<string>();
            foreach (IWelltop welltop in _welltops)
            {
                if (wellboreNames.Contains(welltop.Well) && welltop.Level.Equals(MemberLevelLabel) && (!cache.Contains(welltop.Name)))
                {
                    cache.Add(welltop.Name);
                }
            }

            return cache.ToArray();
        }

        /// <summary>
        /// Every well that had at least one record of any level in the last load.
        /// </summary>
        public string[] GetAllWellsWithWelltops()
        {
            return _dictWellWelltops.Keys.ToArray();
        }

        /// <summary>
        /// Distinct wells that hold at least one MEMBER-level record, in first-seen order.
        /// </summary>
        public string[] GetAllWellsWithMembers()
        {
            List<string> cache = new List<string>();
            foreach (IWelltop welltop in _welltops)
            {
                if (welltop.Level.Equals(MemberLevelLabel) &&
                    (!cache.Contains(welltop.Well)))
                {
                    cache.Add(welltop.Well);
                }
            }

            return cache.ToArray();
        }

        /// <summary>
        /// Returns one well entry per occurrence, so a well holding this top twice is listed twice;
        /// an unknown or null name gives an empty array.
        /// </summary>
        public string[] GetAllWellsWithWelltop(string welltopName)
        {
            string[] wellEntries = new string[0];
            if (welltopName != null && _dictWelltopWells.ContainsKey(welltopName))
            {
                wellEntries = _dictWelltopWells[welltopName].ToArray();
            }

            return wellEntries;
        }

        /// <summary>
        /// Averages MdThickness over every record with this name in all wells, repeats included;
        /// for records of 10, 20 and 30 the result is 20. Unknown or null names return 0.
        /// </summary>
        public double GetFormationAverageThickness(string welltopName)
        {
            double average = 0;

            if (welltopName != null && _dictWelltopWells.ContainsKey(welltopName))
            {
                double accumulator = 0;
                int weltopItems = 0;
                foreach (IWelltop welltop in _welltops)
                {
                    if (!welltop.Name.Equals(welltopName)) continue;
                    accumulator += welltop.MdThickness;
                    weltopItems++;
                }

                // The name is a key in _dictWelltopWells only if at least one record carries it,
                // so the count here is at least 1.
                average = accumulator / weltopItems;
            }

            return average;
        }

        /// <summary>
        /// Averages the per-well thicknesses from GetFormationThicknesses, where a listed well
        /// lacking the top counts as 0; wells W1 at 10 and W2 without it give (10 + 0) / 2 = 5.
        /// </summary>
        public double GetFormationAverageThickness(string welltopName, string[] wellboreNames)
        {
            if (!IsNotNull(welltopName, wellboreNames) || !_dictWelltopWells.ContainsKey(welltopName))
            {
                return 0;
            }

            var thicknesses = GetFormationThicknesses(welltopName, wellboreNames);
            return thicknesses.Average();
        }

        /// <summary>
        /// Adds one well entry for each matching record whose thickness is at or above the
        /// threshold, so a well can appear more than once.
        /// </summary>
        public string[] GetWellsWithFormationNotThinnerThan(string welltopName, double minThickness)
        {
            List<string> wellsWithFormationNotThinnerThanThreshold = new List<string>();
            foreach (IWelltop welltop in _welltops)
            {
                if (welltop.Name.Equals(welltopName) && welltop.MdThickness >= minThickness)
                {
                    wellsWithFormationNotThinnerThanThreshold.Add(welltop.Well);
                }
            }

            return wellsWithFormationNotThinnerThanThreshold.ToArray();
        }

        /// <summary>
        /// Mirror of the previous query with an at-or-below test; a well can likewise appear once
        /// per matching record.
        /// </summary>
        public string[] GetWellsWithFormationNotThickerThan(string welltopName, double maxThickness)
        {
            List<string> wellsWithFormationNotThickerThanThreshold = new List<string>();
            foreach (IWelltop welltop in _welltops)
            {
                if (welltop.Name.Equals(welltopName) && welltop.MdThickness <= maxThickness)
                {
                    wellsWithFormationNotThickerThanThreshold.Add(welltop.Well);
                }
            }

            return wellsWithFormationNotThickerThanThreshold.ToArray();
        }

        /// <summary>
        /// Orders the wells that hold this formation by its thickness, thickest first; an unknown
        /// or null name gives an empty array.
        /// </summary>
        public string[] GetWellsWithFormationSortedByThicknessDescending(string formationName)
        {
            // well names as keys; values as thicknesses
            Dictionary<string, double> wellsSortedByFormationThickness = new Dictionary<string, double>();
            string[] wells = new string[0];

            if (formationName != null && _dictWelltopWells.ContainsKey(formationName))
            {
                // Get well entries to track back welltop items and then get thicknesses
                string[] wellEntries = _dictWelltopWells[formationName].ToArray();
                // Each well's thickness comes from its first record of the formation, so later
                // repeats in the same well are ignored.
                double[] thicknesses = GetFormationThicknesses(formationName, wellEntries);
                for (int i = 0; i < wellEntries.Length; i++)
                {
                    // Wells listed more than once in the entries overwrite the same key, so each
                    // well ends up in the result only once.
                    wellsSortedByFormationThickness[wellEntries[i]] = thicknesses[i];
                }

                var pairs = wellsSortedByFormationThickness.ToList();
                // Sorts ascending by thickness; the reverse that follows makes it descending, so
                // A=10, B=30, C=20 ends as B, C, A. Wells with equal thickness have no fixed
                // relative order.
                pairs.Sort((pair1, pair2) => { return pair1.Value.CompareTo(pair2.Value); });
                pairs.Reverse();

                wells = new string[pairs.Count];
                for (int i = 0; i < pairs.Count; i++)
                {
                    wells[i] = pairs[i].Key;
                }
            }

            return wells;
        }

        /// <summary>
        /// Reports wells where some top name occurs more than once; for a well with A, B, A there
        /// are 3 entries but 2 distinct names, so it is included.
        /// </summary>
        public string[] GetWellsWithRepeatedWelltops()
        {
            List<string> wellsWithRepeatedWelltops = new List<string>();
            foreach (var wellName in _dictWellWelltops.Keys)
            {
                var wellWelltops = _dictWellWelltops[wellName].ToArray();
                List<string> trackedWelltops = new List<string>();
                foreach (string welltopItem in wellWelltops)
                {
                    if (!trackedWelltops.Contains(welltopItem))
                    {
                        trackedWelltops.Add(welltopItem);
                    }
                }

                if (wellWelltops.Length > trackedWelltops.Count())
                {
                    wellsWithRepeatedWelltops.Add(wellName);
                }
            }

            return wellsWithRepeatedWelltops.ToArray();
        }

        /// <summary>
        /// Removes one occurrence of each distinct name from a copy of the well's list, leaving
        /// only the extra copies; A, B, A, A becomes A, A.
        /// </summary>
        public string[] GetRepeatedWelltops(string wellboreName)
        {
            string[] welltopsInWell = new string[0];
            if (wellboreName != null && _dictWellWelltops.ContainsKey(wellboreName))
            {
                // Distinct runs over its own copy of the list, so removing items from
                // wellWelltopsList below does not disturb this enumeration.
                var wellWelltopsSet = _dictWellWelltops[wellboreName].ToList().Distinct();
                var wellWelltopsList = _dictWellWelltops[wellboreName].ToList();
                foreach (string wellWelltop in wellWelltopsSet)
                {
                    wellWelltopsList.Remove(wellWelltop);
                }

                welltopsInWell = wellWelltopsList.ToArray();
            }

            return welltopsInWell;
        }

        /// <summary>
        /// Finds the wells where this top occurs at least twice by checking each well's leftover
        /// repeats from GetRepeatedWelltops.
        /// </summary>
        public string[] GetWellsWithPossiblyRepeatedWelltop(string welltopName)
        {
            string[] wellsWithRepeatedWelltops = new string[0];
            if (welltopName != null && _dictWelltopWells.ContainsKey(welltopName))
            {
                string[] wellEntries = _dictWelltopWells[welltopName].ToArray();
                List<string> wellsWithRepeatedWells = new List<string>();
                foreach (var wellEntry in wellEntries)
                {
                    var repeatedWelltops = GetRepeatedWelltops(wellEntry);
                    // The Contains check on the result skips wells that appear more than once in
                    // the entry list, which happens whenever the top repeats there.
                    if (repeatedWelltops.Contains(welltopName) && !wellsWithRepeatedWells.Contains(wellEntry))
                    {
                        wellsWithRepeatedWells.Add(wellEntry);
                    }
                }

                wellsWithRepeatedWelltops = wellsWithRepeatedWells.ToArray();
            }

            return wellsWithRepeatedWelltops;
        }

        /// <summary>
        /// Top names that repeat in at least one well, found by testing every known name.
        /// </summary>
        public string[] GetAllRepeatedWelltops()
        {
            List<string> allRepeatedWelltops = new List<string>();
            foreach (var welltopName in _dictWelltopWells.Keys.ToArray())
            {
                var wellsWithRepeatedFormations = GetWellsWithPossiblyRepeatedWelltop(welltopName);
                if (wellsWithRepeatedFormations.Length > 0)
                {
                    allRepeatedWelltops.Add(welltopName);
                }
            }

            return allRepeatedWelltops.ToArray();
        }

        /// <summary>
        /// Maps each repeated top to the number of wells where it repeats, not to how many extra
        /// copies exist; a top doubled in W1 and tripled in W2 maps to 2.
        /// </summary>
        public Dictionary<string, int> GetWelltopsRepetitionsFrequencyDistribution()
        {
            Dictionary<string, int> welltopRepetitions = new Dictionary<string, int>();
            var repeatedWelltops = GetAllRepeatedWelltops();
            foreach (var welltopName in repeatedWelltops)
            {
                string[] wellsWithRepeatedWelltop = GetWellsWithPossiblyRepeatedWelltop(welltopName);
                welltopRepetitions[welltopName] = wellsWithRepeatedWelltop.Length;
            }

            return welltopRepetitions;
        }

        /// <summary>
        /// Top names in one well in load order, repeats included; an unknown or null well gives an
        /// empty array.
        /// </summary>
        public string[] GetWelltopsInWell(string wellboreName)
        {
            string[] welltopsInWell = new string[0];
            if (wellboreName != null && _dictWellWelltops.ContainsKey(wellboreName))
            {
                welltopsInWell = _dictWellWelltops[wellboreName].ToArray();
            }

            return welltopsInWell;
        }

        /// <summary>
        /// One array per requested well in the same order, with an empty array for an unknown well;
        /// a null input gives an empty list.
        /// </summary>
        public List<string[]> GetWelltopsForWells(string[] wellboreNames)
        {
            List<string[]> listOfListsOfWelltops = new List<string[]>();
            if (wellboreNames != null)
            {
                foreach (string wellboreName in wellboreNames)
                {
                    listOfListsOfWelltops.Add(GetWelltopsInWell(wellboreName));
                }
            }

            return listOfListsOfWelltops;
        }

        /// <summary>
        /// Returns an empty array when either argument is null or the formation is unknown;
        /// otherwise the array has the same length as wellboreNames.
        /// </summary>
        public double[] GetFormationThicknesses(string formationName, string[] wellboreNames)
        {
            double[] thicknesses = new double[0];
            if (!IsNotNull(formationName, wellboreNames) || !_dictWelltopWells.ContainsKey(formationName))
            {
                return thicknesses;
            }

            thicknesses = new double[wellboreNames.Length];
            // Lined up with wellboreNames; a well without the formation keeps 0.
            for (var i = 0; i < wellboreNames.Length; i++)
            {
                // Only the first record for the pair is used, so if a formation repeats in a well,
                // only its first occurrence's thickness is reported.
                thicknesses[i] = GetWelltops(formationName, wellboreNames[i]).FirstOrDefault()?.MdThickness ?? 0;
            }

            return thicknesses;
        }

        /// <summary>
        /// Top depth per requested well, aligned with wellboreNames; a well without the welltop
        /// keeps 0, and a null argument gives an empty array.
        /// </summary>
        public double[] GetWelltopTopDepths(string welltop, string[] wellboreNames)
        {
            double[] array = new double[0];
            if (IsNotNull(welltop, wellboreNames))
            {
                
                array = new double[wellboreNames.Length];
                for (var i = 0; i < wellboreNames.Length; i++)
                {
                    var key = welltop + "_" + wellboreNames[i];
                    // A key exists only after an index has been added to it during loading, so the
                    // index list here always has at least one entry.
                    if (_idxWelltopWellKey.ContainsKey(key))
                    {
                        var indices = _idxWelltopWellKey[key];
                        // Uses the first occurrence when the welltop repeats in the well.
                        IWelltop welltopObject = _welltops[indices.FirstOrDefault()];
                        array[i] = welltopObject.Top;
                    }
                }
            }

            return array;
        }
        
        /// <summary>
        /// Unlike the other per-well arrays, this one does not require the name to be known; an
        /// unknown name still yields an all-zero array with one slot per well.
        /// </summary>
        public double[] GetWelltopBaseDepths(string welltop, string[] wellboreNames)
        {
            double[] welltopBaseDepths = new double[0];
            if (IsNotNull(welltop, wellboreNames))
            {
                welltopBaseDepths = new double[wellboreNames.Length];
                // The base lies the welltop's MD thickness below its top; as in the top depths, a
                // well without the welltop keeps 0.
                for (var i = 0; i < wellboreNames.Length; i++)
                {
                    IWelltop welltopObject = GetWelltops(welltop, wellboreNames[i]).FirstOrDefault();
                    if (welltopObject != null) welltopBaseDepths[i] = welltopObject.Top + welltopObject.MdThickness;
                }
            }

            return welltopBaseDepths;
        }

        /// <summary>
        /// Shared argument check for the per-well array queries.
        /// </summary>
        private bool IsNotNull(string welltop, string[] wellboreNames)
        {
            return welltop != null && wellboreNames != null;
        }
        
        /// <summary>
        /// Uses the reader/writer chosen by the last load, so a load must come first; after loading
        /// from text the output is CSV.
        /// </summary>
        public void SaveWelltops(string destination)
        {
            _welltopsIo.SaveWelltops(destination, _welltops);
        }

        public string GetWellWithMostCompleteGroupDescription(string groupName)
        {
            return String.Empty;
        }

        /// <summary>
        /// Returns the stored list itself rather than a copy; the indexes in _idxWelltopWellKey
        /// refer to positions in this list.
        /// </summary>
        public IList<IWelltop> GetAllWelltops()
        {
            return _welltops;
        }
    }
}
