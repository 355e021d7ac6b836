/*
 * Maps a prospect's Resources to four volume input groups and back, one group each for the oil and
 * gas main and associated phases. SetInputValues fills each group from its phase, and GetResources
 * reads every group into a new Resources.
 */
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Shared.Models.NPD.Prospect;
using UnityEngine;
using Resources = Dorvorio.Shared.Models.NPD.Prospect.Resources;

namespace Dorvorio.Pres.MonoBehaviours.UI.Modals.DataModals.ProspectData
{
    public class ProspectDataResourcesInput : MonoBehaviour
    {
        public ProspectDataVolumeInput OilMainPhase;
        public ProspectDataVolumeInput OilAssociatedPhase;
        public ProspectDataVolumeInput GasMainPhase;
        public ProspectDataVolumeInput GasAssociatedPhase;

        public void SetInputValues(Resources resources)
        {
            OilMainPhase.SetInputValues(resources.OilMainPhase);
            OilAssociatedPhase.SetInputValues(resources.OilAssociatedPhase);
            GasMainPhase.SetInputValues(resources.GasMainPhase);
            GasAssociatedPhase.SetInputValues(resources.GasAssociatedPhase);
        }

        public Resources GetResources()
        {
            // A new instance is built on each call from the current field text, so later edits do
            // not change a result already returned.
            return new Resources
            {
                OilMainPhase = OilMainPhase.GetPhase(),
                OilAssociatedPhase = OilAssociatedPhase.GetPhase(),
                GasMainPhase = GasMainPhase.GetPhase(),
                GasAssociatedPhase = GasAssociatedPhase.GetPhase(),
            };
        }
    }
}
