using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Debug = UnityEngine.Debug;

/*
Interface for managing geoogic timescale (pretty much the periodic table for the
geology of the Earth).
*/
namespace Dorvorio.Core.Stratigraphy
{
    /// <summary>
    /// The geologic timescale as ranks from eon down to stage. Each lookup searches within a single
    /// rank.
    /// </summary>
    public interface IGeologicTimescale : IEnumerable<IGeoUnit>
    {
        /// <summary>
        /// Returns the timescale instance itself.
        /// </summary>
        IGeologicTimescale getGeologicTimescale();
        List<IGeoUnit> GetAllEons();
        List<IGeoUnit> GetAllEras();
        List<IGeoUnit> GetAllPeriods();
        List<IGeoUnit> GetAllEpochs();
        List<IGeoUnit> GetAllStages();
        IGeoUnit GetEon(string name);
        IGeoUnit GetEra(string name);
        IGeoUnit GetPeriod(string name);
        IGeoUnit GetEpoch(string name);
        IGeoUnit GetStage(string name);
    }
}
