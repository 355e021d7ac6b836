/*
 * Tracks the upload of one imported feature. It holds the feature's data type, name and id, a
 * deferred create-and-upload action, and three watchable flags. ImportLoader assigns the action,
 * starts it through Create and reports the outcome through OnFinished, which settles the flags.
 */
using System;
using Dorvorio.Core.Watchables;
using Dorvorio.Shared.Models.Internal.DataManagement;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.UI.Modals.Import.ShapeImport
{
    public class FeatureImportLoader : IDisposable
    {
        private Action _createAndUpload;
        
        public readonly DataType DataType;
        public readonly string Name;
        public readonly Guid Id;
        
        public readonly BoolWatchable IsLoading = new BoolWatchable();
        public readonly BoolWatchable FinishedSuccessfully = new BoolWatchable();
        public readonly BoolWatchable Failed = new BoolWatchable();

        /// <summary>
        /// True only after OnFinished has run, because the constructor leaves IsLoading true and
        /// OnFinished is the only place that clears it.
        /// </summary>
        public bool Finished => IsLoading == false && (FinishedSuccessfully || Failed);
        
        public FeatureImportLoader(DataType dataType, string name, Guid id)
        {
            DataType = dataType;
            Name = name;
            Id = id;

            IsLoading.Value = true;
        }

        internal void AssignCreateAction(Action createAndUpload)
        {
            _createAndUpload = createAndUpload;
        }
        
        internal void Create()
        {
            _createAndUpload();
        }

        internal void OnFinished(bool success)
        {
            // The result flags are set before IsLoading turns false, so a listener on IsLoading
            // already sees Finished as true.
            FinishedSuccessfully.Value = success;
            Failed.Value = !success;
            IsLoading.Value = false;
        }

        public void Dispose()
        {
            IsLoading.RemoveAllListeners();
            FinishedSuccessfully.RemoveAllListeners();
            Failed.RemoveAllListeners();

            _createAndUpload = null;
        }

    }
}
