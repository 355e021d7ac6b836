/*
The different kinds of unit systems.
*/

namespace Dorvorio.Core.Util
{
    public enum UnitSystem
    {
        Metric,
        Imperial,
        /// <summary>
        /// Missing marks data whose unit system is unknown.
        /// </summary>
        Missing
    }
}
