/*
 * Holds the fields of a data source being created as watchables and recomputes two validity flags
 * whenever the name, description or sub-layer list changes. IsValidByNameAndDescription covers the
 * two text fields. IsValidForUpload also needs at least one sub-layer, with every sub-layer valid.
 * Dispose drops the listeners from all five watchables.
 */
using System;
using System.Linq;
using Dorvorio.Core.Managers.ContentManagers;
using Dorvorio.Core.Watchables;
using Dorvorio.Models;
using Dorvorio.Models.DataSourceLayer;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Pres.Utils.Collections;
using Dorvorio.Startup;
using Sirenix.Utilities;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Components.Layers
{
    public class NewDataSourceModel : IDisposable
    {
        public readonly Guid Id = Guid.NewGuid();
        public readonly Watchable<string> Name = new Watchable<string>();
        public readonly Watchable<string> Description = new Watchable<string>();
        public readonly WatchableList<NewSubLayerModel> SubLayers = new WatchableList<NewSubLayerModel>();
        public readonly BoolWatchable IsValidByNameAndDescription = new BoolWatchable();
        public readonly BoolWatchable IsValidForUpload = new BoolWatchable();

        public NewDataSourceModel()
        {
            // Only these three trigger validation; a change to a sub-layer's own IsValid does not
            // rerun it.
            foreach (var watchable in new IWatchable[] { Name, Description, SubLayers })
                watchable.OnValueChanged += Validate;
        }

        private void Validate()
        {
            bool Valid()
            {
                var validName = !string.IsNullOrEmpty(Name.Value);
                // Only an exact empty string fails, so a description that was never set (null)
                // still counts as valid.
                var validDescription = Description.Value != string.Empty;

                return validName && validDescription;
            }

            // An empty list fails, so a source with no sub-layers is never valid for upload.
            var validSublayers = SubLayers.Count > 0 && SubLayers.All(l => l.IsValid);

            IsValidByNameAndDescription.Value = Valid();
            IsValidForUpload.Value = IsValidByNameAndDescription.Value && validSublayers;
        }

        public void Dispose()
        {
            Name.RemoveAllListeners();
            Description.RemoveAllListeners();
            SubLayers.RemoveAllListeners();
            IsValidByNameAndDescription.RemoveAllListeners();
            IsValidForUpload.RemoveAllListeners();
        }
    }
}
