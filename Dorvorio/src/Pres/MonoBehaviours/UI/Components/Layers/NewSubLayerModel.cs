/*
 * Holds the fields of a sub-layer being created as watchables, together with an IsValid flag that
 * is recomputed whenever the name, description or data type changes. Validity needs a non-empty
 * name and a data type the layout settings allow. When selection is restricted, that means exactly
 * the restricted type; otherwise, any of the available types. The target data source is stored
 * alongside these fields.
 */
using System;
using System.Linq;
using Dorvorio.Core.DataLayer;
using Dorvorio.Core.Managers.ContentManagers;
using Dorvorio.Core.Watchables;
using Dorvorio.Models;
using Dorvorio.Models.DataSourceLayer;
using Dorvorio.Pres.MonoBehaviours.Map.MapLayers;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Pres.Utils.Collections;
using Dorvorio.Shared.Models.Internal.DataManagement;
using Dorvorio.Startup;
using Sirenix.Utilities;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Components.Layers
{
    public class NewSubLayerModel
    {
        public IEditableDataSource DataSource { get; set; }
        public readonly Guid Id = Guid.NewGuid();
        public readonly Watchable<string> Name = new Watchable<string>();
        public readonly Watchable<string> Description = new Watchable<string>();
        public readonly SWatchable<DataType> DataType = new SWatchable<DataType>();
        public readonly BoolWatchable IsValid = new BoolWatchable();

        /// <summary>
        /// Captured at construction, so settings passed to the drawer later do not affect this
        /// model's validation.
        /// </summary>
        private readonly LayersLayout.Settings _settings;

        public NewSubLayerModel(LayersLayout.Settings settings, IEditableDataSource dataSource)
        {
            _settings = settings;
            DataSource = dataSource;

            // The description does not affect validity; a change to it just reruns the check.
            foreach (var watchable in new IWatchable[] { Name, Description, DataType })
                watchable.OnValueChanged += Validate;
        }

        private void Validate()
        {
            bool Valid()
            {
                // Only a null or exact empty string fails here; a whitespace-only name passes and is
                // turned away later by the drawer's create handler.
                var validName = !string.IsNullOrEmpty(Name.Value);
                // For example, with selection restricted to type X, only X passes; when
                // unrestricted with available types A and B, a value of C fails.
                var typeSelected = _settings.RestrictDataTypeSelection
                    ? DataType.Value.Equals(_settings.RestrictedDataType)
                    : _settings.AvailableDataTypes.Contains(DataType.Value);

                return validName && typeSelected;
            }

            IsValid.Value = Valid();
        }
    }
}
