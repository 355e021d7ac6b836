/*
 * Contract for one sublayer: a list of content ids with a watchable loading state, a settable
 * parent source, events for added and removed ids, and disposal.
 */
using System;
using System.Collections.Generic;
using Dorvorio.Core.Watchables;
using Dorvorio.IO.DataSources;
using Dorvorio.Models.DataSourceLayer;

namespace Dorvorio.Core.DataLayer
{
    /// <summary>
    /// A typed layer of a data source holding the content ids of its objects.
    /// </summary>
    public interface IEditableSublayer : ISubLayer, IDisposable
    {
        SWatchable<LoadingState> State { get; }
        IEditableDataSource Parent { get; set; }
        string Description { get; }
        DataSetInfo[] SetInfos { get; }
        int NumberOfObjects { get; }
        List<Guid> LayerContent { get; }

        /// <summary>
        /// Both data events carry ids as a sequence, which matches the signatures of the single and
        /// batch forms of AddContent and RemoveContent.
        /// </summary>
        event Action<IEnumerable<Guid>> OnDataAdded;
        event Action<IEnumerable<Guid>> OnDataRemoved;
        event Action OnUpdated;

        void AddContent(Guid id, bool newlyImported);
        void AddContent(IEnumerable<Guid> ids, bool newlyImported);
        void RemoveContent(Guid id);
        void RemoveContent(IEnumerable<Guid> ids);
        void Rename(string newName);
    }
}
