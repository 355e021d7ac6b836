/*
 * Holds one layout setting per main panel and routes every property write through Set, which
 * stores the value and then raises OnValueChanged. The copy constructor writes the backing fields
 * directly, so copying never raises the event. Set fires even when the new value equals the old
 * one, so a subscriber sees every assignment, not only real changes.
 */
using System;
using Dorvorio.Pres.MonoBehaviours.UI.Dockables;

namespace Dorvorio.Models.ApplicationSettings
{
    /// <summary>
    /// Where each main panel was last closed. Every change raises OnValueChanged, so the
    /// preferences holding it can save.
    /// </summary>
    public class MainPanelsIndividualLayoutSettings : IMainPanelsIndividualLayoutSettings
    {
        /// <summary>
        /// A new instance has no subscribers; Set invokes the event with ?. so that case does
        /// nothing.
        /// </summary>
        public event Action OnValueChanged;

        private IndividualLayoutSetting _layers;
        private IndividualLayoutSetting _inspector;
        private IndividualLayoutSetting _filters;
        private IndividualLayoutSetting _presentation;
        private IndividualLayoutSetting _stratFilter;
        private IndividualLayoutSetting _attributeTable;
        private IndividualLayoutSetting _tags;

        public MainPanelsIndividualLayoutSettings()
        {
        }

        /// <summary>
        /// Copies the settings of source; a null source gives no settings, as a new one does.
        /// </summary>
        public MainPanelsIndividualLayoutSettings(IMainPanelsIndividualLayoutSettings source)
        {
            if (source == null)
                return;

            // The fields are assigned directly rather than through the properties, so no
            // OnValueChanged is raised while copying.
            _layers = source.Layers;
            _inspector = source.Inspector;
            _filters = source.Filters;
            _presentation = source.Presentation;
            _stratFilter = source.StratFilter;
            _attributeTable = source.AttributeTable;
            _tags = source.Tags;
        }

        public IndividualLayoutSetting Layers
        {
            get => _layers;
            set => Set(ref _layers, value);
        }

        public IndividualLayoutSetting Inspector
        {
            get => _inspector;
            set => Set(ref _inspector, value);
        }

        public IndividualLayoutSetting Filters
        {
            get => _filters;
            set => Set(ref _filters, value);
        }

        public IndividualLayoutSetting Presentation
        {
            get => _presentation;
            set => Set(ref _presentation, value);
        }

        public IndividualLayoutSetting StratFilter
        {
            get => _stratFilter;
            set => Set(ref _stratFilter, value);
        }

        public IndividualLayoutSetting AttributeTable
        {
            get => _attributeTable;
            set => Set(ref _attributeTable, value);
        }

        public IndividualLayoutSetting Tags
        {
            get => _tags;
            set => Set(ref _tags, value);
        }

        /// <summary>
        /// The field is written before the event fires, so a handler that reads the property
        /// already sees the new value; all seven properties share this one path.
        /// </summary>
        private void Set(ref IndividualLayoutSetting field, IndividualLayoutSetting value)
        {
            field = value;
            OnValueChanged?.Invoke();
        }
    }
}
