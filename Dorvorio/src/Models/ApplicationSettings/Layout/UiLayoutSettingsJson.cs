using System.Linq;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.IO.Serialization;
using Dorvorio.Pres.MonoBehaviours.UI.Dockables;

namespace Dorvorio.Models.ApplicationSettings.Layout
{
    /// <summary>
    /// JSON form of a panel layout: the docked tree as it is, and the floating panels with their
    /// position and size.
    /// </summary>
    public class UiLayoutSettingsJson : ISerializable<UiLayoutSettings>
    {
        public UiSectionRef DockedLayout;
        public FreeMovingPanelJson[] FreeMovingPanels;

        public UiLayoutSettingsJson()
        {
        }

        public UiLayoutSettingsJson(UiLayoutSettings source)
        {
            DockedLayout = source.DockedLayout;
            FreeMovingPanels = source.FreeMovingPanels?.Select(p => new FreeMovingPanelJson(p)).ToArray();
        }

        /// <summary>
        /// Null when no docked layout was stored.
        /// </summary>
        public UiLayoutSettings ToNiceObject()
        {
            if (DockedLayout == null)
                return null;

            return new UiLayoutSettings(DockedLayout, FreeMovingPanels?.Select(p => p.ToNiceObject()).ToArray());
        }

        /// <summary>
        /// JSON form of one floating panel.
        /// </summary>
        public class FreeMovingPanelJson : ISerializable<UiFreeMovingRef>
        {
            public UiManager.UiSectionRef Type;
            public string[] Params;
            public FreeMovingSettingsJson FreeMovingSetting;

            public FreeMovingPanelJson()
            {
            }

            public FreeMovingPanelJson(UiFreeMovingRef source)
            {
                Type = source.Type;
                Params = source.Params;
                FreeMovingSetting = new FreeMovingSettingsJson(source.FreeMovingSetting);
            }

            public UiFreeMovingRef ToNiceObject()
            {
                var setting = FreeMovingSetting?.ToNiceObject() ?? default;
                return new UiFreeMovingRef(Type, Params, setting.Size, setting.Position);
            }
        }
    }
}
