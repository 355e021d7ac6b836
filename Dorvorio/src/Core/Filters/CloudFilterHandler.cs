/*
 * Runs a cloud filter for a value and reports the outcome through OnGotFilterResult, tracking
 * which values are still in flight. A caller subscribes to OnGotFilterResult and then calls
 * TryRunFilter. A value that is already pending is ignored; otherwise it is recorded and handed to
 * the run delegate. That delegate must later call OnGotResults for the same value, which raises
 * the callback and then clears the pending entry. One constructor builds a delegate that posts the
 * filter's query to the web client; the other accepts any delegate.
 */
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Models.API.Filter;
using Dorvorio.Shared.Models.Internal.DataManagement;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using BestHTTP;
using UnityEngine;

namespace Dorvorio.Core.Filters
{
    public class CloudFilterHandler<TValue>
    {
        public Action<TValue, Guid[], bool> OnGotFilterResult;

        public readonly DataType DataType;
        public readonly Guid FilterId;

        private readonly Action<CloudFilterHandler<TValue>, TValue> _runFilter;

        private readonly List<TValue> _pendingCloudFilters = new List<TValue>();

        public bool HasPendingFilters => _pendingCloudFilters.Count > 0;

        public CloudFilterHandler(FilterSpecs filter)
        {
            DataType = filter.DataType;
            FilterId = filter.ContentId;
            // The built query does not depend on the value. The value is only echoed back to
            // OnGotResults so the caller can match the answer to its request.
            _runFilter = (handler, value) =>
            {
                var query = filter.GetFilterQuery(false);

                SessionManager.Instance.WebClient.GenericFilter(query.ToArray(), (req, res) =>
                {
                    if (res is { IsSuccess: true })
                    {
                        // On success the deserialised result array is passed on as it is, and it
                        // may be null, which the log line below allows for.
                        var filterResult = JsonConvert.DeserializeObject<GetFilterResultModel>(res.DataAsText);
                        var results = filterResult.result;
                        OnGotResults(value, results, true);
                        Debug.Log($"Got {results?.Length ?? 0} results for filter: {filter.Name}, datatype: {DataType}");
                    }
                    else
                    {
                        Debug.LogError($"Search failed: {res.FormatMessage()}");
                        // On failure the callback gets the requested value, null results and success
                        // false.
                        OnGotResults(value, null, false);
                    }
                });
            };
        }

        public CloudFilterHandler(DataType dataType, Guid filterId, Action<CloudFilterHandler<TValue>, TValue> runFilter)
        {
            DataType = dataType;
            FilterId = filterId;
            _runFilter = runFilter;
        }

        public void TryRunFilter(TValue value)
        {
            // The duplicate check uses the value type's equality. For BooleanToggle, On and Off
            // therefore count as the same pending run.
            if (_pendingCloudFilters.Contains(value))
                return;

            _pendingCloudFilters.Add(value);

            _runFilter(this, value);
        }

        public void OnGotResults(TValue value, Guid[] results, bool success)
        {
            OnGotFilterResult?.Invoke(value, results, success);

            // Removal happens after the callback, so a handler that retries the same value from
            // inside OnGotFilterResult is skipped as still pending.
            _pendingCloudFilters.Remove(value);
        }
    }
}
