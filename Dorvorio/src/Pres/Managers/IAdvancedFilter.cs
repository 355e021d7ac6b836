/*
 * Filter model that can describe itself, run, and become the active one.
 */
using Dorvorio.Core.Filters;

namespace Dorvorio.Pres.Managers
{
    public interface IAdvancedFilter : IFilterModel
    {
        string FilterInfo { get; }

        void RunFilter();

        void MakeActive();
    }
}
