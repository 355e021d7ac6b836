/*
 * Edits one phase's volumes in four text fields: low P90, base mode, base mean and high P10.
 * Values are written with FormatComma and read back through ProspectCaseInput.ParseInput into a
 * new Phase.
 */
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.Utils;
using Dorvorio.Shared.Models.NPD.Prospect;
using TMPro;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.UI.Modals.DataModals.ProspectData
{
    public class ProspectDataVolumeInput : MonoBehaviour
    {
        public TMP_InputField Low;
        public TMP_InputField BaseMode;
        public TMP_InputField BaseMean;
        public TMP_InputField High;

        public void SetInputValues(Phase phase)
        {
            Low.text = phase.LowP90.FormatComma();
            BaseMode.text = phase.BaseMode.FormatComma();
            BaseMean.text = phase.BaseMean.FormatComma();
            High.text = phase.HighP10.FormatComma();
        }

        public Phase GetPhase()
        {
            // Field pairing matches SetInputValues, so the low field feeds LowP90 and the high
            // field feeds HighP10.
            return new Phase
            {
                LowP90 = ProspectCaseInput.ParseInput(Low),
                BaseMode = ProspectCaseInput.ParseInput(BaseMode),
                BaseMean = ProspectCaseInput.ParseInput(BaseMean),
                HighP10 = ProspectCaseInput.ParseInput(High),
            };
        }
    }
}
