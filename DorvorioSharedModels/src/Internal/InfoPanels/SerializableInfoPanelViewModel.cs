/*
 * Rebuilds an info panel from JSON. The JSON constructor takes a name, the data type as text and
 * the raw tab objects. It parses the enum and turns each tab into a concrete IInfoPanelTab through
 * ParseTab, which branches on the tab's "TabType". The second constructor builds a panel directly
 * from tabs that already exist.
 */
using System;
using Dorvorio.Shared.Models.Internal.DataManagement;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;
using System.Collections.Generic;

namespace Dorvorio.Shared.Models.Internal.InfoPanels
{
    public class SerializableInfoPanelViewModel 
    {
        public string Name;
        /// <summary>
        /// Writes and reads DataType as the enum member name rather than a number.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public DataType DataType;
        public IInfoPanelTab[] Tabs;

        /// <summary>
        /// Newtonsoft picks this constructor when deserializing and matches its parameters to JSON
        /// property names.
        /// </summary>
        [JsonConstructor]
        public SerializableInfoPanelViewModel(string name, string dataType, JObject[] tabsViewModel)
        {
            Name = name;
            // Unknown or null text leaves DataType at the enum's default value instead of
            // throwing.
            Enum.TryParse(dataType, out DataType);
            // A missing tab list becomes an empty array, so this constructor never leaves Tabs
            // null.
            if(tabsViewModel != null)
            {
                Tabs = new IInfoPanelTab [tabsViewModel.Length];
                for(var tabIndex = 0; tabIndex < tabsViewModel.Length; tabIndex++)
                {
                    // Keeps the JSON order; a tab that ParseTab cannot map leaves a null slot.
                    Tabs[tabIndex] = ParseTab(tabsViewModel[tabIndex]);
                }
            }
            else
            {
                Tabs = Array.Empty<IInfoPanelTab>();
            }
        }

        /// <summary>
        /// Stores the tabs exactly as passed, so Tabs may be null here.
        /// </summary>
        public SerializableInfoPanelViewModel(string name, DataType dataType, IInfoPanelTab[] tabs)
        {
            Name = name;
            DataType = dataType;
            Tabs = tabs;
        }

        private IInfoPanelTab ParseTab(JObject tab)
        {
            // A missing or unrecognized TabType throws here, so one bad tab makes the whole
            // constructor fail.
            var tabType = (InfoPanelTabType)Enum.Parse(typeof(InfoPanelTabType), tab["TabType"].ToString());
            var tabName = tab["Name"].ToString();
            if (tabType.Equals(InfoPanelTabType.TextList))
            {
                // This is null when "Content" is absent or is not a JSON object.
                var tabContentJObject = tab["Content"] as JObject;
                try
                {
                    // Works when every value converts to a string, e.g. {"Status":"Open"}. A value
                    // like {"Owners":["a","b"]} throws, which sends the tab to the object-valued
                    // "New" model below.
                    var tabContentDicitionary = tabContentJObject.ToObject<Dictionary<string, string>>();
                    return new SerializableTextListTabViewModel(tabName, tabContentDicitionary);
                }
                catch (Exception)
                {
                    var tabContentDicitionary = tabContentJObject.ToObject<Dictionary<string, object>>();
                    return new SerializableTextListTabViewModelNew(tabName, tabContentDicitionary);
                }
            }

            if (tabType.Equals(InfoPanelTabType.TextListAndImage))
            {
                // "Url" is read first, so a tab without it throws before its content is looked at.
                var url = tab["Url"].ToString();
                var tabContentJObject = tab["Content"] as JObject;
                try
                {
                    var tabContentDicitionary = tabContentJObject.ToObject<Dictionary<string, string>>();
                    return new SerializableTextListAndImageTabViewModel(tabName, tabContentDicitionary, url);
                }
                catch (Exception)
                {
                    var tabContentDicitionary = tabContentJObject.ToObject<Dictionary<string, object>>();
                    return new SerializableTextListAndImageTabViewModelNew(tabName, tabContentDicitionary, url);
                }
            }

            // The remaining tab types deserialize the whole tab object straight into their model.
            if (tabType.Equals(InfoPanelTabType.PieGraph))
            {
                return tab.ToObject<SerializablePieGraphModel>();
            }

            if (tabType.Equals(InfoPanelTabType.BarGraph))
            {
                return tab.ToObject<SerializableAxisGraphModel>();
            }

            if (tabType.Equals(InfoPanelTabType.TaskList))
            {
                return tab.ToObject<SerializableTaskListViewModel>();
            }

            if (tabType.Equals(InfoPanelTabType.Description))
            {
                return tab.ToObject<SerializableDescriptionViewModel>();
            }

            if (tabType.Equals(InfoPanelTabType.ImageGallery))
            {
                return tab.ToObject<SerializableImageGalleryViewModel>();
            }

            // Any other tab type yields null, and the caller stores that null in Tabs.
            return null;
        }
    }
}
