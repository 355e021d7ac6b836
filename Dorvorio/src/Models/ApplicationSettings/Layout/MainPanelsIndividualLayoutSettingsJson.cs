/*
 * Converts the seven main-panel layout settings to a JSON-friendly shape and back. The source
 * constructor runs each panel through IndividualLayoutSettingJson.From, which keeps a missing
 * panel as null. ToNiceObject reverses this with null-conditional calls, so a null field comes
 * back as a null setting. Within one panel, FreeMovingSetting is wrapped in its own JSON form on
 * the way out and unwrapped on the way back, falling back to its default value when the JSON lacks
 * it.
 */
using Dorvorio.Core.Util;
using Dorvorio.IO.Serialization;
using Dorvorio.Pres.MonoBehaviours.UI.Dockables;

namespace Dorvorio.Models.ApplicationSettings.Layout
{
    /// <summary>
    /// JSON form of where each main panel was last closed; a panel without a setting is stored as
    /// null.
    /// </summary>
    public class MainPanelsIndividualLayoutSettingsJson : ISerializable<IMainPanelsIndividualLayoutSettings>
    {
        public IndividualLayoutSettingJson Layers;
        public IndividualLayoutSettingJson Inspector;
        public IndividualLayoutSettingJson Filters;
        public IndividualLayoutSettingJson Presentation;
        public IndividualLayoutSettingJson StratFilter;
        public IndividualLayoutSettingJson AttributeTable;
        public IndividualLayoutSettingJson Tags;

        /// <summary>
        /// Leaves all seven fields null, which ToNiceObject turns into seven null panel settings.
        /// </summary>
        public MainPanelsIndividualLayoutSettingsJson()
        {
        }

        /// <summary>
        /// source itself must not be null, since each panel is read from it without a check; any of
        /// its panels may be null.
        /// </summary>
        public MainPanelsIndividualLayoutSettingsJson(IMainPanelsIndividualLayoutSettings source)
        {
            Layers = IndividualLayoutSettingJson.From(source.Layers);
            Inspector = IndividualLayoutSettingJson.From(source.Inspector);
            Filters = IndividualLayoutSettingJson.From(source.Filters);
            Presentation = IndividualLayoutSettingJson.From(source.Presentation);
            StratFilter = IndividualLayoutSettingJson.From(source.StratFilter);
            AttributeTable = IndividualLayoutSettingJson.From(source.AttributeTable);
            Tags = IndividualLayoutSettingJson.From(source.Tags);
        }

        /// <summary>
        /// The initializer goes through the new object's property setters, but nothing can have
        /// subscribed to OnValueChanged on a fresh instance yet, so building it raises no events
        /// anyone sees.
        /// </summary>
        public IMainPanelsIndividualLayoutSettings ToNiceObject()
        {
            return new MainPanelsIndividualLayoutSettings
            {
                Layers = Layers?.ToNiceObject(),
                Inspector = Inspector?.ToNiceObject(),
                Filters = Filters?.ToNiceObject(),
                Presentation = Presentation?.ToNiceObject(),
                StratFilter = StratFilter?.ToNiceObject(),
                AttributeTable = AttributeTable?.ToNiceObject(),
                Tags = Tags?.ToNiceObject()
            };
        }

        /// <summary>
        /// JSON form of one panel's setting.
        /// </summary>
        public class IndividualLayoutSettingJson : ISerializable<IndividualLayoutSetting>
        {
            public bool IsDocked;
            public Alignment EmptySpaceAlignment;
            public float DockedSize;
            public FreeMovingSettingsJson FreeMovingSetting;

            public static IndividualLayoutSettingJson From(IndividualLayoutSetting source)
            {
                // A panel that was never placed is written as null rather than as a record of
                // defaults, so it reads back as absent.
                if (source == null)
                    return null;

                // FreeMovingSetting is always wrapped, whatever value it holds, so a panel written
                // by From always has a non-null FreeMovingSetting.
                return new IndividualLayoutSettingJson
                {
                    IsDocked = source.IsDocked,
                    EmptySpaceAlignment = source.EmptySpaceAlignment,
                    DockedSize = source.DockedSize,
                    FreeMovingSetting = new FreeMovingSettingsJson(source.FreeMovingSetting)
                };
            }

            /// <summary>
            /// The ?? default on FreeMovingSetting means JSON written without that field still
            /// reads back, with the default value instead of an exception.
            /// </summary>
            public IndividualLayoutSetting ToNiceObject()
            {
                return new IndividualLayoutSetting
                {
                    IsDocked = IsDocked,
                    EmptySpaceAlignment = EmptySpaceAlignment,
                    DockedSize = DockedSize,
                    FreeMovingSetting = FreeMovingSetting?.ToNiceObject() ?? default
                };
            }
        }
    }
}
