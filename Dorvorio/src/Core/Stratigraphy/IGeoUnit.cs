using System;
using System.Collections;
using System.Collections.Generic;
/*
Interface for what needs to be implemented in a geounit (geologic
period).
*/

namespace Dorvorio.Core.Stratigraphy
{
    /// <summary>
    /// A geologic time unit that can hold subunits. Enumerating it and comparing it both work on
    /// units.
    /// </summary>
    public interface IGeoUnit : IComparable<IGeoUnit>, IEnumerable<IGeoUnit>
    {
        string name { get; }
        double beginningAge { get; }
        double endAge { get; }
        /// <summary>
        /// Expected to equal the span between beginningAge and endAge.
        /// </summary>
        double duration { get; }

        List<IGeoUnit> getSubUnits();
        /// <summary>
        /// Returns false when the subunit is not added.
        /// </summary>
        bool AddGeoSubunit(IGeoUnit geoUnit);
    }
}
